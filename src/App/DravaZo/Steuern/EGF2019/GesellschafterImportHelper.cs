/*
 * Runs GesellschafterImportMain.RunImport for mandantNr and returns true only when the error count
 * it writes back parses to zero.
 */
using Dorrinex.App.Global.GesellschafterImport;

namespace Dorrinex.App.DravaZo.Steuern.EGF2019
{
	public class GesellschafterImportHelper
	{
		public static bool ImportGesellschafter(string mandantNr)
		{
			// Starting at "-1" means the result is false if RunImport leaves this value unchanged.
			string fehlerZaehler = "-1";

			GesellschafterImportMain.RunImport(mandantNr, ref fehlerZaehler);

			if (int.Parse(fehlerZaehler)== 0)
			{
				return true;
			}
			return false;
		}
	}
}
