/*
 * Registers five user-scoped print settings, valid from 2013 onward, and groups them under a
 * "Drucken" property page that the factory turns into a Print page. The repository appends its
 * entries after the base items, and page-key lookup falls back to the base class for every other
 * key. A shared trace source is also declared.
 */
namespace Dorrinex.App.DravaZo.Steuern.LSt
{
    using Dorrinex.Diagnostics;
    using Dorrinex.ModelSystem.Common.Core;
    using Dorrinex.ModelSystem.Common.Core.Repository;
    using Dorrinex.ModelSystem.Contracts.Core;
    using System;
    using System.Reflection;
    using static Dorrinex.App.DravaZo.Steuern.LSt.Static;

    public class DorrinexSettingConfigRepository : ModelSettingConfigRepository
    {
        protected override void AddConfigItems()
        {
            // The base items are added first so the print entries are appended after them.
            base.AddConfigItems();
            this.SettingConfigList.Add(new SettingConfig("StempelDruckBearbeiter", typeof(bool), SettingScope.User,
                FormGroup.Drucken, new DateTime(2013, 1, 1), new DateTime(3000, 1, 1)));
      
            this.SettingConfigList.Add(new SettingConfig("StempelDruckEMail", typeof(bool), SettingScope.User,
                FormGroup.Drucken, new DateTime(2013, 1, 1), new DateTime(3000, 1, 1)));

            // Only this setting and the next pass a default value, the string "True" from
            // true.ToString().
            this.SettingConfigList.Add(new SettingConfig("DruckDatumEnabled", typeof(bool), SettingScope.User,
                FormGroup.Drucken, new DateTime(2013, 1, 1), new DateTime(3000, 1, 1), true.ToString()));

            this.SettingConfigList.Add(new SettingConfig("DruckSystemDatum", typeof(bool), SettingScope.User,
                FormGroup.Drucken, new DateTime(2013, 1, 1), new DateTime(3000, 1, 1), true.ToString()));

            // This is the only non-bool setting.
            this.SettingConfigList.Add(new SettingConfig("DruckAbwDatum", typeof(DateTime), SettingScope.User,
                FormGroup.Drucken, new DateTime(2013, 1, 1), new DateTime(3000, 1, 1)));
        }
        public override string GetElementPropertyPageKey(SettingConfig config, IModelSettingsInfo settingsInfo)
        {
            // These keys must match the ones registered in AddConfigItems; a key added there but
            // not here gets the base class page key.
            if (config.Key == "StempelDruckBearbeiter" || config.Key == "StempelDruckEMail"
                 || config.Key == "DruckDatumEnabled" || config.Key == "DruckSystemDatum"
                 || config.Key == "DruckAbwDatum")
            {
                return "Drucken";
            }
            else
            {
                return base.GetElementPropertyPageKey(config, settingsInfo);
            }
        }
    }

    public class DorrinexSettingsPropertyPageFactory : ISettingsPropertyPageFactory
    {
      
        public ISettingsPropertyPage CreatePropertyPage(string propertyPageKey)
        {
   
            // This literal must equal the key returned above, or the print settings get no page.
            if (propertyPageKey == "Drucken")
            {
                return new Print(propertyPageKey);
            }
            // Any key other than "Drucken" yields null.
            return null;
        }      
    }

    internal static class Static
    {
        /// <summary>
        /// The trace source is named after the executing assembly's simple name.
        /// </summary>
        internal static TraceSource Trace = new TraceSource(Assembly.GetExecutingAssembly().GetName().Name);
    }
}
