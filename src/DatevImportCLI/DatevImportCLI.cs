/*
 * Managed facade for the import engine that also serves as the engine's IImportCallback. Session,
 * master-data and Excel methods forward to static DatevImportFO calls, each given a
 * DatevImportFOProtocolOut built over this instance's ProtocolOut, so engine messages end up in
 * DatevImport.ProtocolOut. OpenSession takes the shared configuration from DBHelper and first
 * registers a DatevImportControlImp wrapping this object, whose overrides route back to the
 * callback members below. Those members keep the run state: OnBegin clears the counter, result and
 * flags, StepIt and StepTo advance the counter, GoOn and Stop set the abort flag, and OnEnd
 * records the result.
 */
using System;
using Dorrinex.CLI.Base;
using Dorrinex.swigtest;

namespace Dorrinex.DatevImportCLI
{
  using Dorrinex.Business.Steuern.DatevImport;
  using Dorrinex.Business.Steuern.DatevImport.Integration;
  using Dorrinex.Connect.Model.FO;
  using Dorrinex.Business.Steuern.DatevImport.TransBase;
  using Dorrinex.Business.Steuern.DatevImportFO;
  using Dorrinex.ModelSystem.Common.Core;
  using Dorrinex.ModelSystem.Runtime.Core;
  using System.Threading;

  public unsafe class DatevImportCLI : IDisposable, IImportCallback
	{
    int m_FreiJahrEST;
    int m_FreiJahrEGF;
    SteuimpCallback* m_pCallback;
    /// <summary>
    /// Static, so it is shared by all instances: each ToPszString call replaces it, and the
    /// StrToPtr behind the previously returned pointer is no longer referenced here.
    /// </summary>
    static StrToPtr m_StrToPtr;
    private string m_CurFilename;
    private GesellschafterImp m_pGesellschafterImp;
    private TMandant* m_pMandant;
    // progress, abort, end and result of the engine's run, and the auto options:
    uint m_Count;
    /// <summary>
    /// Set by SetMaxCount and used by StepTo to turn a percentage into a count; zero until
    /// SetMaxCount runs.
    /// </summary>
    int m_MaxCount;
    bool m_Aborted;
    bool m_Ended;
    long m_Result;
    bool m_AutoRename;
    uint m_AutoStep;
    uint m_AutoNr;
    uint m_Jahr;
    int m_ProjectNr;

    /// <summary>
    /// Only one preloaded instance is kept; each constructor call with bPreload true replaces it
    /// with a fresh instance, which itself does not preload.
    /// </summary>
    private static DatevImportCLI m_Preload_DatevImportCLI = null;
	  public DatevImportCLI(bool bPreload)
	  {
      init();
      if (bPreload)//the static object will hold the DLL in memory
        m_Preload_DatevImportCLI = new DatevImportCLI(); //this might slow down the app starting, but the import should be quick afterwards..
	  }
    public DatevImportCLI()
	  {
      init();
	  }

    /// <summary>
    /// Frees the native mandant through Module1.mem_free_tobject and then clears the pointer, so a
    /// repeated call finds null and frees nothing.
    /// </summary>
    void DESTRUCTOR()
	  {
      TMandant * pMandant = m_pMandant;
      if (pMandant != null)
      {
        Module1.mem_free_tobject((TObject*)pMandant);//weil new verwendet wird
      }
      m_pMandant = null;
      m_pCallback = null;
      m_CurFilename = null;
      m_pGesellschafterImp = null;
    }
    // public (java) interface stufe 2:
    public bool CheckCallback()
    {
      bool bRet = false;
      SteuimpCallback* pImpCb = m_pCallback;
      // Accepts the callback only when it is non-null and the 32-bit int at byte offset 4 of its
      // memory equals 54321; any other value returns false.
      if (pImpCb != null && *(int*)((byte*)pImpCb + 4) == 54321)
      {
        bRet = true;
      }
      GC.KeepAlive(this);
      return bRet;
    }
    /// <summary>
    /// Refreshes both year fields from DatevImport.FreigegebeneJahre and then writes them through
    /// the pointers, so both must point to writable ints.
    /// </summary>
    public void GetFreigegebeneJahre(int* jahrEST, int* jahrEGF)
    {
      Dorrinex.Business.Steuern.DatevImport.DatevImport.FreigegebeneJahre(ref m_FreiJahrEST, ref m_FreiJahrEGF);
      GC.KeepAlive(this);
      *jahrEST = m_FreiJahrEST;
      *jahrEGF = m_FreiJahrEGF;
    }
    /// public (java) interface stufe 2 END
    /// 
    public static sbyte* ToPszString(string str)
    {
      m_StrToPtr = new StrToPtr(str);
      return m_StrToPtr.toPtr();
    }

