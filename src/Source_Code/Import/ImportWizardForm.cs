/*
 * Builds an import dialog in code. A multiline text box holds the pasted table, and a side panel
 * has one drop-down per PinProperty name for choosing that property's input column. Init copies
 * the view model's text and column map into the controls. When the dialog closes with OK,
 * OnFormClosing writes the edited text and the chosen columns back, so results reach a view model
 * only if Init was called first. In each drop-down, index 0 means no column and index n means
 * 0-based column n-1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SchLibGenerationTool.Import.ViewModel;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Import.View
{
    /// <summary>
    ///     Lets the user edit a pasted pin table and choose the input column of each pin property.
    /// </summary>
    public class ImportWizardForm : Form
    {
        /// <summary>
        /// First entry of each drop-down; choosing it leaves the property out of the column map.
        /// </summary>
        private const string NoColumn = "(none)";
        /// <summary>
        /// Number of column entries after NoColumn, so each drop-down has 17 items and covers
        /// columns 0 to 15.
        /// </summary>
        private const int ColumnChoices = 16;

        private readonly TextBox inputTextBox;
        /// <summary>
        /// Keyed by PinProperty name, the same keys the view model's PositionColumns uses.
        /// </summary>
        private readonly Dictionary<string, ComboBox> columnComboBoxes = new Dictionary<string, ComboBox>();
        private PinImportWizardViewModel viewModel;

        public ImportWizardForm()
        {
            this.Text = "Import pins";
            this.Width = 640;
            this.Height = 480;
            this.StartPosition = FormStartPosition.CenterParent;

            // AcceptsTab lets the user type tabs, which the view model uses as the column
            // separator.
            this.inputTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true, Dock = DockStyle.Fill };

            var columnsPanel = new TableLayoutPanel { Dock = DockStyle.Right, Width = 240, ColumnCount = 2 };
            foreach (var name in Enum.GetNames(typeof(PinProperty)))
            {
                var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
                comboBox.Items.Add(NoColumn);
                for (var i = 1; i <= ColumnChoices; i++)
                {
                    comboBox.Items.Add("Column " + i);
                }

                this.columnComboBoxes.Add(name, comboBox);
                columnsPanel.Controls.Add(new Label { Text = name, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 0) });
                columnsPanel.Controls.Add(comboBox);
            }

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttonsPanel.Controls.Add(cancelButton);
            buttonsPanel.Controls.Add(okButton);

            // The Fill text box is added before the Right and Bottom panels, so it is docked last
            // and takes only the space they leave.
            this.Controls.Add(this.inputTextBox);
            this.Controls.Add(columnsPanel);
            this.Controls.Add(buttonsPanel);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        /// <summary>
        ///     Shows the view model's input and column choices.
        /// </summary>
        public void Init(PinImportWizardViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.inputTextBox.Text = viewModel.InputData;
            foreach (var pair in this.columnComboBoxes)
            {
                int column;
                // A missing mapping, or a column past the choices, selects (none); e.g. column 2
                // selects index 3, "Column 3", while column 16 selects index 0.
                pair.Value.SelectedIndex = viewModel.PositionColumns.TryGetValue(pair.Key, out column) && column < ColumnChoices ? column + 1 : 0;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK && this.viewModel != null)
            {
                this.viewModel.InputData = this.inputTextBox.Text;
                // Clearing first drops properties set to (none), since only drop-downs with a
                // column chosen are added back.
                this.viewModel.PositionColumns.Clear();
                foreach (var pair in this.columnComboBoxes.Where(m => m.Value.SelectedIndex > 0))
                {
                    this.viewModel.PositionColumns.Add(pair.Key, pair.Value.SelectedIndex - 1);
                }
            }

            base.OnFormClosing(e);
        }
    }
}
