/*
 * Runs the import for one mandantNr and reduces its string status to a boolean.
 */
using Dorrinex.Framework.Base;

namespace Dorrinex.App.DravaZo.Steuern.EGF2020
{
    public class GesellschafterImportHelper
    {

        public static bool ImportGesellschafter(string mandantNr)
        {
            // Starts at "-1" so the result is false if RunImport leaves it unchanged.
            string returnValue = "-1"; 
            Dorrinex.App.Global.GesellschafterImport.GesellschafterImportMain.RunImport(mandantNr, ref returnValue);
            // Only a status parsing to 0 means success; non-numeric text makes int.Parse throw.
            if (int.Parse(returnValue) == 0)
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
