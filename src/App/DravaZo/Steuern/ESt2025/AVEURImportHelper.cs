/*
 * Imports fixed-asset data into the EÜREineAnlageAnlageAV input of one chosen EÜREineAnlage, using
 * a DataSet shared through the application's named-object store. TransferAVEUER builds two tables
 * and fills ZuordnungsTable with one row per EÜREineAnlage in the model. It registers the DataSet
 * under a new Guid and passes that Guid's string to Uebernahme.ANLUebernahme. If the returned info
 * is 1 and the named object is still a DataSet, it reads back the first selected assignment row
 * and finds the matching EÜREineAnlage. It then clears that anlage's input rows and lets
 * TransferAnlDataToAveur map AVEURTable rows into the target lists. The AddWgDaten helpers are
 * layered, each adding fields on top of a smaller set.
 */
using Dorrinex.App.Steuern.ESt.Global.Module;
using Dorrinex.App.Steuern.ESt2025.App;
using Dorrinex.ModelSystem.Contracts.Core;
using System;
using System.Data;
using System.Linq;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Steuern.EStUIConfiguration;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Core.Version;
using Common.App.Steuern.UebernahmeANL;
using Dorrinex.Framework.Base;
using Dorrinex.Steuern.BasisGewinnEinkünfte2025.GewinnEinkünfte.Model;

namespace Dorrinex.App.DravaZo.Steuern.ESt2025
{
    public class AVEURImportHelper
    {
        #region Constants

        /// <summary>
        /// These column names are used both when the two tables are built and on every read of a
        /// row in this class, so creation and lookup must stay in step.
        /// </summary>
        private const string CLevel = "Level";
        private const string CBezeichnung = "Bezeichnung";
        private const string CAhk = "AHK";
        private const string CBwBeginn = "BuchwertBeginn";
        private const string CZugang = "Zugaenge";
        private const string CSonderAfA = "SonderAfA";
        private const string CAfa = "AfA";
        private const string CAbgang = "Abgaenge";
        private const string CBwEnde = "BuchwertEnde";
        private const string CArtDesBetriebs = "ArtDesBetriebs";
        private const string CAnlageAveur = "AnlageAVEUR";
        private const string CAnlMandant = "AnlMandant";
        private const string CSelected = "Selected";
        private const string CKonto = "Konto";
        private const string CNummer = "Nummer";

        #endregion

