// Stand-in for the DATEV import engine and its native layer (Dorrinex.Business.Steuern.DatevImport*,
// Dorrinex.Connect.Model.FO, Dorrinex.swigtest): the shared protocol, the control contract through
// which the engine reports, session handling for the import, Excel import and export (handed on to
// ClosedXML), the object database access and the native structs of the C++ layer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ClosedXML.Excel;
using Dorrinex.Business.Steuern.DatevImport;
using Dorrinex.Business.Steuern.DatevImport.Integration;
using Dorrinex.Business.Steuern.DatevImport.TransBase;
using Dorrinex.Connect.Model.FO;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Runtime.Core;

namespace Dorrinex.Business.Steuern.DatevImport
{
    public static class DatevImport
    {
        /// <summary>The one protocol of the import, shared by every caller.</summary>
        public static List<string> Protokoll { get; } = new List<string>();

        public static bool ProtocolOut(string message, int nDebugCase)
        {
            lock (Protokoll) Protokoll.Add(message);
            return true;
        }

        /// <summary>The newest ESt and EGF years released for the import, from the host's settings (environment).</summary>
        public static void FreigegebeneJahre(ref int jahrESt, ref int jahrEGF)
        {
            int.TryParse(Environment.GetEnvironmentVariable("DatevImportFreigabeESt"), out jahrESt);
            int.TryParse(Environment.GetEnvironmentVariable("DatevImportFreigabeEGF"), out jahrEGF);
        }
    }

    public interface IImportCallback
    {
        bool ProtocolOut(string errormessage, int nDebugCase);
        void Protocol(string protocol);
        void ProtocolDebug(string protocol, int nCase);
        bool CheckCreateMandantenProjekt(string mandantennummer, int projektnummer, int jahr, int type);
        bool CloseMandantenProjekt();
        bool ImportStamm(StammFieldInfo fi, string value, string ID1, uint ID2, uint ID3, uint extraToken);
        DELETEPROJECTVJALL DeleteProjectVJAll();
        bool OnBegin(bool bIsExport);
        bool OnEnd(long Result);
        bool StepIt();
        bool GoOn(bool b);
        bool GoOn();
        bool Stop();
        uint GetCount();
        bool IsAborted();
        bool IsEnded();
        bool IsDebug_Filltest();
        bool GetOption(string key, ref string value);
        bool IsChangeMandantenNr();
        bool AutoRename();
        void AutoRename(bool val);
        uint AutoStep();
        void AutoStep(uint val);
        uint AutoNr();
        void AutoNr(uint val);
        bool StepTo(int lPercent);
        bool SetCurrentMandantInfo(string pszInfo, string nummer);
        bool SetCurrentProjectInfo(string pszInfo);
        bool SetCurrentDateiInfo(string pszInfo, bool exportFile);
        bool SetMaxCount(int MaxFiles);
        bool SetAkteInfo(AkteInfo akteInfo);
        bool SetExcelInfo(ExcelInfo excelInfo);
        bool SetStammdatenInfo(ref StammdatenInfo stammdatenInfo);
        bool CheckDeleteProject();
        uint Jahr();
        bool IsDeleteProjectVJ();
        int ProjectNr();
        long GetResult();
        int OpenSession(ref VersionSession session, string mandantennummer, string modelName, int modelJahr, string user, FormGroup formgroup, string alternativenName, SynchronizationContext context);
        int CloseSession();
        int StammdatenEinlesen();
        bool GetRuntimeVariabale(string key, ref string value);
        bool gbl_CheckInifile(string cfgFile, ref string cfgPath, ref string cfgFileNameFull);
        int ImportExcel(string Mandantennummer, int Jahr, string DatevFileName);
        int ExportExcel(string Mandantennummer, string TargetDirectory);
        bool CheckExcel();
    }

