/*
 * Tests for the asset transfer of the ESt 2025 and EGF 2019 products, which copy a client's asset
 * rows from Uebernahme.Anlagenbestand into the asset annex of one profit statement. Each test
 * class news up a SampleHost per test, edits Uebernahme.Anlagenbestand (reached as a static
 * member) before the transfer where a case needs other data, then calls TransferAVEUER and
 * inspects the model objects and form instances. The two products differ in which row origins a
 * repeated transfer replaces and in the origin stamped on the rows it writes.
 */
using System.Linq;
using Common.App.Steuern.UebernahmeANL;
using Dorrinex.Example;
using Dorrinex.ModelSystem.Core;
using Dorrinex.Steuern.EGFUIConfiguration;
using Xunit;
using E2019 = Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model;
using E2025 = Dorrinex.Steuern.BasisGewinnEinkünfte2025.GewinnEinkünfte.Model;
using ESt2025Transfer = Dorrinex.App.DravaZo.Steuern.ESt2025.AVEURImportHelper;
using EGF2019Transfer = Dorrinex.App.DravaZo.Steuern.EGF2019.AVEURImportHelper;

namespace Dorrinex.Tests
{
    public class ESt2025AssetTransferTests
    {
        private readonly SampleHost _host = new SampleHost();

        /// <summary>
        /// Statements in model order; in these cases index 1 is the statement the transfer fills
        /// and index 0 one that must stay untouched.
        /// </summary>
        private E2025.EÜREineAnlage[] Anlagen => _host.Est.Model.AllSubObjects.OfType<E2025.EÜREineAnlage>().ToArray();

        [Fact]
        public void The_selected_business_gets_the_asset_rows_of_its_groups()
        {
            ESt2025Transfer.TransferAVEUER(_host.Est);

            // The rows keep their source order (PKW before LKW), Abgänge stays without a value
            // rather than 0, and every filled field is stamped Anlagenbuchhaltung.
            var eingabe = Anlagen[1].AnlageEÜRAV.Eingabe;
            Assert.Equal("30002", eingabe.AnlMandant.Value);
            Assert.Equal(new[] { "PKW", "LKW" }, Enumerable.Range(0, eingabe.BeweglicheWG_Kfz.Count).Select(i => eingabe.BeweglicheWG_Kfz[i].Bezeichnung.Value));
            var pkw = eingabe.BeweglicheWG_Kfz[0];
            Assert.Equal(new decimal?[] { 30000m, 24000m, 0m, 6000m, 1000m }, new[] { pkw.AHK.Value, pkw.BuchwertZumBeginnWj.Value, pkw.Zugänge.Value, pkw.AfaAuflösungsbetrag.Value, pkw.SonderAfa7gEStG.Value });
            Assert.False(pkw.Abgänge.HasValue);
            Assert.All(pkw.Fields.Where(f => f.HasValue), f => Assert.Equal(Datenherkunft.Anlagenbuchhaltung, f.Origin));
            var drucker = eingabe.Sammelposten_lfdWJ[0];
            // A pool row of the current year gets Zugänge 900 and Afa 180 but no AHK.
            Assert.Equal(new decimal?[] { 900m, 180m, null }, new[] { drucker.Zugänge.Value, drucker.AfaAuflösungsbetrag.Value, drucker.AHK.Value });
            Assert.Equal(0, Anlagen[0].AnlageEÜRAV.Eingabe.BeweglicheWG_Kfz.Count);
            // The EAEÜR form gained an instance whose last index hint is
            // AnZusatzformularEAEURAnlageAV, so the transfer also created the asset annex form.
            Assert.Contains(_host.Est.Model.Forms.GetFormInfoOrDefault((Dorrinex.Steuern.EStUIConfiguration.FormNames)App.Steuern.ESt2025.App.Steuern2025FormNames.EAEÜR).AllInstanceInfos,
                i => i.IndexHints.Last().IndexHint == (int)Dorrinex.Steuern.Types.Eingabetyp.AnZusatzformularEAEURAnlageAV);
            // Update level 0 and origin UI show that the transfer's model updates and origin
            // changes are balanced when it returns.
            Assert.Equal(0, _host.Est.Model.UpdateLevel);
            Assert.Equal(Datenherkunft.UI, _host.Est.Model.ActiveOrigin);
        }

