// Stand-in for StedySoft.SenseSDK, the SenseUI list controls of Windows Mobile, which can't be had
// here: working Windows Forms controls, stacked top to bottom in a scrolling list, with only the
// members that the translator uses.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace StedySoft.SenseSDK.SenseUI
{
    // SenseUIOptions imports this namespace; nothing in it is used.
}

namespace StedySoft.SenseSDK.DrawingCE
{
    public interface IPaintControl
    {
        void InvokePaint(PaintEventArgs e);
        void InvokePaintBackground(PaintEventArgs e);
    }

    public static class Resolution
    {
        public static int ScreenHeight { get { return Screen.PrimaryScreen.Bounds.Height; } }

        // A VGA device has 480 pixels or more on its shorter side; QVGA has 240.
        public static bool ScreenIsVGA
        {
            get { return Math.Min(Screen.PrimaryScreen.Bounds.Width, ScreenHeight) >= 480; }
        }
    }
}

namespace StedySoft.SenseSDK
{
    public enum ItemStatus { Off, On }

    public class SenseHeaderControl : Label
    {
        public SenseHeaderControl()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            Font = new Font(FontFamily.GenericSansSerif, 10F, FontStyle.Bold);
            TextAlign = ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>
    /// The list: its items one below the other, as wide as the list, scrolled when they don't fit.
    /// </summary>
    public class SenseListControl : Panel
    {
        public interface ISenseListItem
        {
            Rectangle ClientRectangle { get; }
        }

        public SenseListControl()
        {
            AutoScroll = true;
            BackColor = Color.White;
        }

        // The device list scrolls kinetically; here these are plain settings.
        public bool IsSecondaryScrollType { get; set; }
        public int MinimumMovement { get; set; }
        public bool ShowScrollIndicator { get; set; }
        public float Springback { get; set; }
        public int ThreadSleep { get; set; }
        public int TopIndex { get; set; }
        public float Velocity { get; set; }

        public ISenseListItem FocusedItem
        {
            get
            {
                foreach (Control item in Controls)
                {
                    if (item.ContainsFocus)
                    {
                        return item as ISenseListItem;
                    }
                }
                return null;
            }
            set
            {
                if (value is Control)
                {
                    ((Control)value).Focus();
                }
            }
        }

        public void AddItem(SensePanelItem item)
        {
            Controls.Add(item);
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout(true);
        }

        public void Clear()
        {
            Controls.Clear();
        }

        public void ScrollIntoView(SensePanelItem item)
        {
            ScrollControlIntoView(item);
        }

        /// <summary> Moves the items down by offset pixels (up when it is negative). </summary>
        public void ScrollList(int offset)
        {
            AutoScrollPosition = new Point(0, -AutoScrollPosition.Y - offset);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Children report themselves hidden while the list is, so all are placed until it shows.
            // The items leave room for the vertical scroll bar, so no horizontal one is needed.
            int top = AutoScrollPosition.Y;
            int width = Width - SystemInformation.VerticalScrollBarWidth;
            foreach (Control item in Controls)
            {
                if (item.Visible || !Visible)
                {
                    item.SetBounds(0, top, width, item.Height);
                    top += item.Height;
                }
            }
            base.OnLayout(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout();
        }
    }

    /// <summary>
    /// An item of the list: a label at its left, the item's own control beside it.
    /// </summary>
    public class SensePanelItem : Panel, SenseListControl.ISenseListItem
    {
        protected Label label = new Label();
        private bool showSeparator;

        public SensePanelItem(string name)
        {
            Name = name;
            Height = 32;
            Padding = new Padding(2, 2, 2, 3);
            label.Dock = DockStyle.Left;
            label.Width = 0;
            label.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(label);
        }

        public string LabelText
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                label.Width = String.IsNullOrEmpty(value) ? 0 : 80;
            }
        }

        public bool ShowSeparator
        {
            get { return showSeparator; }
            set { showSeparator = value; Invalidate(); }
        }

        // The item's place in the list, which is what callers of the list measure.
        Rectangle SenseListControl.ISenseListItem.ClientRectangle
        {
            get { return Bounds; }
        }