    public virtual string GetCurrentFile()
    {
      return m_CurFilename;
    }

    public virtual int OpenSession(ref VersionSession session, String mandantennummer, String modelName, int modelJahr, String user, FormGroup formgroup, String alternativenName, SynchronizationContext context)
    {
      FastObjectsConfiguration dbconf = DBHelper.DBConf();

      DatevImportFOProtocolOut protocol = new DatevImportFOProtocolOut(this.ProtocolOut);
      // The control wraps this instance and is registered before the session opens; each
      // OpenSession call registers a new wrapper.
      DatevImportFO.SetImportControl(new DatevImportControlImp(this));
      int iRet = DatevImportFO.OpenSession(ref session, protocol,
                                           dbconf,
                                           mandantennummer,
                                           modelName,
                                           modelJahr,
                                           user,
                                           formgroup,
                                           alternativenName,
                                           context);
      // Keeps this object reachable until the forwarded call has returned; the other forwarding
      // methods end the same way.
      GC.KeepAlive(this);
      return iRet;
    }
    public virtual int CloseSession()
    {
      int iRet = DatevImportFO.CloseSession(new DatevImportFOProtocolOut(this.ProtocolOut));
      GC.KeepAlive(this);
      return iRet;
    }
    public virtual int StammdatenEinlesen()
    {
      int iRet = DatevImportFO.StammdatenEinlesen(new DatevImportFOProtocolOut(this.ProtocolOut));
      GC.KeepAlive(this);
      return iRet;
    }
    public virtual bool GetRuntimeVariabale(String key, ref string value)
    {
      bool bRet = DatevImportFO.GetRuntimeVariabale(new DatevImportFOProtocolOut(this.ProtocolOut), key, ref value);
      GC.KeepAlive(this);
      return bRet;
    }
    public virtual bool gbl_CheckInifile(String cfgFile, ref string cfgPath, ref string cfgFileNameFull)
    {

      bool bRet = DatevImportFO.gbl_CheckInifile(new DatevImportFOProtocolOut(this.ProtocolOut), cfgFile, ref cfgPath, ref cfgFileNameFull);
      GC.KeepAlive(this);
      return bRet;
    }
    public virtual int ImportExcel(String Mandantennummer, int Jahr, String DatevFileName)
    {
      int iRet = DatevImportFO.ImportExcel(new DatevImportFOProtocolOut(this.ProtocolOut), Mandantennummer, Jahr, DatevFileName);
      GC.KeepAlive(this);
      return iRet;
    }
    public virtual int ExportExcel(String Mandantennummer, String TargetDirectory)
    {
      int iRet = DatevImportFO.ExportExcel(new DatevImportFOProtocolOut(this.ProtocolOut), Mandantennummer, TargetDirectory);
      GC.KeepAlive(this);
      return iRet;
    }
    public virtual bool CheckExcel()
    {
      bool bRet = DatevImportFO.CheckExcel(new DatevImportFOProtocolOut(this.ProtocolOut));
      GC.KeepAlive(this);
      return bRet;
    }

    #region Dorrinex.Business.Steuern.DatevImport.IImportCallback-Implementierung

    public bool ProtocolOut(String errormessage, int nDebugCase)
    {
      bool bRet = DatevImport.ProtocolOut(errormessage, nDebugCase);
      GC.KeepAlive(this);
      return bRet;
    }

    public void Protocol(String protocol)
    { ProtocolOut(protocol, 0); }

    public void ProtocolDebug(String protocol, int nCase)
    { ProtocolOut(protocol, nCase); }

    /// <summary>
    /// Records project number and year for ProjectNr and Jahr and always agrees; a negative year
    /// wraps to a large uint.
    /// </summary>
    public bool CheckCreateMandantenProjekt(String mandantennummer, int projektnummer, int jahr, int type)
    { m_ProjectNr = projektnummer; m_Jahr = (uint)jahr; return true; }

    public bool CloseMandantenProjekt()
    { return true; }

    public bool ImportStamm(StammFieldInfo fi, String value, String ID1, uint ID2, uint ID3, uint extraToken)
    { return true; }

    public DELETEPROJECTVJALL DeleteProjectVJAll()
    { return default(DELETEPROJECTVJALL); }