    /// <summary>What the engine calls while it works; the front end hands one over.</summary>
    public abstract class ImportControl : IDisposable
    {
        public abstract void Protocol(string protocol);
        public abstract void ProtocolDebug(string protocol, int nCase);
        public abstract bool CheckCreateMandantenProjekt(string mandantennummer, int projektnummer, int jahr, int type);
        public abstract bool CloseMandantenProjekt();
        public abstract bool ImportStamm(StammFieldInfo fi, string value, string ID1, uint ID2, uint ID3, uint extraToken);
        public abstract DELETEPROJECTVJALL DeleteProjectVJAll();
        public abstract bool OnBegin(bool bIsExport);
        public abstract bool OnEnd(long Result);
        public abstract bool StepIt();
        public abstract bool GoOn(bool b);
        public abstract bool GoOn();
        public abstract bool Stop();
        public abstract uint GetCount();
        public abstract bool IsAborted();
        public abstract bool IsEnded();
        public abstract bool IsDebug_Filltest();
        public abstract bool GetOption(string key, ref string value);
        public abstract bool IsChangeMandantenNr();
        public abstract bool AutoRename();
        public abstract void AutoRename(bool val);
        public abstract uint AutoStep();
        public abstract void AutoStep(uint val);
        public abstract uint AutoNr();
        public abstract void AutoNr(uint val);
        public abstract bool StepTo(int lPercent);
        public abstract bool SetCurrentMandantInfo(string pszInfo, string nummer);
        public abstract bool SetCurrentProjectInfo(string pszInfo);
        public abstract bool SetCurrentDateiInfo(string pszInfo, bool exportFile);
        public abstract bool SetMaxCount(int MaxFiles);
        public abstract bool SetAkteInfo(AkteInfo akteInfo);
        public abstract bool SetExcelInfo(ExcelInfo excelInfo);
        public abstract bool SetStammdatenInfo(ref StammdatenInfo stammdatenInfo);
        public abstract bool CheckDeleteProject();
        public abstract ImportControl ImpCtrl();
        public abstract uint Jahr();
        public abstract bool IsDeleteProjectVJ();
        public abstract int ProjectNr();
        public abstract long GetResult();
        public abstract string GetCurrentFile();
        public abstract int OpenSession(ref VersionSession session, string mandantennummer, string modelName, int modelJahr, string user, FormGroup formgroup, string alternativenName, SynchronizationContext context);
        public abstract int CloseSession();
        public abstract int StammdatenEinlesen();
        public abstract bool GetRuntimeVariabale(string key, ref string value);
        public abstract bool gbl_CheckInifile(string cfgFile, ref string cfgPath, ref string cfgFileNameFull);
        public abstract int ImportExcel(string Mandantennummer, int Jahr, string DatevFileName);
        public abstract int ExportExcel(string Mandantennummer, string TargetDirectory);
        public abstract bool CheckExcel();
        public abstract void Dispose();
    }
}

namespace Dorrinex.Business.Steuern.DatevImport.Integration
{
    public class StammFieldInfo { }
    public class AkteInfo { }
    public class ExcelInfo { }
    public struct StammdatenInfo { }
}

namespace Dorrinex.Business.Steuern.DatevImport.TransBase
{
    public enum DELETEPROJECTVJALL { }

    /// <summary>The engine's partner import; the front end only creates it.</summary>
    public class GesellschafterImp { }
}

namespace Dorrinex.Business.Steuern.DatevImportFO
{
    public delegate bool DatevImportFOProtocolOut(string message, int nDebugCase);

    /// <summary>The import engine: one open session at a time, reporting to the control it was handed.</summary>
    public static class DatevImportFO
    {
        private static VersionSession _session;
        private static ImportControl _control;

        public static void SetImportControl(ImportControl control) => _control = control;

        public static int OpenSession(ref VersionSession session, DatevImportFOProtocolOut protocol, FastObjectsConfiguration dbconf, string mandantennummer, string modelName, int modelJahr, string user, FormGroup formgroup, string alternativenName, SynchronizationContext context)
        {
            if (dbconf == null)
                return Refuse(protocol, "OpenSession: keine Datenbank geöffnet");
            if (string.IsNullOrEmpty(mandantennummer))
                return Refuse(protocol, "OpenSession: keine Mandantennummer");
            session = _session = ModelSessionManager.OpenVersionSession(mandantennummer, modelJahr, new ModelRoot(formgroup));
            protocol(string.Format("OpenSession: {0} {1} {2} ({3})", mandantennummer, modelName, modelJahr, dbconf.DatabasePath), 0);
            return 0;
        }

        public static int CloseSession(DatevImportFOProtocolOut protocol)
        {
            if (_session == null)
                return Refuse(protocol, "CloseSession: keine Sitzung geöffnet");
            ModelSessionManager.CloseVersionSession(_session);
            _session = null;
            return 0;
        }

        public static int StammdatenEinlesen(DatevImportFOProtocolOut protocol)
        {
            if (_session == null)
                return Refuse(protocol, "StammdatenEinlesen: keine Sitzung geöffnet");
            _control?.SetCurrentMandantInfo(_session.ClientId, _session.ClientId);
            protocol("StammdatenEinlesen: " + _session.ClientId + " " + _session.ModelMetaData.Year, 0);
            return 0;
        }

        public static bool GetRuntimeVariabale(DatevImportFOProtocolOut protocol, string key, ref string value)
        {
            var found = Environment.GetEnvironmentVariable(key);
            if (found == null)
                return Refuse(protocol, "GetRuntimeVariabale: " + key + " nicht gesetzt") == 0;
            value = found;
            return true;
        }

