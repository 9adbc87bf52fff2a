/*
 * Builds the Symbol Wizard window in code and binds it both ways to a SymbolWizardViewModel that
 * it creates. Control events push values and button actions into the view model. The view model's
 * PropertyChanged events push values back into the controls, marshalled to the UI thread. The grid
 * shows the view model's pin list in the order its sorting provider gives. Selection is turned
 * into cells and pin positions for the view model, and closing the form closes the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SchLibGenerationTool.Common;
using SchLibGenerationTool.Controls.Grids;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Controls.Grids;
using SchLibGenerationTool.Source_Code.Model;
using SchLibGenerationTool.Source_Code.ViewModel;

namespace SchLibGenerationTool.Source_Code.View
{
    /// <summary>
    ///     The Symbol Wizard: a table of pins turned into a component symbol.
    /// </summary>
    public class SymbolWizardForm : Form
    {
        /// <summary>
        /// Created by the constructor and used for the form's whole life.
        /// </summary>
        private readonly SymbolWizardViewModel viewModel;

        private NumericUpDown pinNumberUpDown;
        private ComboBox layoutStyleComboBox;
        private CheckBox useGroupsCheckBox;
        private StackDataGridView pinsGridView;
        private Button placeButton;
        private Button placePartButton;
        private Button clearButton;
        private Button copyButton;
        private Button pasteButton;
        private Button smartPasteButton;
        private Button moveUpButton;
        private Button moveDownButton;
        private Button closeButton;

        public SymbolWizardForm()
        {
            this.InitializeComponent();

            this.viewModel = new SymbolWizardViewModel();
            this.viewModel.PropertyChanged += this.OnViewModelPropertyChanged;

            this.pinsGridView.DefaultSortingProvider = this.viewModel.SortingProvider;
            this.AddColumns();
            this.pinsGridView.DataSource = this.viewModel.Pins;
            this.layoutStyleComboBox.DataSource = this.viewModel.PinLayoutStyleList;
            // Initial values are copied into the controls before the change handlers below are
            // attached, so this setup does not write back into the view model.
            this.pinNumberUpDown.Value = this.viewModel.PinNumber;
            this.layoutStyleComboBox.SelectedItem = this.viewModel.SelectedPinLayoutStyle;
            this.useGroupsCheckBox.Checked = this.viewModel.UseGroups;

            this.pinNumberUpDown.ValueChanged += (s, e) => this.viewModel.PinNumber = (int) this.pinNumberUpDown.Value;
            this.layoutStyleComboBox.SelectedIndexChanged += (s, e) =>
            {
                // SelectedItem can be null while the list is rebound, and unboxing null into the
                // enum would throw.
                if (this.layoutStyleComboBox.SelectedItem != null)
                {
                    this.viewModel.SelectedPinLayoutStyle = (PinLayoutStyles) this.layoutStyleComboBox.SelectedItem;
                }
            };
            this.useGroupsCheckBox.CheckedChanged += (s, e) => this.viewModel.UseGroups = this.useGroupsCheckBox.Checked;
            // The view model gets the whole selection again on every selection change.
            this.pinsGridView.SelectionChanged += (s, e) => this.viewModel.SelectedCells = this.GetSelectedCells();

            this.placeButton.Click += (s, e) => this.viewModel.Place();
            this.placePartButton.Click += (s, e) => this.viewModel.PlacePart();
            this.clearButton.Click += (s, e) => this.viewModel.ClearPins();
            this.copyButton.Click += (s, e) => this.viewModel.CopyPins();
            this.pasteButton.Click += (s, e) => this.viewModel.PastePins();
            this.smartPasteButton.Click += (s, e) => this.viewModel.SmartPastePins();
            // Move commands get distinct positions of the selected pins rather than grid row
            // indexes, so group rows and sort order do not shift which pins move.
            this.moveUpButton.Click += (s, e) => this.viewModel.MoveUp(this.GetSelectedPositions());
            this.moveDownButton.Click += (s, e) => this.viewModel.MoveDown(this.GetSelectedPositions());
            this.closeButton.Click += (s, e) => this.Close();

        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Runs on every closing attempt, including one that a later FormClosing handler
            // cancels.
            this.viewModel.Close();
            base.OnFormClosing(e);
        }

        private void AddColumns()
        {
            // One column per PinProperty in enum order, so each column's index equals its
            // property's integer value; the grouping code relies on this when it takes
            // Columns[(int) PinProperty.GroupName].
            foreach (PinProperty property in Enum.GetValues(typeof(PinProperty)))
            {
                DataGridViewColumn column;
                switch (property)
                {
                    case PinProperty.ElectricalType:
                        // Enum-typed properties get a combo column listing their value names; the
                        // other properties get text columns.
                        column = new DataGridViewComboColumn { Items = this.viewModel.ElectricalTypes.GetLocalizedComboBoxItemByEnumNames() };
                        break;
                    case PinProperty.Side:
                        column = new DataGridViewComboColumn { Items = this.viewModel.SideList.GetLocalizedComboBoxItemByEnumNames() };
                        break;
                    default:
                        column = new DataGridViewTextBoxColumn();
                        break;
                }

                column.Name = property.ToString();
                column.HeaderText = property.ToString();
                column.DataPropertyName = property.ToString();
                // Programmatic mode turns off the built-in sort on header click, so rows are
                // ordered only by code.
                column.SortMode = DataGridViewColumnSortMode.Programmatic;
                column.ReadOnly = property == PinProperty.Position;
                this.pinsGridView.Columns.Add(column);
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events that arrive after disposal are dropped so no disposed control is touched.
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                // A change raised off the UI thread is posted to it with BeginInvoke and handled
                // there later, so this call returns at once.
                this.BeginInvoke(new Action(() => this.OnViewModelPropertyChanged(sender, e)));
                return;
            }

            switch (e.PropertyName)
            {
                case "PinNumber":
                    // Setting a control here can fire its change handler, which writes the same
                    // value back into the view model.
                    this.pinNumberUpDown.Value = this.viewModel.PinNumber;
                    break;
                case "SelectedPinLayoutStyle":
                    this.layoutStyleComboBox.SelectedItem = this.viewModel.SelectedPinLayoutStyle;
                    break;
                case "UseGroups":
                    this.useGroupsCheckBox.Checked = this.viewModel.UseGroups;
                    if (this.viewModel.UseGroups)
                    {
                        this.pinsGridView.SetGroups(this.pinsGridView.Columns[(int) PinProperty.GroupName]);
                    }
                    else
                    {
                        this.pinsGridView.ClearGroups();
                    }

                    break;
                case "Pins":
                    this.pinsGridView.DataSource = this.viewModel.Pins;
                    break;
                case "IsBusy":
                    // While busy, the wait cursor shows and only the two place buttons are
                    // disabled; the other buttons stay usable.
                    this.Cursor = this.viewModel.IsBusy ? Cursors.WaitCursor : Cursors.Default;
                    this.placeButton.Enabled = !this.viewModel.IsBusy;
                    this.placePartButton.Enabled = !this.viewModel.IsBusy;
                    break;
            }
        }

        private System.Collections.Generic.List<Cell> GetSelectedCells()
        {
            // Group header rows are left out, so RowIndex counts only pin rows in display order;
            // e.g. with a header, two pins, a header and a pin, the last pin gets RowIndex 2.
            // Cells whose row is not in that list get -1 and are dropped.
            var pinRows = this.pinsGridView.Rows.OfType<OutlookGridRow>().Where(m => !m.IsGroupRow).ToList();
            return this.pinsGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(m => new Cell
                {
                    RowIndex = pinRows.IndexOf(m.OwningRow as OutlookGridRow),
                    ColumnIndex = m.ColumnIndex,
                    Value = m.FormattedValue
                })
                .Where(m => m.RowIndex >= 0)
                .ToList();
        }

        private System.Collections.Generic.List<int> GetSelectedPositions()
        {
            // Cells whose data row is missing or not bound to a Pin drop out, and Distinct keeps
            // one position per pin however many of its cells are selected.
            return this.pinsGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(m => this.pinsGridView.GetDataSourceRow(m.OwningRow as OutlookGridRow))
                .Where(m => m != null && m.BoundItem is Pin)
                .Select(m => ((Pin) m.BoundItem).Position)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Creates and lays out every control; it must run first in the constructor because these
        /// fields stay null until here. The Fill grid is added before the Top and Bottom panels, so
        /// it is docked last and takes only the space they leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.pinNumberUpDown = new NumericUpDown { Name = "pinNumberUpDown", Maximum = 1000, Width = 60 };
            this.layoutStyleComboBox = new ComboBox { Name = "layoutStyleComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
            this.useGroupsCheckBox = new CheckBox { Name = "useGroupsCheckBox", Text = "Use groups", AutoSize = true };
            this.pinsGridView = new StackDataGridView
            {
                Name = "pinsGridView",
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false
            };
            this.placeButton = new Button { Name = "placeButton", Text = "Place" };
            this.placePartButton = new Button { Name = "placePartButton", Text = "Place part" };
            this.clearButton = new Button { Name = "clearButton", Text = "Clear" };
            this.copyButton = new Button { Name = "copyButton", Text = "Copy" };
            this.pasteButton = new Button { Name = "pasteButton", Text = "Paste" };
            this.smartPasteButton = new Button { Name = "smartPasteButton", Text = "Smart paste" };
            this.moveUpButton = new Button { Name = "moveUpButton", Text = "Move up" };
            this.moveDownButton = new Button { Name = "moveDownButton", Text = "Move down" };
            this.closeButton = new Button { Name = "closeButton", Text = "Close" };

            var contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add("Collapse all", null, (s, e) => this.pinsGridView.CollapseAll());
            contextMenu.Items.Add("Expand all", null, (s, e) => this.pinsGridView.ExpandAll());
            this.pinsGridView.ContextMenuStrip = contextMenu;

            var topPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, WrapContents = false };
            topPanel.Controls.Add(new Label { Text = "Pins", AutoSize = true, Anchor = AnchorStyles.Left });
            topPanel.Controls.Add(this.pinNumberUpDown);
            topPanel.Controls.Add(new Label { Text = "Layout style", AutoSize = true, Anchor = AnchorStyles.Left });
            topPanel.Controls.Add(this.layoutStyleComboBox);
            topPanel.Controls.Add(this.useGroupsCheckBox);

            var bottomPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, WrapContents = false };
            bottomPanel.Controls.AddRange(new Control[]
            {
                this.placeButton, this.placePartButton, this.clearButton, this.copyButton, this.pasteButton,
                this.smartPasteButton, this.moveUpButton, this.moveDownButton, this.closeButton
            });
            foreach (Control button in bottomPanel.Controls)
            {
                button.AutoSize = true;
            }

            this.Text = "Symbol Wizard";
            this.Width = 860;
            this.Height = 520;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.pinsGridView);
            this.Controls.Add(topPanel);
            this.Controls.Add(bottomPanel);
        }
    }
}