    /// <summary>
    /// Resets the run state before each import or export; m_MaxCount and the auto options keep
    /// their values.
    /// </summary>
    public bool OnBegin(bool bIsExport)
    { m_Count = 0; m_Result = 0; m_Aborted = false; m_Ended = false; return true; }

    public bool OnEnd(long Result)
    { m_Result = Result; m_Ended = true; return true; }

    public bool StepIt()
    { m_Count++; return !m_Aborted; }

    /// <summary>
    /// Abort is sticky: after GoOn(false), a later GoOn(true) still returns false until OnBegin
    /// clears the flag.
    /// </summary>
    public bool GoOn(bool b)
    { m_Aborted |= !b; return !m_Aborted; }

    public bool GoOn()
    { return !m_Aborted; }

    public bool Stop()
    { m_Aborted = true; return true; }

    public uint GetCount()
    { return m_Count; }

    public bool IsAborted()
    { return m_Aborted; }

    public bool IsEnded()
    { return m_Ended; }

    public bool IsDebug_Filltest()
    { return false; }

    /// <summary>
    /// Options come from the engine's runtime variables through GetRuntimeVariabale.
    /// </summary>
    public bool GetOption(string key, ref string value)
    { return GetRuntimeVariabale(key, ref value); }

    public bool IsChangeMandantenNr()
    { return false; }

    public bool AutoRename()
    { return m_AutoRename; }

    public void AutoRename(bool val)
    { m_AutoRename = val; }

    public uint AutoStep()
    { return m_AutoStep; }

    public void AutoStep(uint val)
    { m_AutoStep = val; }

    public uint AutoNr()
    { return m_AutoNr; }

    public void AutoNr(uint val)
    { m_AutoNr = val; }

    /// <summary>
    /// Multiplies before dividing, so with m_MaxCount 200 and lPercent 25 the count becomes
    /// 200*25/100 = 50; if SetMaxCount was never called the count becomes 0.
    /// </summary>
    public bool StepTo(int lPercent)
    { m_Count = (uint)(m_MaxCount * lPercent / 100); return !m_Aborted; }

    public bool SetCurrentMandantInfo(string pszInfo, string nummer)
    { return ProtocolOut(pszInfo + " " + nummer, 0); }

    public bool SetCurrentProjectInfo(string pszInfo)
    { return ProtocolOut(pszInfo, 0); }

    /// <summary>
    /// Stores the name that GetCurrentFile returns; exportFile does not affect it.
    /// </summary>
    public bool SetCurrentDateiInfo(string pszInfo, bool exportFile)
    { m_CurFilename = pszInfo; return true; }

    public bool SetMaxCount(int MaxFiles)
    { m_MaxCount = MaxFiles; return true; }

    public bool SetAkteInfo(AkteInfo akteInfo)
    { return true; }

    public bool SetExcelInfo(ExcelInfo excelInfo)
    { return true; }

    public bool SetStammdatenInfo(ref StammdatenInfo stammdatenInfo)
    { return true; }

    public bool CheckDeleteProject()
    { return false; }

    public uint Jahr()
    { return m_Jahr; }

    public bool IsDeleteProjectVJ()
    { return false; }

    public int ProjectNr()
    { return m_ProjectNr; }

    public long GetResult()
    { return m_Result; }

    #endregion

    private void getFreigegebeneJahre()
	  {
      DatevImport.FreigegebeneJahre(ref m_FreiJahrEST, ref m_FreiJahrEGF);
      GC.KeepAlive(this);
	  }

    /// <summary>
    /// Clears pointers and year fields only; the progress fields keep their default zero and false
    /// values.
    /// </summary>
    private void init()
	  {
      m_pCallback = null;
      m_pGesellschafterImp = null;
      m_pMandant = null;
      m_FreiJahrEST = 0;
      m_FreiJahrEGF = 0;
	  }
    /// <summary>
    /// Creates the GesellschafterImp on first use and returns the same object afterwards.
    /// </summary>
    private GesellschafterImp GImp()
	  {
      if (m_pGesellschafterImp == null)
      {
        m_pGesellschafterImp = new GesellschafterImp();
      }
      return m_pGesellschafterImp;
	  }

    /// <summary>
    /// Only explicit disposal runs DESTRUCTOR; with disposing false nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DESTRUCTOR();
      }
    }

    public void Dispose() 
    {
      Dispose(true/*free managed*/);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
	}
}
