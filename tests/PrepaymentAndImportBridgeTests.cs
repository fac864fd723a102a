/*
 * Exercises two entry points from the outside: the prepayment transfer, which must show a
 * FormVorauszahlung dialog modally over a DataSet registered under a Guid, and the Bridge front,
 * whose integer methods return 0 on success and 1 on refusal and append to the shared
 * DatevImport.Protokoll sequence. xUnit builds ImportBridgeTests once per test, so each test gets
 * a fresh Bridge and its own prepared database folder. Dispose restores FASTOBJECTS_DB before
 * closing the session, so a test that pointed it elsewhere does not leak into the next. Reading
 * master data and closing need an open session, which OpenSession grants only when the database
 * opens and a client is given.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrinex.App.Steuern.ESt.Global.Module;
using Dorrinex.Business.Steuern.DatevImport;
using Dorrinex.DatevImportCLI;
using Dorrinex.Example;
using Dorrinex.Framework.Base;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Runtime.Core;
using Xunit;
using Bridge = Dorrinex.DatevImportCLI.DatevImportCLI;

namespace Dorrinex.Tests
{
    public class PrepaymentTests
    {
        [Fact]
        public void The_dialog_shows_the_registered_data_modally_and_closes_with_OK()
        {
            // Supplies the Est session handed to the transfer below.
            var host = new SampleHost();
            var data = new DataSet();
            // One table with two amount rows; the dialog grid is expected to show exactly these 2
            // rows.
            data.Tables.Add("Vorauszahlungen").Columns.Add("Betrag", typeof(decimal));
            data.Tables[0].Rows.Add(1250m);
            data.Tables[0].Rows.Add(800m);
            var id = Guid.NewGuid();
            // The transfer receives only the Guid, so the DataSet must be registered under it
            // before the call.
            ApplicationFactory.Application.AddNamedObject(id, data);
            string seen = null;
            // TransferVorauszahlungen blocks while its dialog is modal, so the inspection runs
            // from a WinForms timer on the same message loop, polling every 200 ms; it must be
            // started before the blocking call or it could not run until the call returns.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.OfType<FormVorauszahlung>().SingleOrDefault();
                // Ticks that come before the dialog exists return early and keep polling.
                if (form == null) return;
                // Stopped before the click so no later tick inspects a closing form.
                timer.Stop();
                var grid = form.Controls.OfType<DataGridView>().Single();
                // Packs modality, taskbar flag, grid row count and the letzterAbruf label into one
                // comma string, so a single assert below checks all four.
                seen = string.Join(",", form.Modal, form.ShowInTaskbar, grid.Rows.Count, form.Controls["letzterAbruf"].Text);
                ((Button)form.AcceptButton).PerformClick();
            };
            timer.Start();

            // Returns only after the OK click closes the dialog; if the dialog never showed, seen
            // stays null and the assert fails.
            App.DravaZo.Steuern.ESt2025.VorauszahlungTransferFactory.TransferVorauszahlungen(host.Est, id, "01.12.2026");

            Assert.Equal("True,False,2,Letzter Abruf: 01.12.2026", seen);
        }
    }

    public class ImportBridgeTests : IDisposable
    {
        private readonly Bridge _bridge = new Bridge(true);
        /// <summary>
        /// Each test gets its own folder; tests point FASTOBJECTS_DB at it or at a missing
        /// subfolder of it.
        /// </summary>
        private readonly string _folder = ImportBridge.PrepareDatabase();

        public void Dispose()
        {
            // Reset first because the session test points the variable at a missing folder, and a
            // failed assert there would leave it so.
            Environment.SetEnvironmentVariable("FASTOBJECTS_DB", _folder);
            _bridge.CloseSession();
            _bridge.Dispose();
        }

        /// <summary>
        /// Newest protocol entry; the protocol is shared by all Bridge instances, as the protocol
        /// test below shows.
        /// </summary>
        private string LastProtocol => DatevImport.Protokoll.Last();

        [Fact]
        public void A_session_is_opened_only_on_a_database_and_the_Excel_round_trip_reports_to_the_preloading_front()
        {
            // A missing subfolder makes DBHelper.Open fail, and OpenSession must then return 1 and
            // leave session null even with a valid client.
            Environment.SetEnvironmentVariable("FASTOBJECTS_DB", Path.Combine(_folder, "fehlt"));
            VersionSession session = null;
            Assert.False(DBHelper.Open());
            Assert.Equal(1, _bridge.OpenSession(ref session, SampleHost.Mandant, "EGF", 2021, "", FormGroup.EGF, "", SynchronizationContext.Current));
            Assert.Null(session);
            Environment.SetEnvironmentVariable("FASTOBJECTS_DB", _folder);
            Assert.True(DBHelper.Open());
            Assert.Equal(_folder, DBHelper.DBConf().DatabasePath);
            // With the database available, an empty client is still refused.
            Assert.Equal(1, _bridge.OpenSession(ref session, "", "EGF", 2021, "", FormGroup.EGF, "", SynchronizationContext.Current));

            // Client 20099 is accepted and the session carries the requested year.
            Assert.Equal(0, _bridge.OpenSession(ref session, "20099", "EGF", 2021, "", FormGroup.EGF, "", SynchronizationContext.Current));
            Assert.Equal(2021, session.ModelMetaData.Year);
            Assert.Equal(0, _bridge.StammdatenEinlesen());
            // Export writes <client>.xlsx into the given folder and records it as the current
            // file.
            Assert.Equal(0, _bridge.ExportExcel("20099", _folder));
            var file = Path.Combine(_folder, "20099.xlsx");
            Assert.Equal(file, _bridge.GetCurrentFile());
            // Clears the current file info, so the next asserts prove that ImportExcel sets it
            // again from its path argument.
            _bridge.SetCurrentDateiInfo("", false);
            Assert.Equal(0, _bridge.ImportExcel("20099", 2021, file));
            Assert.Equal(file, _bridge.GetCurrentFile());
            // One item, result 1 and IsEnded describe a finished run, and the protocol line ends
            // with client;year.
            Assert.Equal(1u, _bridge.GetCount());
            Assert.Equal(1, _bridge.GetResult());
            Assert.True(_bridge.IsEnded());
            Assert.EndsWith("20099;2021", LastProtocol);
            Assert.True(_bridge.CheckExcel());
            Assert.Equal(0, _bridge.CloseSession());
        }

        [Fact]
        public void Without_an_open_session_master_data_and_closing_are_refused()
        {
            // A fresh Bridge has no session, so both calls return 1 and log a "keine Sitzung"
            // entry.
            Assert.Equal(1, _bridge.StammdatenEinlesen());
            Assert.Equal(1, _bridge.CloseSession());
            Assert.Contains("keine Sitzung", LastProtocol);
        }

        [Fact]
        public void A_missing_file_folder_or_client_is_refused()
        {
            // Refused inputs: a missing file with a known client, an empty client, and an export
            // folder that does not exist; none may mark the run as ended.
            Assert.Equal(1, _bridge.ImportExcel(SampleHost.Mandant, 2021, Path.Combine(_folder, "fehlt.xlsx")));
            Assert.Equal(1, _bridge.ImportExcel("", 2021, Path.Combine(_folder, "fehlt.xlsx")));
            Assert.Equal(1, _bridge.ExportExcel(SampleHost.Mandant, Path.Combine(_folder, "fehlt")));
            Assert.False(_bridge.IsEnded());
        }

        [Fact]
        public void The_ini_file_is_found_with_both_paths_and_a_missing_one_is_refused()
        {
            var ini = Path.Combine(_folder, "Test.ini");
            File.WriteAllText(ini, "[DatevImport]");
            string path = "alt", full = "alt";

            // A missing ini returns false and leaves full at its previous value.
            Assert.False(_bridge.gbl_CheckInifile(Path.Combine(_folder, "fehlt.ini"), ref path, ref full));
            Assert.Equal("alt", full);
            // When found, full gets the complete path and path the containing folder.
            Assert.True(_bridge.gbl_CheckInifile(ini, ref path, ref full));
            Assert.Equal(ini, full);
            Assert.Equal(_folder, path);
        }

        [Fact]
        public unsafe void Runtime_variables_and_released_years_come_from_the_environment()
        {
            // Process-wide variables, so the bridge reads them within the same process.
            Environment.SetEnvironmentVariable("DatevImportFreigabeESt", "2025");
            Environment.SetEnvironmentVariable("DatevImportFreigabeEGF", "2021");
            Environment.SetEnvironmentVariable("DatevImportTestOption", "ja");
            int est = 0, egf = 0;
            string value = "vorher";

            // Takes int pointers, hence the unsafe method; the locals live on the stack, so taking
            // their address needs no fixed block.
            _bridge.GetFreigegebeneJahre(&est, &egf);
            Assert.Equal((2025, 2021), (est, egf));
            Assert.True(_bridge.GetRuntimeVariabale("DatevImportTestOption", ref value));
            Assert.Equal("ja", value);
        }

        [Fact]
        public void The_protocol_is_shared_by_all_fronts()
        {
            // A second Bridge, already disposed, writes an entry that the first one still sees as
            // the newest.
            using (var other = new Bridge())
                other.Protocol("von der zweiten Instanz");

            Assert.Equal("von der zweiten Instanz", LastProtocol);
            // ProtocolOut returns true and appends its text unchanged when given 0 as its second
            // argument.
            Assert.True(_bridge.ProtocolOut("von der ersten", 0));
            Assert.Equal("von der ersten", LastProtocol);
        }

        [Fact]
        public unsafe void ToPszString_keeps_its_copy_past_a_collection()
        {
            // The forced collection and finalizer wait run before the pointer is read, so the copy
            // must sit in memory that the collector does not reclaim.
            var copy = Bridge.ToPszString("Müller & Söhne");
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal("Müller & Söhne", System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)copy));
        }
    }
}
