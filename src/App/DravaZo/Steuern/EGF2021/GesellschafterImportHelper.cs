/*
 * Runs GesellschafterImportMain.RunImport for one mandantNr and turns the error count it writes
 * back as a string into a success flag.
 */
using Dorrinex.App.Global.GesellschafterImport;

namespace Dorrinex.App.DravaZo.Steuern.EGF2021
{
    public class GesellschafterImportHelper
    {
        public static bool ImportGesellschafter(string mandantNr)
        {
            // Starting at -1 keeps the result false unless RunImport writes back "0"; int.Parse
            // throws on non-numeric text.
            string fehlerZaehler = "-1";
            GesellschafterImportMain.RunImport(mandantNr, ref fehlerZaehler);
            if (int.Parse(fehlerZaehler) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
