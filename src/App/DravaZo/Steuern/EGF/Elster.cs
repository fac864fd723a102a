/*
 * Settings page with a two-option choice of whether receipts are submitted later, bound to a
 * yes/no model field. ReadValues looks up the current version session, selects option 0 for Ja and
 * option 1 otherwise, and enables the control only while the model is being edited. SettingsSaved
 * writes the choice back inside a BeginUpdate/EndUpdate pair, but only after ReadValues has run
 * and while the model is editable. WriteValues does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrinex.Business.Steuern.EGFGlobal;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Common.Core.Repository;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Runtime.Core;
using DevExpress.XtraEditors;
using Dorrinex.Steuern.Types;

namespace Dorrinex.App.DravaZo.Steuern.EGF
{
   public partial class Elster : XtraUserControl, ISettingsPropertyPage
   {
      private readonly string _propertyPageKey;
      /// <summary>
      /// Set by ReadValues. SettingsSaved skips writing until it is true, so a page that never
      /// loaded the model cannot overwrite it.
      /// </summary>
      private bool _valuesRead;

      public Elster(string propertyPageKey)
      {
         _propertyPageKey = propertyPageKey;
         InitializeComponent();
      }

      #region ISettingsPropertyPage members
      public object Control
      {
         get { return this; }
      }

      /// <summary>
      /// Keeps only the configs that the repository routes to this page's key, so the class serves
      /// whichever key it was created with.
      /// </summary>
      private IEnumerable<SettingConfig> GetConfigsForPage(
         SettingConfigRepository repository,
         IModelSettingsInfo settingsInfo)
      {
         return repository.GetValidConfigs(settingsInfo)
            .Where(c => repository.GetElementPropertyPageKey(c, settingsInfo) ==
                        _propertyPageKey);
      }

      public void ReadValues(IModelSettingsInfo settingsInfo)
      {
         GetValidSettings(settingsInfo);

         var versionSession =
            ModelSessionManager.GetVersionSessionById(
               settingsInfo.
                  VersionSessionId);
         versionSession.RequireState((ModelSessionState)PredefinedState.CurrentVersion,
            "ReadValues Elster PropertyPage");
         var value = GetBelegeNachreichenField(versionSession.Model).Value;
         // Any value other than Ja, including Nein, selects the second option.
         if (value == AuswahlJaNein.Ja)
            radioGroupElster.SelectedIndex = 0;
         else
            radioGroupElster.SelectedIndex = 1;
         radioGroupElster.Enabled =
            versionSession.Model.EditState == ModelEditState.Editing;
         _valuesRead = true;
      }

      /// <summary>
      /// Collects the keys of configs routed to this page, then filters the provider's settings
      /// down to those keys.
      /// </summary>
      private List<Setting> GetValidSettings(IModelSettingsInfo settingsInfo)
      {
         var settingProvider =
            ModelSessionManager.GetVersionSessionById(settingsInfo.VersionSessionId)
               .GetProviderOrDefault<IModelSettingsProvider>();
         var validKeys = new List<string>();
         validKeys.AddRange(GetConfigsForPage(settingProvider.ConfigRepository,
                               settingsInfo)
                            .Select(c => c.Key));
         return new List<Setting>(
            settingProvider.GetSettings(settingsInfo).Where(
               s => validKeys.Contains(s.Key)));
      }

      public void WriteValues(IModelSettingsInfo settingsInfo)
      {
      }

      private EnumField<AuswahlJaNein> GetBelegeNachreichenField(ModelRoot model)
      {
         // The field is found by a fixed element ID that differs per form group. Any group other
         // than EGF or EUER raises ArgumentException, which then reaches ReadValues or
         // SettingsSaved.
         if (model.Forms.Group == FormGroup.EGF)
            return model.GetModelElement<EnumField<AuswahlJaNein>>("{1e1d71b6-f8c5-4b44-96e9-682cfbfe66d7}");
         if (model.Forms.Group == FormGroup.EUER)
            return model.GetModelElement<EnumField<AuswahlJaNein>>("{379d1470-2a80-400e-839d-54f772a6083b}");
         throw new ArgumentException("GetBelegeNachreichenField: " + model.Forms.Group.ToString());
      }

      public void SettingsSaved(IModelSettingsInfo settingsInfo)
      {
         GetValidSettings(settingsInfo);

         var versionSession =
            ModelSessionManager.GetVersionSessionById(
               settingsInfo.
                  VersionSessionId);
         versionSession.RequireState((ModelSessionState)PredefinedState.CurrentVersion,
            "ReadValues Elster PropertyPage");
         if (versionSession.Model.EditState != ModelEditState.Editing)
            return;
         if (!_valuesRead)
            return;
         // EndUpdate sits in finally so the update bracket stays balanced even if the field lookup
         // throws.
         versionSession.Model.BeginUpdate();
         try
         {
            var field = GetBelegeNachreichenField(versionSession.Model);
            // Index 0 maps to Ja, and any other index maps to Nein.
            field.Value =
               radioGroupElster.SelectedIndex == 0 ? AuswahlJaNein.Ja : AuswahlJaNein.Nein;
         }
         finally
         {
            versionSession.Model.EndUpdate();
         }
      }
      #endregion
   }
}
