// Stand-in for the host's ESt2019 profit-statement model (Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model),
// which the EGF2019 asset schedule transfer fills: the businesses, their asset schedules and their
// special-business annexes. Behaviour sits in the model-system base types.
using Dorrinex.ModelSystem.Core;
using Dorrinex.Steuern.Types;

namespace Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model
{
    using Zeilen = ModelObjectList<EÜREineAnlageAnlageAVEingabeEineZeile>;

    public class EÜREineAnlage : ModelObject
    {
        public StringField FibuMandant { get; } = new StringField();
        public StringField ArtDesBetriebes { get; } = new StringField();
        public QualifiedModelObjectList<EÜRAusgabeNachEingabetyp> AusgabeNachEingabetyp { get; } = new QualifiedModelObjectList<EÜRAusgabeNachEingabetyp>(typeof(Eingabetyp));
        public EÜREineAnlageAnlageAV AnlageEÜRAV { get; } = new EÜREineAnlageAnlageAV();
        public ModelObjectList<EÜREineAnlageAnlageSE> AnlageSE { get; } = new ModelObjectList<EÜREineAnlageAnlageSE>();
    }

    public class EÜRAusgabeNachEingabetyp : ModelObject { }

    public class EÜREineAnlageAnlageSE : ModelObject
    {
        public EÜREineAnlageAnlageAVSE AnlageAVSE { get; } = new EÜREineAnlageAnlageAVSE();
    }

    public class EÜREineAnlageAnlageAV : ModelObject
    {
        public EÜREineAnlageAnlageAVEingabe Eingabe { get; } = new EÜREineAnlageAnlageAVEingabe();
    }

    public class EÜREineAnlageAnlageAVSE : ModelObject
    {
        public EÜREineAnlageAnlageAVEingabe Eingabe { get; } = new EÜREineAnlageAnlageAVEingabe();
    }

    public class EÜREineAnlageAnlageAVEingabe : ModelObject
    {
        public StringField AnlMandant { get; } = new StringField();
        public Zeilen Grundstücke_GrundUndBoden { get; } = new Zeilen();
        public Zeilen Grundstücke_Gebäude { get; } = new Zeilen();
        public Zeilen Grundstücke_Andere { get; } = new Zeilen();
        public Zeilen Arbeitszimmer_GrundUndBoden { get; } = new Zeilen();
        public Zeilen Arbeitszimmer_Gebäudeanteil { get; } = new Zeilen();
        public Zeilen ImmmaterielleWg { get; } = new Zeilen();
        public Zeilen BeweglicheWG_Kfz { get; } = new Zeilen();
        public Zeilen BeweglicheWG_Büroaustattung { get; } = new Zeilen();
        public Zeilen BeweglicheWG_Andere { get; } = new Zeilen();
        public Zeilen Sammelposten_lfdWJ { get; } = new Zeilen();
        public Zeilen Sammelposten_WJMinus1Jahr { get; } = new Zeilen();
        public Zeilen Sammelposten_WJMinus2Jahre { get; } = new Zeilen();
        public Zeilen Sammelposten_WJMinus3Jahre { get; } = new Zeilen();
        public Zeilen Sammelposten_WJMinus4Jahre { get; } = new Zeilen();
        public Zeilen Finanzanlagen_AnteileUnternehmen { get; } = new Zeilen();
        public Zeilen Finanzanlagen_Andere { get; } = new Zeilen();
        public Zeilen KontenOhneTaxonomie { get; } = new Zeilen();
    }

    public class EÜREineAnlageAnlageAVEingabeEineZeile : ModelObject
    {
        public StringField Bezeichnung { get; } = new StringField();
        public DecimalField AHK { get; } = new DecimalField();
        public DecimalField BuchwertZumBeginnWj { get; } = new DecimalField();
        public DecimalField Zugänge { get; } = new DecimalField();
        public DecimalField Abgänge { get; } = new DecimalField();
        public DecimalField AfaAuflösungsbetrag { get; } = new DecimalField();
        public DecimalField SonderAfa7gEStG { get; } = new DecimalField();
    }
}