        [Fact]
        public void A_second_transfer_replaces_the_rows_of_the_first_and_those_typed_in_but_keeps_other_origins()
        {
            ESt2025Transfer.TransferAVEUER(_host.Est);
            var kfz = Anlagen[1].AnlageEÜRAV.Eingabe.BeweglicheWG_Kfz;
            // Typed in under the UI origin, so the next transfer is expected to drop it.
            kfz.AddNew().Bezeichnung.Value = "Fahrrad";
            // Rows added between PushOrigin and PopOrigin carry EstA, which the ESt transfer
            // keeps.
            _host.Est.Model.PushOrigin(Datenherkunft.EstA);
            var esta = kfz.AddNew();
            esta.Bezeichnung.Value = "Anhänger";
            esta.AHK.Value = 4000m;
            _host.Est.Model.PopOrigin();

            ESt2025Transfer.TransferAVEUER(_host.Est);

            // Fahrrad is gone, Anhänger survives and moves ahead of the transferred rows, and
            // PKW/LKW appear once, not twice.
            Assert.Equal(new[] { "Anhänger", "PKW", "LKW" }, Enumerable.Range(0, kfz.Count).Select(i => kfz[i].Bezeichnung.Value));
            Assert.Equal(1, Anlagen[1].AnlageEÜRAV.Eingabe.Sammelposten_lfdWJ.Count);
        }

        [Fact]
        public void A_cancelled_transfer_changes_nothing()
        {
            // Without data for client 30002 the transfer gives up; not even AnlMandant is written.
            Uebernahme.Anlagenbestand.Remove("30002");

            ESt2025Transfer.TransferAVEUER(_host.Est);

            Assert.All(Anlagen, a => Assert.False(a.AnlageEÜRAV.Eingabe.AnlMandant.HasValue));
            Assert.All(Anlagen, a => Assert.Empty(a.AnlageEÜRAV.Eingabe.SubObjects.SelectMany(l => l.SubObjects)));
        }

        [Fact]
        public void Sammelposten_of_the_four_years_before_go_to_their_lists_and_older_ones_nowhere()
        {
            // Each group is a header row {0, name} followed by a data row {2, name, values}; with
            // model year 2025 the 2024 pool is one year back, 2021 four years back and 2020 five
            // years back, beyond the last list.
            Uebernahme.Anlagenbestand["30002"] = new[] { "Sammelposten 2024", "Sammelposten 2021", "Sammelposten 2020" }
                .SelectMany(g => new[] { new object[] { 0m, g }, new object[] { 2m, "Pool " + g, 500m, 300m, 999m, null, 100m, 999m } }).ToList();

            ESt2025Transfer.TransferAVEUER(_host.Est);

            var eingabe = Anlagen[1].AnlageEÜRAV.Eingabe;
            var pool = eingabe.Sammelposten_WJMinus1Jahr[0];
            // From 500, 300, 999, null, 100, 999 only AHK 500, Buchwert 300 and Afa 100 land on
            // the pool row; Zugänge and Abgänge stay empty.
            Assert.Equal(new decimal?[] { 500m, 300m, 100m, null, null }, new[] { pool.AHK.Value, pool.BuchwertZumBeginnWj.Value, pool.AfaAuflösungsbetrag.Value, pool.Zugänge.Value, pool.Abgänge.Value });
            Assert.Equal("Pool Sammelposten 2021", eingabe.Sammelposten_WJMinus4Jahre[0].Bezeichnung.Value);
            // Two rows in all: the 2020 pool is dropped rather than put in the oldest list.
            Assert.Equal(2, eingabe.SubObjects.SelectMany(l => l.SubObjects).Count());
        }
    }

    public class EGF2019AssetTransferTests
    {
        private readonly SampleHost _host = new SampleHost();

        private E2019.EÜREineAnlage[] Anlagen => _host.Egf.Model.AllSubObjects.OfType<E2019.EÜREineAnlage>().ToArray();

        private FormInfo Form(FormNames name) => _host.Egf.Model.Forms.GetFormInfoOrDefault(name);

        [Fact]
        public void The_selected_statement_gets_the_asset_rows_of_the_client_on_its_annex()
        {
            // The transfer follows the client number already on the annex, so the sample data is
            // moved from 20001 to 20005 to match it.
            var eingabe = Anlagen[0].AnlageEÜRAV.Eingabe;
            eingabe.AnlMandant.Value = "20005";
            Uebernahme.Anlagenbestand["20005"] = Uebernahme.Anlagenbestand["20001"];
            Uebernahme.Anlagenbestand.Remove("20001");

            EGF2019Transfer.TransferAVEUER(_host.Egf);

            Assert.Equal("20005", eingabe.AnlMandant.Value);
            Assert.Equal(2, eingabe.BeweglicheWG_Kfz.Count);
            Assert.Equal(1000m, eingabe.BeweglicheWG_Kfz[0].SonderAfa7gEStG.Value);
            Assert.False(eingabe.BeweglicheWG_Kfz[0].Abgänge.HasValue);
            Assert.Equal(180m, eingabe.Sammelposten_lfdWJ[0].AfaAuflösungsbetrag.Value);
            // The EGF transfer stamps its fields Other, not Anlagenbuchhaltung as ESt does.
            Assert.All(eingabe.BeweglicheWG_Kfz[1].Fields.Where(f => f.HasValue), f => Assert.Equal(Datenherkunft.Other, f.Origin));
            Assert.Empty(Anlagen[1].AnlageEÜRAV.Eingabe.SubObjects.SelectMany(l => l.SubObjects));
        }