        #region Public Functions
        /// <summary>
        /// Runs synchronously. It changes nothing when the model is null, info is not 1, the named
        /// object is missing or not a DataSet, or no assignment row is selected and matched.
        /// </summary>
        public static void TransferAVEUER(VersionSession versionSession)
        {
            #region UebernahmeANL

            // The same Guid both registers the DataSet and fetches the result afterwards. Its
            // string form, sGuid, is what the import call receives, and info starts as "0".
            Guid id = Guid.NewGuid();
            string sGuid = id.ToString();
            string info = "0";

            //Create temporary DataTable DataSet
            var dataSet = new DataSet("AVEURDataSet");

            // Rows of AVEURTable are only read from the DataSet found under the Guid after the
            // import call, never filled here.
            var uebernahmeTable = dataSet.Tables.Add("AVEURTable");
            uebernahmeTable.Columns.Add(CLevel, typeof(decimal));
            uebernahmeTable.Columns.Add(CBezeichnung, typeof(string));
            uebernahmeTable.Columns.Add(CAhk, typeof(decimal));
            uebernahmeTable.Columns.Add(CBwBeginn, typeof(decimal));
            uebernahmeTable.Columns.Add(CZugang, typeof(decimal));
            uebernahmeTable.Columns.Add(CSonderAfA, typeof(decimal));
            uebernahmeTable.Columns.Add(CAfa, typeof(decimal));
            uebernahmeTable.Columns.Add(CAbgang, typeof(decimal));
            uebernahmeTable.Columns.Add(CBwEnde, typeof(decimal));
            uebernahmeTable.Columns.Add(CKonto, typeof(string));
            uebernahmeTable.Columns.Add(CNummer, typeof(string));

            // Holds one row per EÜR form, with Selected starting as false. After the import, the
            // first row whose Selected is true picks the target anlage.
            var zuordnungsTable = dataSet.Tables.Add("ZuordnungsTable");
            zuordnungsTable.Columns.Add(CArtDesBetriebs, typeof(string));
            zuordnungsTable.Columns.Add(CAnlageAveur, typeof(string));
            zuordnungsTable.Columns.Add(CAnlMandant, typeof(string));
            zuordnungsTable.Columns.Add(CSelected, typeof(bool));

            // The DataSet must be registered before ANLUebernahme is called, because only the Guid
            // string is handed over.
            ApplicationFactory.Application.AddNamedObject(id, dataSet);

            VersionInfo versionInfo = versionSession.VersionInfo;
            var modelroot = versionSession.Model;

            // This is a 1-based running number that becomes part of each row label. The matching
            // pass after the import resets it to 1 and rebuilds the labels the same way.
            var index = 1;
            if (modelroot != null)
            {
                var mobjs = modelroot.AllSubObjects.Where(mo => mo is EÜREineAnlage);
                // The sequence is materialised once, so the later matching pass walks the same
                // objects in the same order that produced the numbered labels.
                var modelObjects = mobjs as ModelObject[] ?? mobjs.ToArray();
                foreach (EÜREineAnlage anlage in modelObjects)
                {
                    // Starts empty, then takes the anlage's FibuMandant if it has one. It can be
                    // overwritten by an AV sub-object's AnlMandant when an Avueb child form is
                    // found.
                    var fibuMandant = string.Empty;
                    DataRow zuordnungsRow = zuordnungsTable.NewRow();
                    if (anlage.FibuMandant.HasValue)
                    {
                        fibuMandant = anlage.FibuMandant.Value;
                    }

                    var mobjs2 = anlage.SubObjects.Where(mo => mo is EÜREineAnlageAnlageAV);
                    // Stays "-" unless some child form of the anlage's EinzelEAEÜR instance has
                    // the Avueb command id; then it becomes "+".
                    string anlageAveur = "-";
                    foreach (ModelObject mo2 in mobjs2)
                    {
                        var anlageEÜREAV = (EÜREineAnlageAnlageAV)mo2;
                        // The form lookup depends only on the anlage, not on mo2. Every AV
                        // sub-object of one anlage therefore checks the same child forms.
                        var formInstanceInfo = Functions.GetOrCreateSingleForm((FormNames)Steuern2025FormNames.EinzelEAEÜR,
                            anlage.AusgabeNachEingabetyp, null);
                        if (formInstanceInfo != null)
                        {
                            foreach (FormInfo.FormInfoInstanceCollection child in modelroot.Forms.GetChildFormInstances(formInstanceInfo))
                            {
                                foreach (var instanceInfo in child)
                                {
                                    if (instanceInfo.FormInfo.Command.CommandId == (int)Steuern2025Commands.Avueb)
                                    {
                                        anlageAveur = "+";
                                        if (anlageEÜREAV.Eingabe.AnlMandant.HasValue)
                                        {
                                            fibuMandant = anlageEÜREAV.Eingabe.AnlMandant.Value;
                                        }
                                        // This break leaves only the innermost loop. The loop over
                                        // child collections carries on, and a later Avueb match
                                        // can set fibuMandant again.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // For example, the third anlage with ArtDesBetriebes "Handel" gives "3. Anlage
                    // EÜR: Handel". This exact text is later the only key used to find the anlage
                    // again.
                    zuordnungsRow[CArtDesBetriebs] = string.Format("{0}. Anlage EÜR: {1}", index, anlage.ArtDesBetriebes.Value);
                    zuordnungsRow[CAnlageAveur] = anlageAveur;
                    zuordnungsRow[CAnlMandant] = fibuMandant;
                    zuordnungsRow[CSelected] = false;
                    zuordnungsTable.Rows.Add(zuordnungsRow);
                    index++;
                }

                // The model year goes to the import as text; the int form is passed to
                // TransferAnlDataToAveur for the Sammelposten labels.
                string txtVJ = versionSession.ModelMetaData.Year.ToString();
                Uebernahme uebernahmeANLFactory = new Uebernahme();
                // info is passed by reference, and only a value that parses to 1 lets the transfer
                // continue.
                uebernahmeANLFactory.ANLUebernahme(versionSession.ClientId, sGuid, ref info, txtVJ);

                // A return value of false is ignored on purpose; iInfo then stays 0 and the check
                // below fails.
                int.TryParse(info, out int iInfo);
                // The result is fetched by the same Guid. Both tables below are read from this
                // object, not from the locals created earlier.
                var result = ApplicationFactory.Application.GetNamedObject(id);
                if (result != null && iInfo == 1)
                {
                    // Waits for any running automatic calculation to finish before the model is
                    // changed. The string is the label handed to the service.
                    var autoCalcSessionService = versionSession.GetSessionServiceOrDefault<IAutoCalcSessionService>();
                    autoCalcSessionService.WaitForCalculationRunCompletion("Datenübernahme Anlagenbuchhaltung");
                    dataSet = result as DataSet;

                    if (dataSet != null)
                    {
                        // The tables are looked up by name in the returned DataSet, so both names
                        // must match the ones used when it was built.
                        uebernahmeTable = dataSet.Tables["AVEURTable"];
                        zuordnungsTable = dataSet.Tables["ZuordnungsTable"];
                        var artDesBetriebs = string.Empty;
                        var matchingFibuMandant = string.Empty;
                        foreach (DataRow row in zuordnungsTable.Rows)
                        {
                            // The cast needs a non-null bool in every row it reaches. Only the
                            // first selected row counts; later selected rows are ignored.
                            if ((bool)row[CSelected])
                            {
                                artDesBetriebs = row[CArtDesBetriebs] as string;
                                matchingFibuMandant = row[CAnlMandant] as string;
                                break;
                            }
                        }

                        EÜREineAnlage einzelEAEurAnlage = null;
                        EÜREineAnlageAnlageAV anlageEÜREAV = null;

                        // Rebuilds the same "n. Anlage EÜR: ..." labels to find the selected
                        // anlage. With no selected row, artDesBetriebs stays empty and nothing
                        // matches. If two anlagen give the same label, the later one wins because
                        // the loop does not stop.
                        index = 1;
                        foreach (EÜREineAnlage anlage in modelObjects)
                        {
                            if (string.Format("{0}. Anlage EÜR: {1}", index, anlage.ArtDesBetriebes.Value) == artDesBetriebs)
                            {
                                einzelEAEurAnlage = anlage;
                                anlageEÜREAV = anlage.AnlageEÜRAV;
                            }
                            index++;
                        }

                        if (anlageEÜREAV != null)
                        {
                            //Update MD
                            versionInfo.Model.BeginUpdate();
                            try
                            {
                                // Stores the mandant from the selected assignment row, which may
                                // be an empty string.
                                anlageEÜREAV.Eingabe.AnlMandant.Value = matchingFibuMandant;

                                //Delete alle FZEs mit Datenherkunft UI und Datenherkunft Anl 
                                foreach (var element in anlageEÜREAV.Eingabe.Elements.Where(o => o is ModelObjectList<EÜREineAnlageAnlageAVEingabeEineZeile>))
                                {
                                    var zeilenListe = (ModelObjectList<EÜREineAnlageAnlageAVEingabeEineZeile>)element;
                                    // Walks backwards so RemoveAt does not shift rows not yet
                                    // visited. Any row with at least one field of origin UI or
                                    // Anlagenbuchhaltung is removed. Rows with neither origin
                                    // stay.
                                    for (int i = zeilenListe.Count - 1; i >= 0; i--)
                                    {
                                        var eingabeEineZeile = zeilenListe[i];
                                        //"Normales" FZE 
                                        if (eingabeEineZeile.Fields.Any(f => f.Origin == Datenherkunft.UI))
                                        {
                                            zeilenListe.RemoveAt(i);
                                            continue;
                                        }

                                        if (eingabeEineZeile.Fields.Any(f => f.Origin == Datenherkunft.Anlagenbuchhaltung))
                                        {
                                            //Datenuebernahme manueller Fzes ANL-Buchhaltung
                                            zeilenListe.RemoveAt(i);
                                            continue;
                                        }
                                    }
                                }

                                // Ensures the EinzelEAEÜR form instance exists first. The EAEÜR
                                // sub-form for Eingabetyp AnZusatzformularEAEURAnlageAV is then
                                // created under it, before the rows are filled.
                                var commandInstance = Functions.GetOrCreateSingleForm((FormNames)Steuern2025FormNames.EinzelEAEÜR,
                                    einzelEAEurAnlage.AusgabeNachEingabetyp, null);

                                Functions.GetOrCreateSingleForm((FormNames)Steuern2025FormNames.EAEÜR, einzelEAEurAnlage.AusgabeNachEingabetyp, commandInstance, string.Empty,
                                    Dorrinex.Steuern.Types.Eingabetyp.AnZusatzformularEAEURAnlageAV);

                                // Makes Anlagenbuchhaltung the pushed origin while new rows are
                                // written, which is one of the two origins the cleanup above
                                // removes. The inner finally always pops it again.
                                versionInfo.Model.PushOrigin(Datenherkunft.Anlagenbuchhaltung);
                                try
                                {
                                    TransferAnlDataToAveur(anlageEÜREAV, uebernahmeTable, versionSession.ModelMetaData.Year);
                                }
                                finally
                                {
                                    versionInfo.Model.PopOrigin();
                                }
                            }
                            finally
                            {
                                // Pairs the earlier BeginUpdate with EndUpdate even when clearing
                                // or transferring throws.
                                versionInfo.Model.EndUpdate();
                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// nVJ is the model year used to build the Sammelposten labels. A null target returns
        /// without touching the table.
        /// </summary>
        private static void TransferAnlDataToAveur(EÜREineAnlageAnlageAV? anlageAveur, DataTable uebernahmeTable, int nVJ)
        {
            if (anlageAveur is null)
            {
                return;
            }

            // Holds the label of the most recent level-0 row, and each level-2 row is routed by
            // it. It starts empty, so level-2 rows before any level-0 row match no branch. Rows of
            // any other level are skipped, and the Level cast needs a non-null decimal.
            var bezeichnung = string.Empty;
            if (uebernahmeTable.Rows.Count > 0)
            {
                foreach (DataRow row in uebernahmeTable.Rows)
                {
                    if ((decimal)row[CLevel] == 0)
                    {
                        bezeichnung = row[CBezeichnung] as string;
                    }

                    if ((decimal)row[CLevel] == 2 && bezeichnung is not null)
                    {
                        EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur;

                        // Labels are compared exactly and case-sensitively. A level-2 row under a
                        // label that matches no branch adds nothing.
                        if (bezeichnung.Equals("Grund und Boden"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Grundstücke_GrundUndBoden.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Gebäude"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Grundstücke_Gebäude.AddNew();
                            AddWgDatenOhneSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Andere ( z.B. grundstücksgleiche Rechte)"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Grundstücke_Andere.AddNew();
                            AddWgDatenOhneSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Häusliches Arbeitszimmer; Anteil Grund und Boden"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Arbeitszimmer_GrundUndBoden.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Häusliches Arbeitszimmer; Anteil Gebäude"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Arbeitszimmer_Gebäudeanteil.AddNew();
                            AddWgDatenOhneSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Immaterielle Wirtschaftsgüter"))
                        {
                            zeileAveur = anlageAveur.Eingabe.ImmmaterielleWg.AddNew();
                            AddWgDatenOhneSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Kraftfahrzeuge"))
                        {
                            zeileAveur = anlageAveur.Eingabe.BeweglicheWG_Kfz.AddNew();
                            AddWgDatenKomplett(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Büroausstattung"))
                        {
                            zeileAveur = anlageAveur.Eingabe.BeweglicheWG_Büroaustattung.AddNew();
                            AddWgDatenKomplett(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Andere bewegliche Wirtschaftsgüter"))
                        {
                            zeileAveur = anlageAveur.Eingabe.BeweglicheWG_Andere.AddNew();
                            AddWgDatenKomplett(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals(string.Format("Sammelposten {0}", nVJ)))
                        {
                            zeileAveur = anlageAveur.Eingabe.Sammelposten_lfdWJ.AddNew();
                            // Only the current-year Sammelposten row is filled inline, setting
                            // just Bezeichnung, Zugänge and the AfA amount.
                            if (zeileAveur != null)
                            {
                                zeileAveur.Bezeichnung.Value = row[CBezeichnung] as string;
                                zeileAveur.Zugänge.Value = GetValue(row, CZugang);
                                zeileAveur.AfaAuflösungsbetrag.Value = GetValue(row, CAfa);
                            }
                        }
                        else if (bezeichnung.Equals(string.Format("Sammelposten {0}", nVJ - 1)))
                        {
                            zeileAveur = anlageAveur.Eingabe.Sammelposten_WJMinus1Jahr.AddNew();
                            AddWgDatenSp(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals(string.Format("Sammelposten {0}", nVJ - 2)))
                        {
                            zeileAveur = anlageAveur.Eingabe.Sammelposten_WJMinus2Jahre.AddNew();
                            AddWgDatenSp(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals(string.Format("Sammelposten {0}", nVJ - 3)))
                        {
                            zeileAveur = anlageAveur.Eingabe.Sammelposten_WJMinus3Jahre.AddNew();
                            AddWgDatenSp(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals(string.Format("Sammelposten {0}", nVJ - 4)))
                        {
                            zeileAveur = anlageAveur.Eingabe.Sammelposten_WJMinus4Jahre.AddNew();
                            AddWgDatenSp(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Finanzanlagen; Anteile an Unternehmen etc."))
                        {
                            zeileAveur = anlageAveur.Eingabe.Finanzanlagen_AnteileUnternehmen.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Finanzanlagen; Andere"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Finanzanlagen_Andere.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("Umlaufvermögen"))
                        {
                            zeileAveur = anlageAveur.Eingabe.Umlaufvermögen.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                        }
                        else if (bezeichnung.Equals("ohne Taxonomie"))
                        {
                            zeileAveur = anlageAveur.Eingabe.KontenOhneTaxonomie.AddNew();
                            AddWgDatenKomplett(row, zeileAveur);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every field the helpers support: the AddWgDatenOhneSonderAfa set plus
        /// SonderAfa7gEStG from the SonderAfA column.
        /// </summary>
        private static void AddWgDatenKomplett(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur != null)
            {
                AddWgDatenOhneSonderAfa(row, zeileAveur);
                zeileAveur.SonderAfa7gEStG.Value = GetValue(row, CSonderAfA);
            }
        }

        /// <summary>
        /// Writes the base set from AddWgDatenOhneAfaUndSonderAfa, then AfaAuflösungsbetrag from
        /// the AfA column.
        /// </summary>
        private static void AddWgDatenOhneSonderAfa(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur != null)
            {
                AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                zeileAveur.AfaAuflösungsbetrag.Value = GetValue(row, CAfa);
            }
        }

        /// <summary>
        /// Sets the base fields of a row. AHK and BuchwertBeginn are cast directly, so a DBNull
        /// there throws InvalidCastException. Zugänge and Abgänge go through GetValue and become
        /// null instead.
        /// </summary>
        private static void AddWgDatenOhneAfaUndSonderAfa(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur != null)
            {
                zeileAveur.Bezeichnung.Value = row[CBezeichnung] as string;
                zeileAveur.AHK.Value = (decimal)row[CAhk];
                zeileAveur.BuchwertZumBeginnWj.Value = (decimal)row[CBwBeginn];
                zeileAveur.Zugänge.Value = GetValue(row, CZugang);
                zeileAveur.Abgänge.Value = GetValue(row, CAbgang);
            }
        }

        /// <summary>
        /// Used for earlier-year Sammelposten. It writes AHK, opening book value and AfA, but no
        /// Zugänge or Abgänge.
        /// </summary>
        private static void AddWgDatenSp(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur != null)
            {
                zeileAveur.Bezeichnung.Value = row[CBezeichnung] as string;
                zeileAveur.AHK.Value = (decimal)row[CAhk];
                zeileAveur.BuchwertZumBeginnWj.Value = (decimal)row[CBwBeginn];
                zeileAveur.AfaAuflösungsbetrag.Value = GetValue(row, CAfa);
            }
        }

        /// <summary>
        /// Maps DBNull to null and otherwise unboxes the cell. The column must hold decimal values,
        /// as every numeric column in AVEURTable is declared.
        /// </summary>
        private static decimal? GetValue(DataRow row, string col)
        {
            if (row[col] != DBNull.Value)
            {
                return (decimal?)row[col];
            }

            return null;
        }
        #endregion
    }
}
