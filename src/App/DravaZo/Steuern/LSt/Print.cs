/*
 * Builds its editors lazily from the version session's settings repository. Each read or write
 * looks up the session by id, keeps the configs whose page key equals this page's key, creates
 * editors for keys not seen before and returns the matching settings. ReadValues moves the setting
 * strings into the editors and WriteValues moves them back, with bools written as True or False
 * and dates as yyyy-MM-dd.
 */
namespace Dorrinex.App.DravaZo.Steuern.LSt
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using Dorrinex.ModelSystem.Common.Core;
    using Dorrinex.ModelSystem.Contracts.Core;
    using Dorrinex.ModelSystem.Runtime.Core;

    /// <summary>
    /// The customer's print settings page: an editor for each setting that the repository puts on
    /// this page's key, a check box for a bool and a date field for a date. A date field that is
    /// not ticked stands for a setting without a value.
    /// </summary>
    public class Print : XtraUserControl, ISettingsPropertyPage
    {
        /// <summary>
        /// Editors by setting key. The dictionary only grows, so each editor and its position are
        /// kept across reads and writes.
        /// </summary>
        private readonly string _propertyPageKey;
        private readonly Dictionary<string, Control> _editors = new Dictionary<string, Control>();

        public Print(string propertyPageKey)
        {
            _propertyPageKey = propertyPageKey;
            Name = "Print";
            Size = new System.Drawing.Size(551, 207);
        }

        public object Control
        {
            get { return this; }
        }

        public void ReadValues(IModelSettingsInfo settingsInfo)
        {
            foreach (var setting in GetSettingsForPage(settingsInfo))
            {
                // The indexer cannot miss: GetSettingsForPage creates an editor for every config
                // key before it returns settings, and it returns only settings with such keys.
                var editor = _editors[setting.Key];
                if (editor is CheckEdit checkEdit)
                {
                    bool value;
                    // bool.TryParse ignores case. Null or text that is not a bool leaves the box
                    // unticked.
                    checkEdit.Checked = bool.TryParse(setting.Value, out value) && value;
                }
                else if (editor is DateEdit dateEdit)
                {
                    DateTime date;
                    // The invariant culture lets the yyyy-MM-dd text from WriteValues read back. A
                    // null or unparsable value unticks the date, and Value then keeps what it had.
                    dateEdit.Checked = DateTime.TryParse(setting.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                    if (dateEdit.Checked)
                        dateEdit.Value = date;
                }
            }
        }

        public void WriteValues(IModelSettingsInfo settingsInfo)
        {
            foreach (var setting in GetSettingsForPage(settingsInfo))
            {
                var editor = _editors[setting.Key];
                if (editor is CheckEdit checkEdit)
                    setting.Value = checkEdit.Checked.ToString();
                else if (editor is DateEdit dateEdit)
                    setting.Value = dateEdit.Checked ? dateEdit.Value.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null;
            }
        }

        /// <summary>
        /// Empty: WriteValues has already put every value into the settings objects.
        /// </summary>
        public void SettingsSaved(IModelSettingsInfo settingsInfo)
        {
        }

        /// <summary>
        /// The settings of this page, each with its editor; an editor is made the first time its
        /// setting is shown.
        /// </summary>
        private List<Setting> GetSettingsForPage(IModelSettingsInfo settingsInfo)
        {
            var settingProvider = ModelSessionManager.GetVersionSessionById(settingsInfo.VersionSessionId)
                .GetProviderOrDefault<IModelSettingsProvider>();
            var repository = settingProvider.ConfigRepository;
            // ToDictionary makes the config keys of this page the lookup set; two configs with the
            // same key would throw here.
            var configs = repository.GetValidConfigs(settingsInfo)
                .Where(c => repository.GetElementPropertyPageKey(c, settingsInfo) == _propertyPageKey)
                .ToDictionary(c => c.Key);
            foreach (var config in configs.Values.Where(c => !_editors.ContainsKey(c.Key)))
                _editors[config.Key] = CreateEditor(config);
            return settingProvider.GetSettings(settingsInfo).Where(s => configs.ContainsKey(s.Key)).ToList();
        }

        private Control CreateEditor(SettingConfig config)
        {
            // Editors stack 30 pixels apart in creation order: the first at 12, the second at 42,
            // the third at 72.
            var top = 12 + 30 * _editors.Count;
            Control editor;
            if (config.ValueType == typeof(DateTime))
            {
                // Only a date gets a separate label, because a check box shows its key as its own
                // text.
                Controls.Add(new LabelControl { Text = config.Key, Location = new System.Drawing.Point(14, top + 3), AutoSizeMode = LabelAutoSizeMode.Horizontal });
                editor = new DateEdit { ShowCheckBox = true, Format = DateTimePickerFormat.Short, Location = new System.Drawing.Point(200, top), Width = 160 };
            }
            else
            {
                editor = new CheckEdit { Text = config.Key, Location = new System.Drawing.Point(14, top), AutoSize = true };
            }
            // The editor is named after its setting key, so it can be found by that name among the
            // page's controls.
            editor.Name = config.Key;
            Controls.Add(editor);
            return editor;
        }
    }
}
