/*
 * Runs GesellschafterImportMain.RunImport for mandantNr and turns its string result code into a
 * bool.
 */
using Dorrinex.Steuern.Types;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Core.Version;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Framework.Base;
using Common.App.Steuern.UebernahmeANL;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.App.Global.GesellschafterImport;

namespace Dorrinex.App.DravaZo.Steuern.EGF2016
{
  public class GesellschafterImportHelper
  {
    public static bool ImportGesellschafter(string mandantNr)
    {
      // Stays -1, and so yields false, if RunImport leaves it unchanged.
      string resultNr = "-1";
      GesellschafterImportMain.RunImport(mandantNr, ref resultNr);

      // Only 0 means success; non-numeric text makes int.Parse throw.
      if(int.Parse(resultNr) == 0)
        return true;
      else
        return false;
    }
  }
}
