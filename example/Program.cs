// The start: opens the sample sessions, calls every job of the parts as the loading application
// does and prints one line for each result. The prepayment dialog comes last, on screen.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dorrinex.App.DravaZo.Steuern.EGF;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Steuern.EGFUIConfiguration;
using Dorrinex.Steuern.Types;
using E2019 = Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model;
using E2025 = Dorrinex.Steuern.BasisGewinnEinkünfte2025.GewinnEinkünfte.Model;

namespace Dorrinex.Example
{
    /// <summary>
    /// Exercises the loaded parts in a fixed order from one SampleHost. It runs the partner import
    /// of each EGF year for the sample client and for an unknown one, then a load-save-load round
    /// trip on each ELSTER job page, and then the EGF feature switch. It continues with the
    /// settings repositories and settings pages of both sessions, the asset schedule transfers into
    /// both models, the import bridge and finally the prepayment dialog. Main is marked STAThread,
    /// as WinForms controls and dialogs require. Each step prints its results to the console.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each name is appended to the job-integration URI in Main and must match exactly one
        /// constructor's NavigationAttribute, since SampleHost.Navigate uses Single.
        /// </summary>
        public static readonly string[] ElsterPages =
        {
            "ModelJobElsterControlEGF2016", "ModelJobElsterControlEGF2020", "ModelJobElsterControlEGF2021",
            "ModelJobElsterControlESt2016", "ModelJobElsterControlESt2018", "ModelJobElsterControlESt2022",
        };

