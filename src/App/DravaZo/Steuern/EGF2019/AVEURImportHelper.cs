/*
 * Imports fixed-asset data from an external asset-ledger transfer into the asset-schedule input of
 * an EÜR or of one of its SE sub-forms. TransferAVEUER builds a DataSet with an asset table and an
 * assignment table, fills the assignment table with one labelled row per official EÜR and per SE
 * below it (via FillAVSE), and registers the DataSet under a fresh GUID before calling the
 * transfer. When the transfer reports success, the first row marked Selected picks the target,
 * which GetOrCreateAnlageFürÜbernahme finds by rebuilding the same labels, creating the form
 * instance if needed. ResetData then removes earlier imported lines, and TransferAnlData maps each
 * asset row into the line list named by its section header through the AddWgDaten helpers and
 * GetValue.
 */
using Dorrinex.Framework.Base;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Core.Version;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model;
using Dorrinex.Steuern.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorrinex.App.DravaZo.Steuern.EGF2019
{
    /// <summary>
    /// Has only static members; the tables are built and read back through the column-name
    /// constants below.
    /// </summary>
    public class AVEURImportHelper
    {
        /// <summary>
        /// Column names of AVEURTable (Level through Nummer) and ZuordnungsTable (ArtDesBetriebs
        /// through Selected); the same constants build the tables and read the rows back after the
        /// transfer.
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
        /// <summary>
        /// Label formats for assignment rows, which also serve as the selection key: TransferAVEUER
        /// and FillAVSE write them, and GetOrCreateAnlageFürÜbernahme rebuilds them with the same
        /// numbers to find the chosen row. Example: the second EÜR with business type A gives "2.
        /// Anlage EÜR: A", and its first SE with runtime name B gives "2. EÜR - 1. SE: B".
        /// </summary>
        private const string bezEur = "{0}. Anlage EÜR: {1}";
        private const string bezSE = "{0}. EÜR - {1}. SE: {2}";

        /// <summary>
        /// Runs the whole import for one version session. Nothing is imported unless the model has
        /// the EÜR form, the transfer leaves info at 1, and an object is still registered under the
        /// GUID afterwards.
        /// </summary>
        public static void TransferAVEUER(VersionSession versionSession)
        {
            // The GUID keys the DataSet in the application's named-object registry; its string
            // form is what the transfer receives.
            var guid = Guid.NewGuid();
            var sguid = guid.ToString();
            // Status passed by ref to the transfer. It starts as 0, and only the value 1 leads to
            // an import; a non-numeric result fails TryParse and leaves iInfo at 0.
            var info = "0";
            var dataSet = new DataSet("AVEURDataSet");

            // Asset rows: in TransferAnlData, Level 0 marks a section header whose Bezeichnung
            // names the form line (such as "Zeile 10"), and Level 2 marks an asset line under it.
            var tableAVEUER = dataSet.Tables.Add("AVEURTable");
            tableAVEUER.Columns.Add(CLevel, typeof(decimal));
            tableAVEUER.Columns.Add(CBezeichnung, typeof(string));
            tableAVEUER.Columns.Add(CAhk, typeof(decimal));
            tableAVEUER.Columns.Add(CBwBeginn, typeof(decimal));
            tableAVEUER.Columns.Add(CZugang, typeof(decimal));
            tableAVEUER.Columns.Add(CSonderAfA, typeof(decimal));
            tableAVEUER.Columns.Add(CAfa, typeof(decimal));
            tableAVEUER.Columns.Add(CAbgang, typeof(decimal));
            tableAVEUER.Columns.Add(CBwEnde, typeof(decimal));
            tableAVEUER.Columns.Add(CKonto, typeof(string));
            tableAVEUER.Columns.Add(CNummer, typeof(string));

            // One row per possible import target; Selected starts false on every row and is read
            // back after the transfer to find the chosen target.
            var tableZuordnung = dataSet.Tables.Add("ZuordnungsTable");
            tableZuordnung.Columns.Add(CArtDesBetriebs, typeof(string));
            tableZuordnung.Columns.Add(CAnlageAveur, typeof(string));
            tableZuordnung.Columns.Add(CAnlMandant, typeof(string));
            tableZuordnung.Columns.Add(CSelected, typeof(bool));

            ApplicationFactory.Application.AddNamedObject(guid, dataSet);

            var versionInfo = versionSession.VersionInfo;
            var model = versionSession.Model;
            // Everything below, including the external transfer, runs only when the EÜR form
            // exists.
            if (model != null && model.Forms.GetFormInfoOrDefault(Dorrinex.Steuern.EGFUIConfiguration.FormNames.AnlageZurEuer) != null)
            {
                // Running number of the EÜR in enumeration order, used as the first number in both
                // label formats.
                var y = 1;
                var fiEur = model.Forms.GetFormInfoOrDefault(Dorrinex.Steuern.EGFUIConfiguration.FormNames.AnlageZurEuer);
                var fiAveur = model.Forms.GetFormInfoOrDefault(Dorrinex.Steuern.EGFUIConfiguration.FormNames.AnlageAVEUR);
                var fiSE = model.Forms.GetFormInfoOrDefault(Dorrinex.Steuern.EGFUIConfiguration.FormNames.AnlageSE);
                var fiAvse = model.Forms.GetFormInfoOrDefault(Dorrinex.Steuern.EGFUIConfiguration.FormNames.AnlageAVSE);
                // Single throws unless the EÜR command has exactly one index hint of qualifier
                // type Eingabetyp; its Id is used to read each instance's input type.
                var req = fiEur.Command.RequiredIndexHints.Single(r => r.QualifierType == typeof(Eingabetyp));
                var eintArtIst = Eingabetyp.EuerAmtlich;
                // Keeps only instances whose Eingabetyp hint equals EuerAmtlich; First throws if
                // an instance has no hint with that Id. The query is deferred, so it is enumerated
                // again in GetOrCreateAnlageFürÜbernahme after the transfer, and the labels
                // rebuilt there match only if the same instances come back in the same order.
                var euerNachFiisIst = fiEur.AllInstanceInfos.Where(allInstanceInfo => allInstanceInfo.IndexHints.First(ih => ih.Id == req.Id).IndexHint == (int)eintArtIst);

                foreach (var fiiEUR in euerNachFiisIst)
                {
                    var eur = fiiEUR.FindMainFormRoot(fiEur.FormsManager.ManagingFormsFor) as EÜRAusgabeNachEingabetyp;
                    var eineAnlage = eur.FindElementInHierachy<EÜREineAnlage>();
                    // Mandant defaults to empty, then to the EÜR's FibuMandant, and is overridden
                    // below by the AV form's own AnlMandant when that form exists and has one.
                    var mandant = string.Empty;
                    var row = tableZuordnung.NewRow();
                    if (eineAnlage.FibuMandant.HasValue) { mandant = eineAnlage.FibuMandant.Value; }
                    // Rows are added and y is advanced only when the AVEÜR form exists; without it
                    // the assignment table stays empty.
                    if (fiAveur != null)
                    {
                        // At most one AV instance may hang under an EÜR instance; SingleOrDefault
                        // throws on two.
                        var fiiAvEur = fiAveur.AllInstanceInfos.SingleOrDefault(f => f.ParentId == fiiEUR.Id);
                        // "+" marks a target whose AV form already exists, "-" one whose form
                        // instance GetOrCreateAnlageFürÜbernahme would create.
                        var anlageAveur = "-";
                        if (fiiAvEur != null)
                        {
                            // From here eineAnlage is the element found from the AV form's root,
                            // so the label below uses that element's ArtDesBetriebes.
                            eineAnlage = fiiAvEur.FindMainFormRoot(fiEur.FormsManager.ManagingFormsFor).FindElementInHierachy<EÜREineAnlage>();
                            anlageAveur = "+";

                            if (eineAnlage.AnlageEÜRAV != null)
                            {
                                if (eineAnlage.AnlageEÜRAV.Eingabe.AnlMandant.HasValue)
                                {
                                    mandant = eineAnlage.AnlageEÜRAV.Eingabe.AnlMandant.Value;
                                }
                            }
                        }
                        row[CArtDesBetriebs] = string.Format(bezEur, y, eineAnlage.ArtDesBetriebes.Value);
                        row[CAnlageAveur] = anlageAveur;
                        row[CAnlMandant] = mandant;
                        row[CSelected] = false;
                        tableZuordnung.Rows.Add(row);
                        // SE rows go right after their EÜR row and carry its number y.
                        FillAVSE(fiiEUR.Id, fiSE, fiAvse, tableZuordnung, y);
                        y++;
                    }

                }
                // The model year is handed to the transfer as text.
                var txtVJ = versionSession.ModelMetaData.Year.ToString();
                var anlUebernahme = new Common.App.Steuern.UebernahmeANL.Uebernahme();
                anlUebernahme.ANLUebernahme(versionSession.ClientId, sguid, ref info, txtVJ);
                int iInfo;
                int.TryParse(info, out iInfo);
                var result = ApplicationFactory.Application.GetNamedObject(guid);
                // When nothing is registered under the GUID any more, result is null and nothing
                // is imported.
                if (result != null && iInfo == 1)
                {
                    // Waits for the automatic calculation run to complete, passing a description
                    // text, before the model is read and changed.
                    var autoCalcService = versionSession.GetSessionServiceOrDefault<Dorrinex.ModelSystem.Contracts.Core.IAutoCalcSessionService>();
                    autoCalcService.WaitForCalculationRunCompletion("Datenübernahme Anlagenbuchhaltung");
                    // The tables are fetched again by name from the registered object instead of
                    // reusing the locals, so whatever DataSet is registered under the GUID now is
                    // what gets read; if it is not a DataSet, nothing happens.
                    dataSet = result as DataSet;
                    if (dataSet != null)
                    {
                        tableAVEUER = dataSet.Tables["AVEURTable"];
                        tableZuordnung = dataSet.Tables["ZuordnungsTable"];
                        var chosenAnlage = string.Empty;
                        var mandant = string.Empty;
                        // Only the first row marked selected is used. If none is marked, the empty
                        // label matches nothing and anlageAv is null.
                        foreach (DataRow drow in tableZuordnung.Rows)
                        {
                            if ((bool)drow[CSelected])
                            {
                                chosenAnlage = drow[CArtDesBetriebs] as string;
                                mandant = drow[CAnlMandant] as string;
                                break;
                            }
                        }
                        // Yields the AV element of the EÜR or SE whose label equals chosenAnlage,
                        // creating its form instance if missing, or null when no label matches.
                        var anlageAv = GetOrCreateAnlageFürÜbernahme(euerNachFiisIst, fiAveur, fiSE, fiAvse, chosenAnlage);
                        EÜREineAnlageAnlageAV avForEur = null;
                        EÜREineAnlageAnlageAVSE avForSe = null;
                        if (anlageAv is EÜREineAnlageAnlageAV)
                        {
                            avForEur = anlageAv as EÜREineAnlageAnlageAV;
                        }
                        else if (anlageAv is EÜREineAnlageAnlageAVSE)
                        {
                            avForSe = anlageAv as EÜREineAnlageAnlageAVSE;
                        }

                        if (anlageAv != null)
                        {
                            // All changes happen between BeginUpdate and EndUpdate; the finally
                            // blocks make EndUpdate and PopOrigin run even when the reset or the
                            // transfer throws.
                            versionInfo.Model.BeginUpdate();
                            try
                            {
                                EÜREineAnlageAnlageAVEingabe eingabe = null;
                                if (avForEur != null)
                                {
                                    eingabe = avForEur.Eingabe;
                                }
                                else if (avForSe != null)
                                {
                                    eingabe = avForSe.Eingabe;
                                }

                                // Runs before the new lines are added and before the origin is
                                // pushed; it removes lines whose fields carry origin Other or
                                // EstA, and Other is the origin pushed just below for the import.
                                ResetData(eingabe, mandant);

                                versionInfo.Model.PushOrigin(Datenherkunft.Other);
                                try
                                {
                                    // eingabe can be null if anlageAv is neither type. ResetData
                                    // would then have thrown first, since it does not check for null.
                                    TransferAnlData(eingabe, tableAVEUER);
                                }
                                finally
                                {
                                    versionInfo.Model.PopOrigin();
                                }
                            }
                            finally
                            {
                                versionInfo.Model.EndUpdate();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the target's mandant and deletes earlier imported lines from every line list of
        /// eingabe. eingabe must not be null, since AnlMandant is accessed on it first.
        /// </summary>
        private static void ResetData(EÜREineAnlageAnlageAVEingabe eingabe, string mandant)
        {
            eingabe.AnlMandant.Value = mandant;
            // Only elements that are line lists of this exact generic type are touched; other
            // elements of eingabe are left as they are.
            var eingabeTables = eingabe.Elements.Where(o => o is ModelObjectList<EÜREineAnlageAnlageAVEingabeEineZeile>);
            foreach (ModelObjectList<EÜREineAnlageAnlageAVEingabeEineZeile> eingabeTable in eingabeTables)
            {
                // Iterates backwards so RemoveAt does not shift lines still to be checked; with 3
                // lines, removing index 2 leaves indices 0 and 1 where they were.
                for (var i = eingabeTable.Count - 1; i >= 0; i--)
                {
                    var eineZeile = eingabeTable[i];

                    // A line is kept only when no field has origin Other and none has origin EstA;
                    // one such field is enough to remove the whole line.
                    if (eineZeile.Fields.Any(f => f.Origin == Datenherkunft.Other) == false && eineZeile.Fields.Any(f => f.Origin == Datenherkunft.EstA) == false)
                    {
                        continue;
                    }
                    eingabeTable.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Walks the EÜRs with the same order and numbering as TransferAVEUER and FillAVSE,
        /// rebuilding each label and comparing it to selected; for each EÜR its own label is
        /// checked first, then those of its SEs. Returns null when there are no EÜRs, the AVEÜR
        /// form is missing, or nothing matches, as with an empty selected.
        /// </summary>
        private static ModelObject GetOrCreateAnlageFürÜbernahme(IEnumerable<FormInstanceInfo> eurs, FormInfo fiAVEUR, FormInfo fiSE, FormInfo fiAVSE, string selected)
        {
            int y = 1;
            if (eurs.Count() > 0)
            {
                if (fiAVEUR != null)
                {
                    foreach (FormInstanceInfo fii in eurs)
                    {
                        // The direct cast throws if the root is not an EÜRAusgabeNachEingabetyp.
                        EÜRAusgabeNachEingabetyp eur = (EÜRAusgabeNachEingabetyp)fii.FindMainFormRoot(fiAVEUR.FormsManager.ManagingFormsFor);
                        EÜREineAnlage eineAnlage = eur.FindElementInHierachy<EÜREineAnlage>();
                        if (eineAnlage != null)
                        {
                            if (string.Format(bezEur, y, eineAnlage.ArtDesBetriebes.Value) == selected)
                            {
                                var fiiAvEur = fiAVEUR.AllInstanceInfos.SingleOrDefault(f => f.ParentId == fii.Id);
                                // This element is returned whether or not the form instance below
                                // had to be created.
                                var avForEur = eineAnlage.AnlageEÜRAV;
                                if (fiiAvEur == null)
                                {
                                    // When no AV instance exists under this EÜR, one is created as
                                    // its child, with the fixed name "Anlage AV zur EÜR" and index
                                    // hints derived from the EÜR root.
                                    var indHints = ModelElementHelper.CreateIndexHints(eur).ToArray();
                                    fiiAvEur = new FormInstanceInfo("Anlage AV zur EÜR", fiAVEUR, fii.Id, indHints);
                                    fiAVEUR.FormsManager.GetOrCreateFormInstance(ref fiiAvEur);
                                }

                                return avForEur;

                            }

                            // SE labels are checked only when both SE forms exist; x restarts at 1
                            // for each EÜR, as in FillAVSE.
                            if (fiSE != null && fiAVSE is object)
                            {
                                int x = 1;
                                var fiiSEs = fiSE.AllInstanceInfos.Where(f => f.ParentId == fii.Id);
                                foreach (var fiiSE in fiiSEs)
                                {
                                    EÜREineAnlageAnlageSE seAnlage = (EÜREineAnlageAnlageSE)fiiSE.FindMainFormRoot(fiSE.FormsManager.ManagingFormsFor);
                                    // The label uses the SE instance's RuntimeName, as FillAVSE
                                    // does.
                                    if (string.Format(bezSE, y, x, fiiSE.RuntimeName) == selected)
                                    {
                                        var fiiAvSE = fiAVSE.AllInstanceInfos.SingleOrDefault(f => f.ParentId == fiiSE.Id);
                                        var avForSe = seAnlage.AnlageAVSE;
                                        if (fiiAvSE == null)
                                        {
                                            // A missing AVSE instance is created under the SE
                                            // instance, with an empty name and index hints taken
                                            // from the SE's AV element.
                                            var indHints = ModelElementHelper.CreateIndexHints(avForSe).ToArray();
                                            fiiAvSE = new FormInstanceInfo("", fiAVSE, fiiSE.Id, indHints);
                                            fiAVEUR.FormsManager.GetOrCreateFormInstance(ref fiiAvSE);
                                        }

                                        return avForSe;
                                    }

                                    x += 1;
                                }
                            }

                        }

                        // y advances once per EÜR, also when eineAnlage is null, so the numbers
                        // stay aligned with those written in TransferAVEUER.
                        y += 1;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds one assignment row per SE instance under the EÜR parentId, labelled with the EÜR
        /// number lfdNr and an SE counter x starting at 1. Does nothing unless both SE form infos
        /// exist; the null-conditional keeps the query from throwing when formInfoSE is null.
        /// </summary>
        private static void FillAVSE(string parentId, FormInfo formInfoSE, FormInfo formInfoAVSE, DataTable zuordnungsTable, int lfdNr)
        {
            var fiiSEs = formInfoSE?.AllInstanceInfos.Where(f => f.ParentId == parentId);
            if (formInfoSE != null && formInfoAVSE is object)
            {
                int x = 1;
                foreach (var fiiSE in fiiSEs)
                {
                    string mandant = string.Empty;
                    var seAnlage = fiiSE.FindMainFormRoot(formInfoSE.FormsManager.ManagingFormsFor) as EÜREineAnlageAnlageSE;
                    var fiiAvSE = formInfoAVSE.AllInstanceInfos.SingleOrDefault(f => f.ParentId == fiiSE.Id);
                    var drow = zuordnungsTable.NewRow();
                    var anlageAveur = "-";
                    // Mandant comes only from the AVSE form's AnlMandant; an SE without an AV
                    // form, or with none set, gets an empty mandant.
                    if (fiiAvSE != null)
                    {
                        anlageAveur = "+";
                        var avForSe = fiiAvSE.FindMainFormRoot(formInfoAVSE.FormsManager.ManagingFormsFor) as EÜREineAnlageAnlageAVSE;
                        if (avForSe.Eingabe.AnlMandant.HasValue)
                        {
                            mandant = avForSe.Eingabe.AnlMandant.Value;
                        }
                    }

                    drow[CArtDesBetriebs] = string.Format(bezSE, lfdNr, x, fiiSE.RuntimeName);
                    drow[CAnlageAveur] = anlageAveur;
                    drow[CAnlMandant] = mandant;
                    drow[CSelected] = false;
                    zuordnungsTable.Rows.Add(drow);
                    x += 1;
                }
            }
        }

        /// <summary>
        /// Reads the asset table top to bottom: a level-0 row sets the current section from its
        /// Bezeichnung, and each later level-2 row becomes a new line in that section's list.
        /// Level-1 rows and rows before any header or under an unknown section are skipped. Nothing
        /// happens when eingabe is null or the table is empty.
        /// </summary>
        private static void TransferAnlData(EÜREineAnlageAnlageAVEingabe eingabe, DataTable uebernahmeTable)
        {
            if (eingabe is object && uebernahmeTable.Rows.Count > 0)
            {
                var zeileart = string.Empty;
                foreach (DataRow drow in uebernahmeTable.Rows)
                {
                    // The decimal cast throws if Level is DBNull.
                    if ((decimal)drow[CLevel] == 0m)
                    {
                        // A DBNull Bezeichnung gives null here, and the check below then skips the
                        // following level-2 rows until the next header.
                        zeileart = drow[CBezeichnung] as string;
                    }
                    if ((decimal)drow[CLevel] == 2m && zeileart is object)
                    {
                        EÜREineAnlageAnlageAVEingabeEineZeile wgTemp;
                        // Each section maps to one line list and a fill helper setting only the
                        // columns that section uses: Zeile 3, 7, 20, 21 without AfA; 4, 5, 8, 9
                        // with AfA; 10, 11, 12 and "ohne Taxonomie" also with Sonder-AfA; 14 to 18
                        // as collective items.
                        if (zeileart.Equals("Zeile 3"))
                        {
                            wgTemp = eingabe.Grundstücke_GrundUndBoden.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 4"))
                        {
                            wgTemp = eingabe.Grundstücke_Gebäude.AddNew();
                            AddWgDatenOhneSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 5"))
                        {
                            wgTemp = eingabe.Grundstücke_Andere.AddNew();
                            AddWgDatenOhneSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 7"))
                        {
                            wgTemp = eingabe.Arbeitszimmer_GrundUndBoden.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 8"))
                        {
                            wgTemp = eingabe.Arbeitszimmer_Gebäudeanteil.AddNew();
                            AddWgDatenOhneSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 9"))
                        {
                            wgTemp = eingabe.ImmmaterielleWg.AddNew();
                            AddWgDatenOhneSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 10"))
                        {
                            wgTemp = eingabe.BeweglicheWG_Kfz.AddNew();
                            AddWgDatenKomplett(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 11"))
                        {
                            wgTemp = eingabe.BeweglicheWG_Büroaustattung.AddNew();
                            AddWgDatenKomplett(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 12"))
                        {
                            wgTemp = eingabe.BeweglicheWG_Andere.AddNew();
                            AddWgDatenKomplett(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 14"))
                        {
                            // Zeile 14 sets only Bezeichnung, Zugänge and AfA; AHK, opening book
                            // value and Abgänge are left unset.
                            wgTemp = eingabe.Sammelposten_lfdWJ.AddNew();
                            if (wgTemp != null)
                            {
                                wgTemp.Bezeichnung.Value = drow[CBezeichnung] as string;
                                wgTemp.Zugänge.Value = GetValue(drow, CZugang);
                                wgTemp.AfaAuflösungsbetrag.Value = GetValue(drow, CAfa);
                            }
                        }
                        else if (zeileart.Equals("Zeile 15"))
                        {
                            // Zeilen 15 to 18 use AddWgDatenSp: AHK, opening book value and AfA,
                            // but no additions or disposals.
                            wgTemp = eingabe.Sammelposten_WJMinus1Jahr.AddNew();
                            AddWgDatenSp(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 16"))
                        {
                            wgTemp = eingabe.Sammelposten_WJMinus2Jahre.AddNew();
                            AddWgDatenSp(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 17"))
                        {
                            wgTemp = eingabe.Sammelposten_WJMinus3Jahre.AddNew();
                            AddWgDatenSp(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 18"))
                        {
                            wgTemp = eingabe.Sammelposten_WJMinus4Jahre.AddNew();
                            AddWgDatenSp(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 20"))
                        {
                            wgTemp = eingabe.Finanzanlagen_AnteileUnternehmen.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("Zeile 21"))
                        {
                            wgTemp = eingabe.Finanzanlagen_Andere.AddNew();
                            AddWgDatenOhneAfaUndSonderAfa(drow, wgTemp);
                        }
                        else if (zeileart.Equals("ohne Taxonomie"))
                        {
                            wgTemp = eingabe.KontenOhneTaxonomie.AddNew();
                            AddWgDatenKomplett(drow, wgTemp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The three helpers build on each other: this one adds Sonder-AfA to
        /// AddWgDatenOhneSonderAfa, which adds AfA to AddWgDatenOhneAfaUndSonderAfa. Each does
        /// nothing when row or line is null.
        /// </summary>
        private static void AddWgDatenKomplett(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur is object)
            {
                AddWgDatenOhneSonderAfa(row, zeileAveur);
                zeileAveur.SonderAfa7gEStG.Value = GetValue(row, CSonderAfA);
            }
        }

        private static void AddWgDatenOhneSonderAfa(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur is object)
            {
                AddWgDatenOhneAfaUndSonderAfa(row, zeileAveur);
                zeileAveur.AfaAuflösungsbetrag.Value = GetValue(row, CAfa);
            }
        }

        /// <summary>
        /// AHK and BuchwertBeginn are cast directly and throw InvalidCastException on a DBNull
        /// cell, while Zugänge and Abgänge go through GetValue and become null instead.
        /// </summary>
        private static void AddWgDatenOhneAfaUndSonderAfa(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur is object)
            {
                zeileAveur.Bezeichnung.Value = row[CBezeichnung] as string;
                zeileAveur.AHK.Value = (decimal)row[CAhk];
                zeileAveur.BuchwertZumBeginnWj.Value = (decimal)row[CBwBeginn];
                zeileAveur.Zugänge.Value = GetValue(row, CZugang);
                zeileAveur.Abgänge.Value = GetValue(row, CAbgang);
            }
        }

        /// <summary>
        /// Fills a collective-item line: AHK and opening book value by direct cast (throwing on
        /// DBNull), AfA through GetValue; Zugänge and Abgänge are not set.
        /// </summary>
        private static void AddWgDatenSp(DataRow row, EÜREineAnlageAnlageAVEingabeEineZeile zeileAveur)
        {
            if (row != null && zeileAveur is object)
            {
                zeileAveur.Bezeichnung.Value = row[CBezeichnung] as string;
                zeileAveur.AHK.Value = (decimal)row[CAhk];
                zeileAveur.BuchwertZumBeginnWj.Value = (decimal)row[CBwBeginn];
                zeileAveur.AfaAuflösungsbetrag.Value = GetValue(row, CAfa);
            }
        }

        /// <summary>
        /// Gives null for a DBNull cell, otherwise the cell unboxed as decimal; the cast throws if
        /// the cell holds another type.
        /// </summary>
        private static decimal? GetValue(DataRow row, string col)
        {
            if (row[col] != DBNull.Value)
            {
                return (decimal?)row[col];
            }

            return default;
        }
    }
}