        protected void AddControl(Control control)
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (showSeparator)
            {
                e.Graphics.DrawLine(Pens.LightGray, 0, Height - 1, Width, Height - 1);
            }
        }
    }

    public class SensePanelDividerItem : SensePanelItem
    {
        public SensePanelDividerItem(string name, string text) : base(name)
        {
            Height = 24;
            label.Dock = DockStyle.Fill;
            label.BackColor = Color.LightSteelBlue;
            label.Font = new Font(FontFamily.GenericSansSerif, 9F, FontStyle.Bold);
            label.Text = text;
        }

        public override string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }
    }

    public class SensePanelTextboxItem : SensePanelItem
    {
        private TextBox textbox = new TextBox();

        public SensePanelTextboxItem() : base("")
        {
            textbox.ScrollBars = ScrollBars.Vertical;
            // The item reports the focus of its textbox as its own.
            textbox.GotFocus += delegate { OnGotFocus(EventArgs.Empty); };
            textbox.LostFocus += delegate { OnLostFocus(EventArgs.Empty); };
            AddControl(textbox);
        }

        public TextBox Textbox { get { return textbox; } }

        public override string Text
        {
            get { return textbox.Text; }
            set { textbox.Text = value; }
        }

        public bool AcceptsReturn { get { return textbox.AcceptsReturn; } set { textbox.AcceptsReturn = value; } }
        public bool AcceptsTab { get { return textbox.AcceptsTab; } set { textbox.AcceptsTab = value; } }
        public int MaxLength { get { return textbox.MaxLength; } set { textbox.MaxLength = value; } }
        public bool Multiline { get { return textbox.Multiline; } set { textbox.Multiline = value; } }
        public bool WordWrap { get { return textbox.WordWrap; } set { textbox.WordWrap = value; } }
        public int LabelWidth { get { return label.Width; } set { label.Width = value; } }

        public string SelectedText { get { return textbox.SelectedText; } }
        public int SelectionStart { get { return textbox.SelectionStart; } set { textbox.SelectionStart = value; } }
        // Mono's multi-line TextBox miscounts line breaks in SelectionLength; the device's item
        // reports the length of the selected text.
        public int SelectionLength { get { return textbox.SelectedText.Length; } }

        public void SelectAll()
        {
            textbox.SelectAll();
        }

        public void Undo()
        {
            textbox.Undo();
        }
    }

    public class SensePanelButtonItem : SensePanelItem
    {
        public delegate void ClickEventHandler(object Sender);
        public new event ClickEventHandler OnClick;
        private Button button = new Button();

        public SensePanelButtonItem(string name) : base(name)
        {
            button.Click += delegate { if (OnClick != null) OnClick(this); };
            AddControl(button);
        }

        public override string Text
        {
            get { return button.Text; }
            set { button.Text = value; }
        }
    }

    public class SensePanelComboItem : SensePanelItem
    {
        public class Item
        {
            public Item(string text, object value)
            {
                Text = text;
                Value = value;
            }

            public string Text { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary> The combo's items; every change shows in its drop-down list at once. </summary>
        public class ItemCollection : Collection<Item>
        {
            private ComboBox box;

            internal ItemCollection(ComboBox box)
            {
                this.box = box;
            }

            protected override void InsertItem(int index, Item item)
            {
                base.InsertItem(index, item);
                box.Items.Insert(index, item);
            }

            protected override void SetItem(int index, Item item)
            {
                base.SetItem(index, item);
                box.Items[index] = item;
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                box.Items.RemoveAt(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                box.Items.Clear();
            }
        }

        public delegate void SelectedIndexChangedEventHandler(object Sender, int Index);
        public event SelectedIndexChangedEventHandler OnSelectedIndexChanged;
        private ComboBox box = new ComboBox();
        private ItemCollection items;

        public SensePanelComboItem(string name) : base(name)
        {
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            // Raised for every change of the selection, the program's own included.
            box.SelectedIndexChanged += delegate
            {
                if (OnSelectedIndexChanged != null) OnSelectedIndexChanged(this, box.SelectedIndex);
            };
            items = new ItemCollection(box);
            AddControl(box);
        }

        public ItemCollection Items { get { return items; } }

        public int SelectedIndex
        {
            get { return box.SelectedIndex; }
            set { box.SelectedIndex = value; }
        }

        public Item SelectedItem
        {
            get { return box.SelectedItem as Item; }
            set { box.SelectedItem = value; }
        }
    }

    public class SensePanelOnOffItem : SensePanelItem
    {
        private CheckBox box = new CheckBox();
        private Label secondary = new Label();

        public SensePanelOnOffItem(string name) : base(name)
        {
            Height = 44;
            secondary.Dock = DockStyle.Bottom;
            secondary.ForeColor = Color.Gray;
            AddControl(box);
            Controls.Add(secondary);
        }

        public string PrimaryText { get { return box.Text; } set { box.Text = value; } }
        public string SecondaryText { get { return secondary.Text; } set { secondary.Text = value; } }

        public ItemStatus Status
        {
            get { return box.Checked ? ItemStatus.On : ItemStatus.Off; }
            set { box.Checked = (value == ItemStatus.On); }
        }
    }

    public class SensePanelTrackbarItem : SensePanelItem
    {
        public delegate void ValueEventHandler(object Sender, int Value);
        public event ValueEventHandler OnValueChanged;
        private TrackBar bar = new TrackBar();
        private Label title = new Label();

        public SensePanelTrackbarItem(string name) : base(name)
        {
            Height = 64;
            bar.Maximum = 100;
            bar.TickFrequency = 10;
            bar.ValueChanged += delegate { if (OnValueChanged != null) OnValueChanged(this, bar.Value); };
            title.Dock = DockStyle.Top;
            AddControl(bar);
            Controls.Add(title);
        }

        public override string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public int Value
        {
            get { return bar.Value; }
            set { bar.Value = value; }
        }
    }

    public class SensePanelNumericItem : SensePanelItem
    {
        public delegate void ValueChangedEventHandler(object Sender, int Value);
        public event ValueChangedEventHandler OnValueChanged;
        private NumericUpDown box = new NumericUpDown();

        public SensePanelNumericItem(string name) : base(name)
        {
            box.ValueChanged += delegate { if (OnValueChanged != null) OnValueChanged(this, Value); };
            AddControl(box);
        }

        public string PrimaryText { get { return LabelText; } set { LabelText = value; } }
        public int Minimum { get { return (int)box.Minimum; } set { box.Minimum = value; } }
        public int Maximum { get { return (int)box.Maximum; } set { box.Maximum = value; } }

        // A value outside Minimum..Maximum is held at the nearer end.
        public int Value
        {
            get { return (int)box.Value; }
            set { box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, value)); }
        }

        // The device asks for the number in a dialog; here it is typed in place.
        public bool AutoShowDialog { get; set; }
        public string AutoShowDialogText { get; set; }
    }
}
