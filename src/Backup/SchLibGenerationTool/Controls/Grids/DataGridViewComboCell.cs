/*
 * Backs a grid column whose cells store each ComboBoxItem's Value but show and edit its
 * DisplayName. Editing runs through a read-only TextBox that opens a drop-down list of radio-style
 * buttons. When editing starts, the cell passes the column width, its own height and the display
 * names to the editing control, which forwards them to its single ComboPopup. F2, a click or the
 * start of editing opens a PopupWindow hosting that ComboPopup below the control. A mouse click or
 * Return picks an item and raises ItemChanged, which sets the control's Text and marks the grid
 * cell dirty. ParseFormattedValue then turns the chosen name back into the stored Value, and
 * GetFormattedValue turns a Value into its name for display.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using SchLibGenerationTool.Common;
using SchLibGenerationTool.Controls;

namespace SchLibGenerationTool.Source_Code.Controls.Grids
{
    /// <summary>
    /// The stored value is an item's Value, and the text the grid shows and edits is that item's
    /// DisplayName, mapped both ways through Items.
    /// </summary>
    public class DataGridViewComboCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Width in pixels of the arrow area drawn at the right edge of both the cell and its
        /// editing control.
        /// </summary>
        public const int ButtonWidth = 18;
        /// <summary>
        /// Lets Clone tell an exact DataGridViewComboCell from a subclass, which it must create
        /// through reflection.
        /// </summary>
        private static readonly Type CellType = typeof(DataGridViewComboCell);

        private List<ComboBoxItem> items;

        /// <summary>
        /// The grid hosts an instance of this type while the cell is edited.
        /// </summary>
        public override Type EditType => typeof(DataGridViewComboEditingControl);

        public ComboBoxItem SelectedValue { get; set; }

        /// <summary>
        /// The setter keeps the list by reference, so DataGridViewComboColumn.Items can hand one
        /// list to every cell.
        /// </summary>
        public List<ComboBoxItem> Items
        {
            get => items;
            set => items = value;
        }

        /// <summary>
        /// Creates the same runtime type, so a subclass needs a public parameterless constructor,
        /// and builds the copy without calling base.Clone, so only Style, Tag and Items carry over.
        /// </summary>
        public override object Clone()
        {
            Type type = GetType();
            DataGridViewComboCell newCell = (type != CellType)
                ? (DataGridViewComboCell) Activator.CreateInstance(type)
                : new DataGridViewComboCell();

            CloneInternal(newCell);

            // An empty list is not copied and the clone's Items stays null, which the lookups here
            // treat the same as empty.
            if (Items != null && Items.Count > 0)
            {
                // ToList gives the clone its own list, so adding or removing entries in one cell's
                // list does not touch the other's, although both lists still hold the same item
                // objects.
                newCell.Items = Items.ToList();
            }
            return newCell;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            if (DataGridView.EditingControl is DataGridViewComboEditingControl control)
            {
                // The popup buttons take the column's width and the cell's height, e.g. a
                // 120-pixel column with 22-pixel rows gives 120x22 buttons, and the editing
                // control takes that same size.
                control.ItemSize = new Size(DataGridView.Columns[ColumnIndex].Width, Size.Height);
                // Only the names reach the editing control, which works purely in text;
                // ParseFormattedValue maps the chosen name back to a Value. Null Items leaves the
                // popup with no buttons.
                control.Items = Items?.Select(m => m.DisplayName).ToList();
            }
        }

        /// <summary>
        /// Turns the edited text back into a stored value, e.g. with an item {Value 3, DisplayName
        /// "Pin"} the text "Pin" returns 3; text that matches no name falls through to the base
        /// conversion.
        /// </summary>
        public override object ParseFormattedValue( object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter,
                                                    TypeConverter valueTypeConverter )
        {
            if (Items != null && Items.Count > 0)
            {
                // Compares the text with each DisplayName and takes the first match, so with
                // duplicate names the earliest item's Value wins.
                ComboBoxItem comboBoxEntity = Items.FirstOrDefault(m => formattedValue.Equals(m.DisplayName));
                if (comboBoxEntity != null)
                {
                    return comboBoxEntity.Value;
                }
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override void DetachEditingControl()
        {
            var dataGridView = DataGridView;
            // Detaching is only valid while the cell sits in a grid that is hosting an editing
            // control.
            if ( dataGridView == null || dataGridView.EditingControl == null )
            {
                throw new InvalidOperationException();
            }
            if (dataGridView.EditingControl is DataGridViewComboEditingControl compoEditingControl)
            {
                // Only the undo buffer is cleared before the base class detaches the control.
                compoEditingControl.ClearControl();
            }
            base.DetachEditingControl();
        }

        protected override object GetFormattedValue( object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                                                     TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Swaps the raw value for its display name before base formatting, so the grid shows
            // names; a value with no matching item reaches the base method as null.
            return base.GetFormattedValue(GetDisplayName(value), rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        protected override void Paint( Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                       DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                                       DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                       DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // The arrow box hugs the right edge at full cell height, e.g. a cell spanning x 100 to
            // 220 gets a box from x 202, 18 wide.
            Rectangle btnRect = new Rectangle(cellBounds.Right - ButtonWidth, cellBounds.Top, ButtonWidth, cellBounds.Height);
            ControlHelper.DrawArrow(graphics, btnRect, DataGridView.Enabled);
        }

        /// <summary>
        /// Gives the copy its own DataGridViewCellStyle only when this cell has a style of its own,
        /// so the two cells never share a style object; Tag is copied by reference.
        /// </summary>
        private void CloneInternal(DataGridViewCell dataGridViewCell)
        {
            if (HasStyle)
            {
                dataGridViewCell.Style = new DataGridViewCellStyle(Style);
            }
            dataGridViewCell.Tag = Tag;
        }

        /// <summary>
        /// Finds the first item whose Value equals the given value. An empty DisplayName falls back
        /// to the Value's text, e.g. {Value 3, DisplayName ""} gives "3". A null value or no match
        /// gives null.
        /// </summary>
        private string GetDisplayName(object value)
        {
            if (value != null && items != null && items.Count > 0)
            {
                ComboBoxItem comboBoxItem = items.FirstOrDefault(m => value.Equals(m.Value));
                if (comboBoxItem != null)
                {
                    if (!string.IsNullOrEmpty(comboBoxItem.DisplayName))
                    {
                        return comboBoxItem.DisplayName;
                    }
                    return $"{comboBoxItem.Value}";
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A read-only TextBox whose text changes only through the popup. popupWnd is non-null exactly
    /// while a popup opened by ShowCombo is showing, which keeps a second one from opening.
    /// </summary>
    public sealed class DataGridViewComboEditingControl : TextBox, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private bool valueChanged;
        private int rowIndex;
        private PopupWindow popupWnd;
        private List<string> items;

        /// <summary>
        /// One popup content per control, reused by every PopupWindow that ShowCombo creates; Items
        /// and ItemSize write straight into it.
        /// </summary>
        private readonly ComboPopup comboPopup = new ComboPopup();

        public DataGridViewComboEditingControl()
        {
            TabStop = false;
            // ReadOnly keeps the user from typing free text, so only popup choices reach the cell.
            ReadOnly = true;
            Cursor = Cursors.Arrow;
            // UserPaint routes drawing to OnPaint, which draws the text and the arrow itself.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | 
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public object EditingControlFormattedValue
        {
            get => Text;
            // A value that is not a string sets Text to null.
            set => Text = value as string;
        }

        public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl( DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            // A TextBox rejects a partly transparent BackColor, so the alpha is forced to 255,
            // e.g. ARGB(128,255,0,0) becomes (255,255,0,0); the grid's editing panel gets the same
            // colour so no mismatched border shows.
            if (dataGridViewCellStyle.BackColor.A < 255)
            {
                Color color = Color.FromArgb(255, dataGridViewCellStyle.BackColor);
                BackColor = color;
                EditingControlDataGridView.EditingPanel.BackColor = color;
            }
            else
            {
                BackColor = dataGridViewCellStyle.BackColor;
            }
            ForeColor = dataGridViewCellStyle.ForeColor;
        }

        public int EditingControlRowIndex
        {
            get => rowIndex;
            set => rowIndex = value;
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Modifier bits are masked off first, so Shift+F2 or Ctrl+F2 also opens the popup; any
            // other key stays with the control only when the grid does not want it.
            Keys keys = key & Keys.KeyCode;
            if (keys == Keys.F2)
            {
                ShowCombo();
                return true;
            }
            return !dataGridViewWantsInputKey;
        }

        /// <summary>
        /// selectAll is not used; the caret goes to the start and the list opens as soon as editing
        /// begins.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            SelectionStart = 0;
            SelectionLength = 0;
            ShowCombo();
        }

        public bool RepositionEditingControlOnValueChange => false;

        public DataGridView EditingControlDataGridView
        {
            get => dataGridView;
            set => dataGridView = value;
        }

        public bool EditingControlValueChanged
        {
            get => valueChanged;
            set => valueChanged = value;
        }

        public Cursor EditingPanelCursor => Cursor;

        public List<string> Items
        {
            get => items;
            set
            {
                items = value;
                // The popup gets an array copy, and its Data setter rebuilds all buttons; null
                // leaves it with none.
                comboPopup.Data = value?.ToArray();
            }
        }

        public Size ItemSize
        {
            get => comboPopup.ItemSize;
            // The popup size is set first, which rebuilds its buttons, and the control then takes
            // the resulting size so it covers the cell exactly.
            set
            {
                comboPopup.ItemSize = value;
                Size = comboPopup.ItemSize;
            }
        }

        public void ShowCombo()
        {
            // Does nothing while a popup is already open.
            if (popupWnd != null)
            {
                return;
            }
            popupWnd = new PopupWindow(comboPopup);

            Rectangle bounds = Bounds;
            // Bounds is in the parent's client coordinates; the drop-down is placed in screen
            // coordinates, so it is converted to open just below the control.
            bounds = Parent.RectangleToScreen(bounds);

            Point location = new Point(bounds.Left, bounds.Bottom);

            // These handlers are added on every open and removed again in PopupWndOnClosed, so
            // they never pile up on the shared popup.
            comboPopup.ItemChanged += OnItemChanged;
            popupWnd.Closed += PopupWndOnClosed;
            popupWnd.Show(location);
        }

        public void ClearControl()
        {
            ClearUndo();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base TextBox painting is replaced: the text is drawn with alpha 100 when the control
            // is disabled, and the arrow fills the right 18 pixels of the area being painted.
            SolidBrush brush = new SolidBrush(Color.FromArgb(Enabled ? 255 : 100, ForeColor));
            e.Graphics.DrawString(Text, Font, brush, e.ClipRectangle);
            Rectangle rectangle = e.ClipRectangle;
            Rectangle btnRect = new Rectangle(rectangle.Right - DataGridViewComboCell.ButtonWidth, e.ClipRectangle.Top,
                                              DataGridViewComboCell.ButtonWidth, e.ClipRectangle.Height);
            ControlHelper.DrawArrow( e.Graphics, btnRect, Enabled );
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Enabled = false;
            Enabled = true;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ShowCombo();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Keeps the popup's checked button in line with Text; when the change came from the
            // popup itself, the names already match and nothing is reset.
            if (comboPopup.SelectedItem != Text)
            {
                comboPopup.SelectedItem = Text;
            }
            // Flags the edit and tells the grid the current cell is dirty, so the grid commits the
            // new text through ParseFormattedValue.
            valueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnTextChanged(e);
        }

        private void PopupWndOnClosed( object sender, ToolStripDropDownClosedEventArgs toolStripDropDownClosedEventArgs)
        {
            // Drops both subscriptions and clears popupWnd so the next ShowCombo can open a fresh
            // window; focus returns to the grid so keys go on to the grid.
            popupWnd.Closed -= PopupWndOnClosed;
            comboPopup.ItemChanged -= OnItemChanged;
            popupWnd = null;
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.Focus();
            }
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            // Setting Text runs OnTextChanged, which marks the cell dirty.
            Text = comboPopup.SelectedItem;
        }
    }

    /// <summary>
    /// One entry of the popup list. Button appearance keeps radio behaviour, and a hovered or
    /// checked entry shows white text on blue.
    /// </summary>
    public class ItemRadioButton : RadioButton
    {
        private static readonly Color SelecColor = Color.FromArgb(0, 102, 204);
        private readonly string data;

        public string Data => data;

        public ItemRadioButton( string data)
        {
            this.data = data;
            Appearance = Appearance.Button;
            Name = "button1";
            Visible = true;
            FlatAppearance.BorderSize = 0;
            FlatStyle = FlatStyle.Flat;
            // The entry's text comes from data, never from Text, and is drawn by this handler
            // inset by 4 pixels.
            Paint += OnPaintButton;
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            // The colour follows Checked, so keyboard moves in the popup also move the highlight.
            SetColor(Checked);
            base.OnCheckedChanged(e);
        }

        protected override void OnMouseLeave( EventArgs eventargs )
        {
            // Leaving restores the colour of the checked state, undoing the hover highlight set in
            // OnMouseEnter.
            SetColor(Checked);
            base.OnMouseLeave( eventargs );
        }

        protected override void OnMouseEnter( EventArgs eventargs )
        {
            SetColor(true);
            base.OnMouseEnter( eventargs );
        }

        private void OnPaintButton(object sender, PaintEventArgs e)
        {
            var rectangle = ClientRectangle;
            Rectangle paintRect = new Rectangle( rectangle.Left + 4, ClientRectangle.Top + 4,
                                                 ClientRectangle.Width - 4, ClientRectangle.Height - 4 );
            SolidBrush brush = new SolidBrush(Color.FromArgb(Enabled ? 255 : 100, ForeColor));
            e.Graphics.DrawString(data, Font, brush, paintRect);
        }

        protected override void DestroyHandle()
        {
            // Unsubscribes the paint handler added in the constructor.
            Paint -= OnPaintButton;
            base.DestroyHandle();
        }

        private void SetColor(bool isSelected)
        {
            BackColor = isSelected ? SelecColor : Color.White;
            ForeColor = isSelected ? Color.White : Color.Black;
        }
    }

    /// <summary>
    /// A vertical stack of ItemRadioButtons, one per Data string, each ItemSize in size, top to
    /// bottom. Picking an item stores it in selectedItem, raises ItemChanged and closes the parent
    /// drop-down, so picking requires that Parent be a ToolStripDropDown.
    /// </summary>
    public class ComboPopup : UserControl
    {
        /// <summary>
        /// Parallel to Data: buttons[i] shows Data[i], rebuilt together by SetupButtons.
        /// </summary>
        private ItemRadioButton[] buttons;

        private string selectedItem;
        private string[] data;
        
        private Size itemSize;

        private EventHandler itemChanged;
        /// <summary>
        /// While true, BtnClicked ignores Click events, so a button checked by MoveUp, MoveDown or
        /// TryMove only moves the highlight and does not pick the item and close the popup.
        /// </summary>
        private bool isKeybordChange;

        public event EventHandler ItemChanged
        {
            add => itemChanged = (EventHandler) Delegate.Combine(itemChanged, value);
            remove => itemChanged = (EventHandler) Delegate.Remove(itemChanged, value);
        }

        public Size ItemSize
        {
            get => itemSize;
            set
            {
                itemSize = value;
                SetupButtons();
            }
        }

        public string[] Data
        {
            get => data;
            set
            {
                data = value;
                SetupButtons();
            }
        }

        /// <summary>
        /// Checks the button whose text equals the value and clears the rest; a value with no match
        /// leaves none checked. It raises no ItemChanged.
        /// </summary>
        public string SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                if (Data == null)
                {
                    return;
                }
                for (int index = 0; index < Data.Length; ++index)
                {
                    buttons[index].Checked = selectedItem == Data[index];
                }
            }
        }

        public ComboPopup()
        {
            InitializeComponent();
            // Data is still null here, so this call only clears Controls and buttons stays null
            // until Data is set.
            SetupButtons();
            Paint += OnPaintBorder;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "ComboPopup";
            Text = string.Empty;
            ResumeLayout( false );
        }

        /// <summary>
        /// Throws away the current buttons and builds new ones, checking the one that matches
        /// selectedItem, then sizes the popup to the stack.
        /// </summary>
        private void SetupButtons()
        {
            Controls.Clear();
            if (Data == null)
            {
                return;
            }
            int left = 0;
            int top = 0;
            buttons = new ItemRadioButton[Data.Length];
            for (int index = 0; index < Data.Length; index++)
            {
                var data = Data[index];
                buttons[index] = new ItemRadioButton(data);
                buttons[index].Location = new Point(left, top);
                buttons[index].Size = ItemSize;
                Controls.Add( buttons[index] );
                buttons[index].Click += BtnClicked;
                if (selectedItem == data)
                {
                    buttons[index].Checked = true;
                }
                top += ItemSize.Height;
            }
            // E.g. five 120x22 items give a 120x110 popup, with MaximumSize 121x111 to leave room
            // for the border.
            int height = ItemSize.Height * Data.Length;
            MaximumSize = new Size(ItemSize.Width + 1, height + 1);
            Size = new Size( ItemSize.Width, height );
            ClientSize = new Size( ItemSize.Width, height );
            Invalidate();
        }

        private void OnPaintBorder(object sender, PaintEventArgs e)
        {
            // Draws a black border around the client area.
            e.Graphics.DrawRectangle( new Pen(Color.Black), ClientRectangle );
        }

        private void BtnClicked(object sender, EventArgs e)
        {
            if (isKeybordChange)
                return;
            SetSelectedItem( ((ItemRadioButton)sender).Data );
        }

        /// <summary>
        /// Picks the checked button when Return is pressed; with nothing checked it returns and the
        /// popup stays open.
        /// </summary>
        public void SetSelectedItem()
        {
            int currentIndex = GetCurrentIndex();
            if (currentIndex == -1)
            {
                return;
            }
            SetSelectedItem(buttons[currentIndex].Data);
        }

        /// <summary>
        /// The event is raised before the drop-down is closed, while the editing control is still
        /// subscribed; its Closed handler removes that subscription.
        /// </summary>
        private void SetSelectedItem(string data)
        {
            selectedItem = data;
            itemChanged?.Invoke( null, EventArgs.Empty );
            ( (ToolStripDropDown) Parent ).Close();
        }

        /// <summary>
        /// Checks the button above the current one, e.g. index 2 moves to 1; at the top, or with
        /// nothing checked, nothing changes.
        /// </summary>
        internal void MoveUp()
        {
            int currentIndex = GetCurrentIndex();
            if (currentIndex == -1)
            {
                return;
            }
            isKeybordChange = true;
            int moveUpIndex = currentIndex - 1;
            if (moveUpIndex >= 0)
            {
                buttons[moveUpIndex].Checked = true;
            }
            isKeybordChange = false;
        }

        /// <summary>
        /// Checks the button below the current one and stops at the last; with nothing checked,
        /// nothing changes.
        /// </summary>
        internal void MoveDown()
        {
            int currentIndex = GetCurrentIndex();
            if (currentIndex == -1)
            {
                return;
            }
            isKeybordChange = true;
            int moveDownIndex = currentIndex + 1;
            if (moveDownIndex < buttons.Length)
            {
                buttons[moveDownIndex].Checked = true;
            }
            isKeybordChange = false;
        }

        /// <summary>
        /// Jumps to the next item that starts with the typed letter or digit and wraps around.
        /// Returns false when nothing is checked or no item matches.
        /// </summary>
        internal  bool TryMove( Keys key)
        {
            int currentIndex = GetCurrentIndex();
            if (currentIndex == -1)
            {
                return false;
            }
            // Casting the key code gives an upper-case letter for letter keys and the digit for
            // top-row digit keys, and StartsWith compares case-sensitively, so only items starting
            // with that exact character match.
            char keyChar = (char) key;
            if (Char.IsLetterOrDigit(keyChar))
            {
                List<ItemRadioButton> itemsBeginWithFirstLetter = buttons.Where(m => m.Data != null && m.Data.StartsWith( keyChar.ToString())).ToList();
                if (itemsBeginWithFirstLetter.Any())
                {
                    ItemRadioButton current = buttons[currentIndex];
                    int moveToIndex = 0;
                    for (int index = 0; index < itemsBeginWithFirstLetter.Count; index++)
                    {
                        ItemRadioButton button = itemsBeginWithFirstLetter[index];
                        if (button == current)
                        {
                            // With matches [A1, A2, A3] and A2 current, the move goes to A3, and
                            // from A3 it wraps to A1; a current item that is not among the matches
                            // leaves 0, the first match.
                            moveToIndex = index + 1;
                            break;
                        }
                    }
                    if (moveToIndex >= itemsBeginWithFirstLetter.Count)
                    {
                        moveToIndex = 0;
                    }
                    MoveToItem( current, itemsBeginWithFirstLetter[moveToIndex] );
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first checked button, or -1 when none is checked.
        /// </summary>
        private int GetCurrentIndex()
        {
            int index = -1;
            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                if (button.Checked)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private void MoveToItem( ItemRadioButton current, ItemRadioButton next)
        {
            // Picking the current item again does nothing; otherwise the button is checked under
            // the keyboard flag.
            if (current == next)
            {
                return;
            }
            isKeybordChange = true;
            next.Checked = true;
            isKeybordChange = false;
        }
    }

    /// <summary>
    /// A drop-down holding one ComboPopup with no padding. It sizes itself to the content plus one
    /// pixel and routes arrow, Return and letter keys to the content.
    /// </summary>
    public sealed class PopupWindow : ToolStripDropDown
    {
        private readonly ComboPopup content;

        public PopupWindow( ComboPopup content)
        {
            if ( content == null )
            {
                throw new ArgumentNullException("content");
            }
            this.content = content;
            AutoSize = false;
            DoubleBuffered = true;
            ResizeRedraw = true;
            // The wrapper lets the UserControl be an item of the drop-down.
            ToolStripControlHost host = new ToolStripControlHost( content );
            // Zero padding and margin keep the content at the top-left corner, so the
            // plus-one-pixel size in SetSize fits it exactly.
            Padding = Margin = host.Padding = host.Margin = Padding.Empty;
            SetSize();
            content.Location = Point.Empty;
            // When the popup rebuilds its buttons and resizes, the drop-down follows.
            content.Resize += ContentOnResize;
            Items.Add( host );
        }

        private void SetSize()
        {
            MinimumSize = content.MinimumSize;
            // E.g. content of 120x110 gives 121x111, the same as ComboPopup's own MaximumSize.
            MaximumSize = new Size(content.ItemSize.Width + 1, content.Size.Height + 1);
            Size = new Size(content.ItemSize.Width + 1, content.Size.Height + 1);
        }

        private void ContentOnResize(object sender, EventArgs eventArgs)
        {
            SetSize();
        }

        protected override void DestroyHandle()
        {
            content.Resize -= ContentOnResize;
            base.DestroyHandle();
        }

        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            if (keyData == Keys.Up)
            {
                content.MoveUp();
                return true;
            }
            if (keyData == Keys.Down)
            {
                content.MoveDown();
                return true;
            }
            // Return picks the checked item, but returning false lets normal key handling go on.
            if (keyData == Keys.Return)
            {
                content.SetSelectedItem();
                return false;
            }
            if (content.TryMove(keyData))
            {
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }
    }
}
