// Stand-in for the DevExpress WinForms editors (commercial, not served): thin subclasses of the
// WinForms controls with the members that the parts' pages use.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Maps the editors onto plain WinForms controls: CheckEdit is a CheckBox and DateEdit a
    /// DateTimePicker, whereas the DevExpress editors are their own classes. LabelAutoSizeMode has
    /// only Horizontal here, where DevExpress also offers None, Default and Vertical. RadioGroup
    /// draws its buttons only when Properties.EndInit runs.
    /// </summary>
    public enum BorderStyles { NoBorder, Simple }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; }
        public string Description { get; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Horizontal }

    public class XtraUserControl : UserControl { }

    public class CheckEdit : CheckBox { }

    public class DateEdit : DateTimePicker { }

    public class PanelControl : Panel, ISupportInitialize
    {
        public new BorderStyles BorderStyle
        {
            get => base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Simple;
            set => base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
        }
        public void BeginInit() => SuspendLayout();
        public void EndInit() => ResumeLayout();
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;
        public LabelAutoSizeMode AutoSizeMode
        {
            get => _autoSizeMode;
            set { _autoSizeMode = value; AutoSize = true; }
        }
    }

    /// <summary>Shows its Properties.Items as radio buttons; SelectedIndex follows the checked one.</summary>
    public class RadioGroup : PanelControl
    {
        private readonly List<RadioButton> _buttons = new List<RadioButton>();
        private int _selectedIndex = -1;

        public RadioGroup() { Properties = new RepositoryItemRadioGroup(this); }

        public RepositoryItemRadioGroup Properties { get; }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                for (var i = 0; i < _buttons.Count; i++) _buttons[i].Checked = i == value;
            }
        }

        internal void BuildButtons()
        {
            Controls.Clear();
            _buttons.Clear();
            var top = 4;
            foreach (var item in Properties.Items)
            {
                var button = new RadioButton { Text = item.Description, Left = 4, Top = top, AutoSize = true };
                var index = _buttons.Count;
                button.CheckedChanged += (s, e) => { if (button.Checked) _selectedIndex = index; };
                _buttons.Add(button);
                Controls.Add(button);
                top += 24;
            }
            SelectedIndex = _selectedIndex;
        }
    }

    public class RepositoryItemRadioGroup : ISupportInitialize
    {
        private readonly RadioGroup _owner;
        internal RepositoryItemRadioGroup(RadioGroup owner) { _owner = owner; }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get => _owner.BorderStyle; set => _owner.BorderStyle = value; }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();

        public void BeginInit() { }
        public void EndInit()
        {
            if (Appearance.Options.UseBackColor) _owner.BackColor = Appearance.BackColor;
            _owner.BuildButtons();
        }
    }

    public class RadioGroupItemCollection : List<RadioGroupItem> { }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }
}