        [Fact]
        public void A_repeated_transfer_replaces_its_rows_and_those_of_EstA_and_keeps_those_typed_in()
        {
            // Here the rule is the reverse of ESt: the UI row Fahrrad must survive while the EstA
            // row Anhänger is replaced.
            var handeingabe = Anlagen[0].AnlageEÜRAV.Eingabe.BeweglicheWG_Kfz.AddNew();
            handeingabe.Bezeichnung.Value = "Fahrrad";
            _host.Egf.Model.PushOrigin(Datenherkunft.EstA);
            Anlagen[0].AnlageEÜRAV.Eingabe.BeweglicheWG_Kfz.AddNew().Bezeichnung.Value = "Anhänger";
            _host.Egf.Model.PopOrigin();

            EGF2019Transfer.TransferAVEUER(_host.Egf);
            // Running twice checks that a transfer also replaces its own earlier rows instead of
            // appending to them.
            EGF2019Transfer.TransferAVEUER(_host.Egf);

            var kfz = Anlagen[0].AnlageEÜRAV.Eingabe.BeweglicheWG_Kfz;
            Assert.Equal(new[] { "Fahrrad", "PKW", "LKW" }, Enumerable.Range(0, kfz.Count).Select(i => kfz[i].Bezeichnung.Value));
        }

        [Fact]
        public void A_statement_without_asset_annex_gets_the_annex_form()
        {
            Uebernahme.Anlagenbestand.Remove("20001");
            // Statement index 1 has no asset annex yet; its rows come under client 20002.
            Uebernahme.Anlagenbestand["20002"] = SampleHost.Anlagen("Zeile 3", "Zeile 21");

            EGF2019Transfer.TransferAVEUER(_host.Egf);

            var eingabe = Anlagen[1].AnlageEÜRAV.Eingabe;
            Assert.Equal(2, eingabe.Grundstücke_GrundUndBoden.Count);
            Assert.False(eingabe.Grundstücke_GrundUndBoden[0].AfaAuflösungsbetrag.HasValue);
            Assert.Equal("Drucker", eingabe.Finanzanlagen_Andere[0].Bezeichnung.Value);
            var euerHandwerk = Form(FormNames.AnlageZurEuer).AllInstanceInfos[1];
            // The new AnlageAVEUR instance hangs under the second AnlageZurEuer instance, and only
            // one does.
            Assert.Single(Form(FormNames.AnlageAVEUR).AllInstanceInfos, i => i.ParentId == euerHandwerk.Id);
        }

        [Fact]
        public void A_special_business_annex_is_listed_and_transferable()
        {
            var seInstance = Form(FormNames.AnlageSE).AllInstanceInfos.Single();
            var se = (E2019.EÜREineAnlageAnlageSE)seInstance.FindMainFormRoot(_host.Egf.Model);
            // The SE annex gets an AnlageAVSE instance under it, so the transfer has an SE asset
            // annex it can fill for client 20003.
            SampleHost.CreateFormInstance(Form(FormNames.AnlageAVSE), seInstance.Id, se, "Anlage AV SE");
            se.AnlageAVSE.Eingabe.AnlMandant.Value = "20003";
            Uebernahme.Anlagenbestand.Remove("20001");
            Uebernahme.Anlagenbestand["20003"] = SampleHost.Anlagen("Zeile 9", "ohne Taxonomie");

            EGF2019Transfer.TransferAVEUER(_host.Egf);

            Assert.Equal(2, se.AnlageAVSE.Eingabe.ImmmaterielleWg.Count);
            Assert.Equal("Drucker", se.AnlageAVSE.Eingabe.KontenOhneTaxonomie[0].Bezeichnung.Value);
            Assert.Empty(Anlagen[1].AnlageEÜRAV.Eingabe.SubObjects.SelectMany(l => l.SubObjects));
        }

        [Fact]
        public void A_cancelled_transfer_changes_nothing()
        {
            Uebernahme.Anlagenbestand.Remove("20001");

            EGF2019Transfer.TransferAVEUER(_host.Egf);

            Assert.All(Anlagen, a => Assert.Empty(a.AnlageEÜRAV.Eingabe.SubObjects.SelectMany(l => l.SubObjects)));
            // No annex form instance beyond the first was created either.
            Assert.Empty(Form(FormNames.AnlageAVEUR).AllInstanceInfos.Skip(1));
        }
    }
}