        public static bool gbl_CheckInifile(DatevImportFOProtocolOut protocol, string cfgFile, ref string cfgPath, ref string cfgFileNameFull)
        {
            if (string.IsNullOrEmpty(cfgFile) || !File.Exists(cfgFile))
                return Refuse(protocol, "gbl_CheckInifile: " + cfgFile + " nicht gefunden") == 0;
            cfgFileNameFull = Path.GetFullPath(cfgFile);
            cfgPath = Path.GetDirectoryName(cfgFileNameFull);
            return true;
        }

        /// <summary>Reads the rows of the file's first worksheet below its header, a step each.</summary>
        public static int ImportExcel(DatevImportFOProtocolOut protocol, string mandantennummer, int jahr, string datevFileName)
        {
            if (string.IsNullOrEmpty(mandantennummer))
                return Refuse(protocol, "ImportExcel: keine Mandantennummer");
            if (!File.Exists(datevFileName))
                return Refuse(protocol, "ImportExcel: " + datevFileName + " nicht gefunden");
            using (var workbook = new XLWorkbook(datevFileName))
            {
                var rows = workbook.Worksheet(1).RowsUsed().Skip(1).ToList();
                _control?.OnBegin(false);
                _control?.SetCurrentDateiInfo(datevFileName, false);
                _control?.SetMaxCount(rows.Count);
                var imported = 0;
                foreach (var row in rows)
                {
                    if (_control != null && !_control.GoOn())
                        break;
                    protocol(string.Format("ImportExcel {0} {1}: {2}", mandantennummer, jahr, string.Join(";", row.Cells().Select(c => c.GetString()))), 1);
                    imported++;
                    _control?.StepIt();
                }
                _control?.OnEnd(imported);
            }
            return 0;
        }

        /// <summary>Writes the client's master data of the open session to "&lt;client&gt;.xlsx" in the folder.</summary>
        public static int ExportExcel(DatevImportFOProtocolOut protocol, string mandantennummer, string targetDirectory)
        {
            if (string.IsNullOrEmpty(mandantennummer))
                return Refuse(protocol, "ExportExcel: keine Mandantennummer");
            if (!Directory.Exists(targetDirectory))
                return Refuse(protocol, "ExportExcel: " + targetDirectory + " nicht gefunden");
            var file = Path.Combine(targetDirectory, mandantennummer + ".xlsx");
            _control?.OnBegin(true);
            _control?.SetCurrentDateiInfo(file, true);
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Stammdaten");
                sheet.Cell(1, 1).Value = "Mandant";
                sheet.Cell(1, 2).Value = "Jahr";
                sheet.Cell(2, 1).SetValue(mandantennummer);
                if (_session != null) sheet.Cell(2, 2).Value = _session.ModelMetaData.Year;
                workbook.SaveAs(file);
            }
            _control?.StepIt();
            _control?.OnEnd(1);
            return 0;
        }

        /// <summary>True where Excel workbooks can be made here.</summary>
        public static bool CheckExcel(DatevImportFOProtocolOut protocol)
        {
            try
            {
                using (var workbook = new XLWorkbook()) workbook.AddWorksheet("Test");
                return true;
            }
            catch (Exception e)
            {
                return Refuse(protocol, "CheckExcel: " + e.Message) == 0;
            }
        }

        private static int Refuse(DatevImportFOProtocolOut protocol, string message)
        {
            protocol(message, 0);
            return 1;
        }
    }
}

namespace Dorrinex.Connect.Model.FO
{
    public class FastObjectsConfiguration
    {
        public FastObjectsConfiguration(string databasePath) { DatabasePath = databasePath; }
        public string DatabasePath { get; }
    }

    public class FastObjectsDBAccess
    {
        /// <summary>The configuration of the database folder that FASTOBJECTS_DB names, or null.</summary>
        public FastObjectsConfiguration OpenDB()
        {
            var folder = Environment.GetEnvironmentVariable("FASTOBJECTS_DB");
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? new FastObjectsConfiguration(folder) : null;
        }
    }
}

namespace Dorrinex.swigtest
{
    [StructLayout(LayoutKind.Sequential)]
    public struct TObject { public int Size; }

    [StructLayout(LayoutKind.Sequential)]
    public struct TMandant { public TObject Object; }

    /// <summary>The native callback of the Java side; Magic holds 54321 while it is valid.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SteuimpCallback { public int Size; public int Magic; }

    public static class std
    {
        /// <summary>A native vector of addresses.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct ad { public IntPtr* Items; public int Count; public int Capacity; }
    }

    public static unsafe class Module1
    {
        public static void mem_free_tobject(TObject* obj) => Marshal.FreeHGlobal((IntPtr)obj);
    }
}
