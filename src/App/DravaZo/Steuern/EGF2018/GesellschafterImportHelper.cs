/*
 * Runs the Gesellschafter import for one mandantNr and returns true only when the error count it
 * reports back is zero.
 */
namespace Dorrinex.App.DravaZo.Steuern.EGF2018
{
    public class GesellschafterImportHelper
    {
        public static bool ImportGesellschafter(string mandantNr)
        {
            // Starts at -1, so if RunImport leaves the value unchanged, the method returns false.
            string fehlerZaehler = "-1";
            Global.GesellschafterImport.GesellschafterImportMain.RunImport(mandantNr, ref fehlerZaehler);

            // int.Parse throws if RunImport writes back text that is not a whole number.
            if (int.Parse(fehlerZaehler) == 0)
                return true;

            return false;
        }
    }
}
