/*
 * Adds three print-date settings for the common form group on top of the EGF settings and routes
 * them to the "Drucken" page, which the factory turns into a PrintV2 page.
 */
using Dorrinex.Business.Steuern.EGFGlobal;
using Dorrinex.ModelSystem.Common.Core;

namespace Dorrinex.App.DravaZo.Steuern.EGF
{
	public class DorrinexSettingConfigRepository : EGFSettingConfigRepository
	{
        protected override void AddConfigItems()
		{
			// The base entries are added first, so these three follow them in the list.
			base.AddConfigItems();
			SettingConfigList.Add(new SettingConfig("DruckDatumEnabled", typeof(bool), SettingScope.ModelFormGroup,
			   FormGroup.Common, new System.DateTime(2015, 1, 1), new System.DateTime(3000, 1, 1), bool.TrueString));
			SettingConfigList.Add(new SettingConfig("DruckSystemDatum", typeof(bool), SettingScope.ModelFormGroup,
			   FormGroup.Common, new System.DateTime(2015, 1, 1), new System.DateTime(3000, 1, 1), bool.TrueString));
			// Unlike the two bool flags, this DateTime setting is given no trailing string
			// argument.
			SettingConfigList.Add(new SettingConfig("DruckAbwDatum", typeof(System.DateTime),
				SettingScope.ModelFormGroup, FormGroup.Common, new System.DateTime(2015, 1, 1),
				new System.DateTime(3000, 1, 1)));

		}

		public override string GetElementPropertyPageKey(SettingConfig config,
		   IModelSettingsInfo settingsInfo)
		{
			// These keys must match the ones added in AddConfigItems, and "Drucken" must match the
			// key handled in DorrinexSettingsPropertyPageFactory.
			switch (config.Key)
			{
				case "DruckDatumEnabled":
				case "DruckSystemDatum":
				case "DruckAbwDatum":
					return "Drucken";
				// Every other key keeps the page chosen by the base repository.
				default:
					return base.GetElementPropertyPageKey(config, settingsInfo);
			}
		}
	}
}
