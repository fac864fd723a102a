/*
 * Maps a property-page key to a new page instance, and each page receives the key it was created
 * for.
 */
using Dorrinex.App.Steuern.EGF.Global.Module;
using Dorrinex.ModelSystem.Contracts.Core;

namespace Dorrinex.App.DravaZo.Steuern.EGF
{
   public class DorrinexSettingsPropertyPageFactory : ISettingsPropertyPageFactory
   {
      public ISettingsPropertyPage CreatePropertyPage(string propertyPageKey)
      {
         switch (propertyPageKey)
         {
            case "Drucken":
               return new PrintV2(propertyPageKey);
            case "Elster":
               return new Elster(propertyPageKey);
            case "EGF":
               return new Dorrinex.App.Steuern.EGF.Global.Module.EGF(propertyPageKey);
            // Unknown keys yield null, so callers must cope with no page being returned.
            default:
               return null;
         }
      }
   }
}
