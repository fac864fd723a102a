/*
 * Runs the import for one mandant number and turns the text return code it sets by reference into
 * a success flag.
 */
namespace Dorrinex.App.DravaZo.Steuern.EGF2017
{
    using Dorrinex.App.Global.GesellschafterImport;
    public class GesellschafterImportHelper
    {
        public static bool ImportGesellschafter(string mandantNr)
        {
            string retCode = "-1";
            GesellschafterImportMain.RunImport(mandantNr, ref retCode);
            // Only a code parsing to 0 gives true; a non-numeric code makes int.Parse throw.
            if (int.Parse(retCode) == 0)
                return true;
            else
                return false;
        }
    }
}
