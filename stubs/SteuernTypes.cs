// Stand-in for the host's tax types and UI configuration (Dorrinex.Steuern.Types,
// Dorrinex.Steuern.EGFUIConfiguration, Dorrinex.Steuern.EStUIConfiguration,
// Dorrinex.App.Steuern.ESt2025.App): enums, form names, commands and the EGF feature switch.

namespace Dorrinex.Steuern.Types
{
    public enum AuswahlJaNein { Ja, Nein }

    /// <summary>The kinds of input of a profit statement.</summary>
    public enum Eingabetyp { EuerAmtlich, AnZusatzformularEAEURAnlageAV }
}

namespace Dorrinex.Steuern.EGFUIConfiguration
{
    public enum FeatureNames { EUER, FileImport }

    public enum FormNames { AnlageZurEuer, AnlageAVEUR, AnlageSE, AnlageAVSE }

    /// <summary>Which features the EGF product offers; every feature is on unless a product says otherwise.</summary>
    public class EGFFeatureConfiguration
    {
        public virtual bool SupportsFeature(FeatureNames featureName, int year) => SupportsFeature(featureName);

        public virtual bool SupportsFeature(FeatureNames featureName) => true;
    }
}

namespace Dorrinex.Steuern.EStUIConfiguration
{
    /// <summary>The ESt forms; each year's product adds its own names (see Steuern2025FormNames).</summary>
    public enum FormNames { }
}

namespace Dorrinex.App.Steuern.ESt2025.App
{
    public enum Steuern2025FormNames { EinzelEAEÜR = 2501, EAEÜR = 2502 }

    public enum Steuern2025Commands { EinzelEAEÜR = 2501, Avueb = 2502 }
}
