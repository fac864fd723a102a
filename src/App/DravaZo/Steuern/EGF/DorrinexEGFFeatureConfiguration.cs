/*
 * Decides which features are offered, switching EUER off through environment variables and
 * FileImport off always. Both variables are read again on every call, so a change made while the
 * process runs applies to the next query.
 */
using Dorrinex.Steuern.EGFUIConfiguration;

namespace Dorrinex.App.DravaZo.Steuern.EGF
{
    /// <summary>
    /// Konfiguration der Features des DorrinexEGF
    /// </summary>
    public class DorrinexEGFFeatureConfiguration : EGFFeatureConfiguration
    {        
        /// <inheritdoc />
        public override bool SupportsFeature(FeatureNames featureName, int year)
        {            
            // Einstellungen aus Umgebungsvariablen übernehmen
            var supportsFeatureEuerYear = System.Environment.GetEnvironmentVariable("SupportsFeatureEUERYear");            
            // EUER is switched off here only when the variable parses as an integer and year is at
            // least that value. For example, with "2023" and EUER, year 2024 returns false, while
            // 2022 falls through to the yearless check, which can still switch it off.
            if (supportsFeatureEuerYear == null || !int.TryParse(supportsFeatureEuerYear, out var euerOffFromYear) || 
                featureName != FeatureNames.EUER || year < euerOffFromYear)
                return SupportsFeature(featureName);
                
            return false;
        }

        /// <inheritdoc />
        public override bool SupportsFeature(FeatureNames featureName)
        {
            // Einstellungen aus Umgebungsvariablen übernehmen
            var supportsFeatureEuer = System.Environment.GetEnvironmentVariable("SupportsFeatureEUER");
            if (supportsFeatureEuer != null)
            {
                // Any other value, such as "0", leaves EUER enabled.
                if (supportsFeatureEuer == "1" && featureName == FeatureNames.EUER)
                    return false;                
            }
            
            // Deaktivieren FileImport immer
            if (featureName == FeatureNames.FileImport)
                return false;
            
            // Every feature other than FileImport, and EUER when switched off, is reported as
            // supported.
            return true;
        }
    }
}
