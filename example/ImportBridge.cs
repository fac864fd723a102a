// The loading application's use of the import bridge: it points the object database at a folder
// of this machine, opens a session, exports the master data to Excel, imports that file again and
// closes the session.
using System;
using System.IO;
using System.Threading;
using Dorrinex.Business.Steuern.DatevImport;
using Dorrinex.DatevImportCLI;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Runtime.Core;

namespace Dorrinex.Example
{
    /// <summary>
    /// Runs the import bridge end to end against a local object database. PrepareDatabase picks the
    /// database folder, and Run sets the released years, opens the database and then drives one
    /// bridge object through a session, a master-data read, an Excel export and the re-import of
    /// the exported file. After that come the ini, runtime-variable and string helper calls, and
    /// the session is closed twice. The database is closed only after the bridge has been disposed,
    /// and the protocol lines collected by DatevImport are printed last.
    /// </summary>
    public static class ImportBridge
    {
        /// <summary>A folder for the database and the files of the import, set as FASTOBJECTS_DB where nothing sets it.</summary>
        public static string PrepareDatabase()
        {
            // An existing non-empty FASTOBJECTS_DB wins. Only when it is unset or empty is a temp
            // subfolder chosen and written back to the process environment, so later reads in this
            // process see the same folder.
            var folder = Environment.GetEnvironmentVariable("FASTOBJECTS_DB");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetTempPath(), "dorrinex-db");
                Environment.SetEnvironmentVariable("FASTOBJECTS_DB", folder);
            }
            // CreateDirectory does nothing for a folder that already exists, so calling
            // PrepareDatabase again is harmless.
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// unsafe is needed because GetFreigegebeneJahre takes the addresses of two locals and
        /// ToPszString's result is read back as a pointer.
        /// </summary>
        public static unsafe void Run()
        {
            // The same folder later receives the Excel export and the ini file.
            var folder = PrepareDatabase();
            // the host's release of the import years
            Environment.SetEnvironmentVariable("DatevImportFreigabeESt", "2025");
            Environment.SetEnvironmentVariable("DatevImportFreigabeEGF", "2021");
            Console.WriteLine("Import bridge: database {0}: {1}", folder, DBHelper.Open());
            using (var bridge = new DatevImportCLI.DatevImportCLI())
            {
                VersionSession session = null;
                // OpenSession fills session through ref. C# evaluates arguments left to right, so
                // session is read only after OpenSession has run, and the ?. reads keep the line
                // from throwing if it stays null.
                Console.WriteLine("Import bridge: OpenSession {0}, session of {1} {2}",
                    bridge.OpenSession(ref session, SampleHost.Mandant, "EGF", 2021, "Beraterin", FormGroup.EGF, "", SynchronizationContext.Current), session?.ClientId, session?.ModelMetaData.Year);
                Console.WriteLine("Import bridge: StammdatenEinlesen {0}", bridge.StammdatenEinlesen());
                // Left-to-right evaluation here too: GetCurrentFile is read after ExportExcel has
                // run, and on the import line GetCount, GetResult and IsEnded are read after
                // ImportExcel.
                Console.WriteLine("Import bridge: ExportExcel {0}, current file {1}", bridge.ExportExcel(SampleHost.Mandant, folder), bridge.GetCurrentFile());
                // The file name reported after the export is the one the import reads back, which
                // closes the round trip.
                var file = bridge.GetCurrentFile();
                Console.WriteLine("Import bridge: ImportExcel {0}, {1} rows of {2}, result {3}, ended {4}",
                    bridge.ImportExcel(SampleHost.Mandant, 2021, file), bridge.GetCount(), bridge.GetCurrentFile(), bridge.GetResult(), bridge.IsEnded());
                Console.WriteLine("Import bridge: CheckExcel {0}, CheckCallback {1}", bridge.CheckExcel(), bridge.CheckCallback());

                var ini = Path.Combine(folder, "DatevImport.ini");
                // A minimal ini holding only a section header; gbl_CheckInifile reports its
                // results through the two ref strings.
                File.WriteAllText(ini, "[DatevImport]\n");
                string path = null, full = null;
                Console.WriteLine("Import bridge: gbl_CheckInifile {0}: {1} in {2}", bridge.gbl_CheckInifile(ini, ref path, ref full), full, path);
                string value = null;
                Console.WriteLine("Import bridge: GetRuntimeVariabale FASTOBJECTS_DB {0}: {1}", bridge.GetRuntimeVariabale("FASTOBJECTS_DB", ref value), value);
                int est = 0, egf = 0;
                // Locals sit on the stack and do not move, so their addresses can be passed
                // without pinning.
                bridge.GetFreigegebeneJahre(&est, &egf);
                Console.WriteLine("Import bridge: released years ESt {0}, EGF {1}", est, egf);
                var psz = DatevImportCLI.DatevImportCLI.ToPszString("Mandant " + SampleHost.Mandant);
                Console.WriteLine("Import bridge: ToPszString reads back \"{0}\"", new string(psz));
                // Both results of CloseSession are printed, so the line shows how a second call on
                // an already closed session answers.
                Console.WriteLine("Import bridge: CloseSession {0}, again {1}", bridge.CloseSession(), bridge.CloseSession());
            }
            // DBConf is read after Close through ?., so a null configuration prints empty instead
            // of throwing.
            Console.WriteLine("Import bridge: DBHelper.Close {0}, the configuration stays: {1}", DBHelper.Close(), DBHelper.DBConf()?.DatabasePath);
            Console.WriteLine("Import bridge: protocol: {0}", string.Join(" | ", DatevImport.Protokoll));
        }
    }
}