        [STAThread]
        public static void Main()
        {
            // Constructing the host opens the EGF and ESt sessions and refills the asset store, so
            // it has to come before every step below.
            var host = new SampleHost();

            // partner import
            foreach (var import in new Func<string, bool>[]
            {
                App.DravaZo.Steuern.EGF2015.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2016.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2017.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2018.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2019.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2020.GesellschafterImportHelper.ImportGesellschafter,
                App.DravaZo.Steuern.EGF2021.GesellschafterImportHelper.ImportGesellschafter,
            })
                Console.WriteLine("Partner import {0} for {1}: {2}, for 99999: {3}", import.Method.DeclaringType.Namespace.Split('.').Last(), SampleHost.Mandant, import(SampleHost.Mandant), import("99999"));

            // ELSTER job pages
            foreach (var name in ElsterPages)
            {
                // Each page is a fresh control, found by its navigation attribute and built up
                // before any event reaches it.
                var page = SampleHost.Navigate("dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/" + name);
                SampleHost.SendCppEvent(page, "job-event://Dorrinex.JobIntegration/OnLoadCurrent", "job://10001/elster", "<ModelJobElsterData><Fallart>7</Fallart></ModelJobElsterData>");
                // OnSaveCurrent gets null data. The page hands its XML back through the event's
                // ReturnValue, which SendCppEvent returns.
                var xml = SampleHost.SendCppEvent(page, "job-event://Dorrinex.JobIntegration/OnSaveCurrent", "job://10001/elster", null);
                // Deserializing checks that the saved XML fits ModelJobElsterData's serializer
                // layout; XML that does not fit throws here.
                var saved = (ModelJobElsterData)new XmlSerializer(typeof(ModelJobElsterData)).Deserialize(new StringReader(xml));
                // Loading the saved XML again checks that the page accepts its own output.
                SampleHost.SendCppEvent(page, "job-event://Dorrinex.JobIntegration/OnLoadCurrent", "job://10001/elster", xml);
                Console.WriteLine("ELSTER job page {0}: loaded case type 7, saved case type {1} and loaded it back, can close: {2}", name, saved.Fallart, page.CanClose(SaveMode.Save));
            }

            // feature configuration
            Environment.SetEnvironmentVariable("SupportsFeatureEUERYear", "2020");
            // The variable is set before the configuration is created and queried. The line
            // compares EUER for 2019 and for 2020, and FileImport without a year.
            var features = new DorrinexEGFFeatureConfiguration();
            Console.WriteLine("EGF features with SupportsFeatureEUERYear=2020: EUER 2019 {0}, EUER 2020 {1}, FileImport {2}",
                features.SupportsFeature(FeatureNames.EUER, 2019), features.SupportsFeature(FeatureNames.EUER, 2020), features.SupportsFeature(FeatureNames.FileImport));

            // settings repositories
            foreach (var session in new[] { host.Egf, host.Est })
            {
                // Both sessions had a ModelSettingsProvider added in the SampleHost constructor,
                // so the provider is there for this chain. EGF brings the EGF repository and ESt
                // the LSt one.
                var repository = session.GetProviderOrDefault<Dorrinex.ModelSystem.Contracts.Core.IModelSettingsProvider>().ConfigRepository;
                var info = new ModelSettingsInfo(session.Id);
                // Lists each valid config key together with the page key the repository assigns it
                // to.
                Console.WriteLine("Settings of {0}: {1}", repository.GetType().FullName,
                    string.Join(", ", repository.GetValidConfigs(info).Select(c => c.Key + " on " + repository.GetElementPropertyPageKey(c, info))));
            }

            // settings pages, each opened and closed with OK as the settings dialog does
            var egfFactory = new DorrinexSettingsPropertyPageFactory();
            // The ?. and ?? turn a null page from the factory into the word none instead of an
            // exception.
            foreach (var key in new[] { "Drucken", "Elster", "EGF", "Unbekannt" })
                Console.WriteLine("EGF settings page {0}: {1}", key, egfFactory.CreatePropertyPage(key)?.GetType().Name ?? "none");
            var lstFactory = new App.DravaZo.Steuern.LSt.DorrinexSettingsPropertyPageFactory();
            foreach (var key in new[] { "Drucken", "EGF" })
                Console.WriteLine("LSt settings page {0}: {1}", key, lstFactory.CreatePropertyPage(key)?.GetType().Name ?? "none");

            // This field was set to Ja in CreateEgfModel. It is read before and after the Elster
            // page is saved, which shows what the page writes.
            var belege = host.Egf.Model.GetModelElement<EnumField<AuswahlJaNein>>(SampleHost.BelegeNachreichenEGF);
            var elster = SampleHost.OpenSettingsPage(egfFactory, "Elster", host.Egf);
            // Find searches all child levels by control name, and Single throws unless exactly one
            // RadioGroup has that name.
            var radio = ((System.Windows.Forms.Control)elster.Control).Controls.Find("radioGroupElster", true).OfType<DevExpress.XtraEditors.RadioGroup>().Single();
            Console.Write("Elster page: field {0} shows choice {1}; ", belege.Value, radio.SelectedIndex);
            // Choice 1 is selected and the page is closed with OK through WriteValues and
            // SettingsSaved. The field is then read again.
            radio.SelectedIndex = 1;
            SampleHost.SaveSettingsPage(elster, host.Egf);
            Console.WriteLine("choice 1 saved gives field {0}", belege.Value);

            // The first tuple element is cast to the interface so both tuples share one element
            // type. The EGF factory is paired with the EGF session and the LSt factory with the
            // ESt session.
            foreach (var (factory, session) in new[] { ((Dorrinex.ModelSystem.Contracts.Core.ISettingsPropertyPageFactory)egfFactory, host.Egf), (lstFactory, host.Est) })
            {
                var page = SampleHost.OpenSettingsPage(factory, "Drucken", session);
                // Print names each editor after its setting key and makes a CheckEdit, which
                // derives from CheckBox, for every setting that is not a date. This lookup relies
                // on both facts.
                var check = ((System.Windows.Forms.Control)page.Control).Controls.Find("DruckDatumEnabled", true).OfType<System.Windows.Forms.CheckBox>().Single();
                // This toggles the box, so the saved value is the opposite of whatever ReadValues
                // loaded.
                check.Checked = !check.Checked;
                SampleHost.SaveSettingsPage(page, session);
                // Settings are read back from the provider, not from the page, so the line shows
                // what WriteValues stored; a date left unticked prints as (none).
                var settings = session.GetProviderOrDefault<Dorrinex.ModelSystem.Contracts.Core.IModelSettingsProvider>().GetSettings(new ModelSettingsInfo(session.Id));
                Console.WriteLine("Print page {0} after unticking DruckDatumEnabled: {1}", page.GetType().Name, string.Join(", ", settings.Select(s => s.Key + "=" + (s.Value ?? "(none)"))));
            }

            // asset schedule transfers
            App.DravaZo.Steuern.ESt2025.AVEURImportHelper.TransferAVEUER(host.Est);
            // AllSubObjects is filtered to the 2025 business type, giving one line per business of
            // the ESt model.
            foreach (var anlage in host.Est.Model.AllSubObjects.OfType<E2025.EÜREineAnlage>())
                PrintRows("ESt2025 asset transfer, " + anlage.ArtDesBetriebes.Value, anlage.AnlageEÜRAV.Eingabe);
            App.DravaZo.Steuern.EGF2019.AVEURImportHelper.TransferAVEUER(host.Egf);
            // The same printout for the 2019 businesses of the EGF model.
            foreach (var anlage in host.Egf.Model.AllSubObjects.OfType<E2019.EÜREineAnlage>())
                PrintRows("EGF2019 asset transfer, " + anlage.ArtDesBetriebes.Value, anlage.AnlageEÜRAV.Eingabe);

            // import bridge
            ImportBridge.Run();

            // prepayment dialog, on screen until OK or Esc
            var prepayments = new DataSet("Vorauszahlungen");
            // The table's name matches the data set's name.
            var table = prepayments.Tables.Add("Vorauszahlungen");
            table.Columns.Add("Fälligkeit", typeof(string));
            table.Columns.Add("Betrag", typeof(decimal));
            // Four rows, each a due-date string with an amount of 1250, so the dialog line reports
            // 4 rows.
            foreach (var quarter in new[] { "10.03.2025", "10.06.2025", "10.09.2025", "10.12.2025" })
                table.Rows.Add(quarter, 1250m);
            var id = Guid.NewGuid();
            // TransferVorauszahlungen receives only this id, so the data set is registered under
            // it beforehand.
            ApplicationFactory.Application.AddNamedObject(id, prepayments);
            Console.WriteLine("Prepayment dialog: {0} rows for {1} {2}, close it with OK or Esc", table.Rows.Count, host.Est.ClientId, host.Est.ModelMetaData.Year);
            App.DravaZo.Steuern.ESt2025.VorauszahlungTransferFactory.TransferVorauszahlungen(host.Est, id, "01.12.2026");
            Console.WriteLine("Prepayment dialog closed");
        }

        /// <summary>
        /// Collects the rows of every row list directly under eingabe, of either the 2019 or the
        /// 2025 row type, so one helper serves both transfers. Each row is printed as its list id
        /// followed by each field that has a value, with the field's origin in parentheses.
        /// </summary>
        private static void PrintRows(string title, ModelObject eingabe)
        {
            // The Cast to ModelObject lets the two differently typed list sequences be
            // concatenated.
            var rows = eingabe.SubObjects.OfType<ModelObjectList<E2019.EÜREineAnlageAnlageAVEingabeEineZeile>>().Cast<ModelObject>()
                .Concat(eingabe.SubObjects.OfType<ModelObjectList<E2025.EÜREineAnlageAnlageAVEingabeEineZeile>>())
                .SelectMany(list => list.SubObjects.Select(row => list.Id + ": " + string.Join(" ", row.Fields.Where(f => f.HasValue).Select(f => f + "(" + f.Origin + ")"))));
            // When no list holds a row, DefaultIfEmpty makes the line read no rows.
            Console.WriteLine("{0}: {1}", title, string.Join("; ", rows.DefaultIfEmpty("no rows")));
        }
    }
}
