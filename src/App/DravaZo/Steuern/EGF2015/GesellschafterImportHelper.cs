using System;
using Dorrinex.App.Global.GesellschafterImport;

namespace Dorrinex.App.DravaZo.Steuern.EGF2015
{
    public class GesellschafterImportHelper
    {
        /// <summary>
        /// Führt den Gesellschafter Import aus
        /// </summary>
        /// <param name="mandantNr">Die Mandantennummer</param>
        /// <returns>WAHR bei Erfolg, sonst UNWAHR</returns>
        public static Boolean ImportGesellschafter(String mandantNr)
        {

              // Starts at "-1" so a failure to overwrite the value reads as failure; only a value
              // parsing to zero counts as success.
              String Returnvalue = "-1";
              GesellschafterImportMain.RunImport(mandantNr, ref Returnvalue);

              // int.Parse throws on a non-numeric or null return value rather than returning
              // false.
              int result = int.Parse(Returnvalue);
              if(result == 0)
              {
                  return true;
              }
              return false;
        }
    }
}
