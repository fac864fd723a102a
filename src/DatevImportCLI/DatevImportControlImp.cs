/*
 * Concrete ImportControl that the engine receives through DatevImportFO.SetImportControl; it holds
 * no import state of its own and forwards nearly every override to the IImportCallback passed to
 * its constructor, such as a DatevImportCLI. Calls therefore travel from the engine to this
 * control to the parent callback, and for the session and Excel methods back into DatevImportFO.
 * Each forwarding override reads the result first, then calls GC.KeepAlive on this control, then
 * returns, so the control stays reachable until the parent call has finished. ImpCtrl and
 * GetCurrentFile answer locally instead of forwarding.
 */
using System;
using System.Threading;

namespace Dorrinex.DatevImportCLI
{
	using Dorrinex.Business.Steuern.DatevImport;
  using Dorrinex.Business.Steuern.DatevImport.Integration;
  using Dorrinex.Business.Steuern.DatevImport.TransBase;

  using Dorrinex.swigtest;
  using Dorrinex.CLI.Base;
  using Dorrinex.ModelSystem.Runtime.Core;
  using Dorrinex.ModelSystem.Common.Core;

	unsafe class DatevImportControlImp : ImportControl, IDisposable
	{
    /// <summary>
    /// Set once in the constructor and never replaced; a null parent makes the first forwarded call
    /// throw a NullReferenceException.
    /// </summary>
    IImportCallback m_parentCallback;

    //desktop versions settings:
    uint   m_FPos; //for bar-gauge
    /// <summary>
    /// Starts as an empty string and is not assigned again in this class.
    /// </summary>
    string m_FileName;

    unsafe public DatevImportControlImp(IImportCallback parentCallback)
    {
      m_parentCallback = parentCallback;
      m_FPos = 0;
      m_FileName = "";
	  }

    private void DESTRUCTOR()
	  {
	  }
    //
    // Methoden-Redirects für die DatevImport-Instanz:
    // Die Instanz hat keine Referenz auf mich.
    //
    #region ImportControl-Implementierung

    public override void Protocol(String protocol)
    { Callback().Protocol(protocol); GC.KeepAlive(this); }

    /// <summary>
    /// Passes nCase through unchanged; the parent uses it as the debug case of its protocol output.
    /// </summary>
    public override void ProtocolDebug(String protocol, int nCase)
    { Callback().ProtocolDebug(protocol, nCase); GC.KeepAlive(this); }

    /// <summary>
    /// The parent stores projektnummer and jahr here, which ProjectNr and Jahr later read back
    /// through this control.
    /// </summary>
    public override bool CheckCreateMandantenProjekt(String mandantennummer, int projektnummer, int jahr, int type)
    { bool bRet = Callback().CheckCreateMandantenProjekt(mandantennummer, projektnummer, jahr, type); GC.KeepAlive(this); return bRet; }

    public override bool CloseMandantenProjekt()
    { bool bRet = Callback().CloseMandantenProjekt(); GC.KeepAlive(this); return bRet; }

    public override bool ImportStamm(StammFieldInfo fi, String value, String ID1, uint ID2, uint ID3, uint extraToken)
    { bool bRet = Callback().ImportStamm(fi, value, ID1, ID2, ID3, extraToken); GC.KeepAlive(this); return bRet; }

    public override DELETEPROJECTVJALL DeleteProjectVJAll()
    { DELETEPROJECTVJALL rc = Callback().DeleteProjectVJAll(); GC.KeepAlive(this); return rc; }

    /// <summary>
    /// Lets the parent reset its counter, result and flags at the start of a run.
    /// </summary>
    public override bool OnBegin(bool bIsExport)
    { bool bRet = Callback().OnBegin(bIsExport); GC.KeepAlive(this); return bRet; }

    public override bool OnEnd(long Result)
    { bool bRet = Callback().OnEnd(Result); GC.KeepAlive(this); return bRet; }

    public override bool StepIt()
    { bool bRet = Callback().StepIt(); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// Returns false once the parent has recorded an abort, whatever b is.
    /// </summary>
    public override bool GoOn(bool b)
    { bool bRet = Callback().GoOn(b); GC.KeepAlive(this); return bRet; }

    public override bool GoOn()
    { bool bRet = Callback().GoOn(); GC.KeepAlive(this); return bRet; }

    public override bool Stop()
    { bool bRet = Callback().Stop(); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// The count is the parent's, advanced by StepIt and StepTo.
    /// </summary>
    public override uint GetCount()
    { uint iRet = Callback().GetCount(); GC.KeepAlive(this); return iRet; }

    public override bool IsAborted()
    { bool bRet = Callback().IsAborted(); GC.KeepAlive(this); return bRet; }

    public override bool IsEnded()
    { bool bRet = Callback().IsEnded(); GC.KeepAlive(this); return bRet; }

    public override bool IsDebug_Filltest()
    { bool bRet = Callback().IsDebug_Filltest(); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// The parent answers from the runtime variables, so option lookups end in
    /// DatevImportFO.GetRuntimeVariabale.
    /// </summary>
    public override bool GetOption(string key, ref string value)
    { bool bRet = Callback().GetOption(key, ref value); GC.KeepAlive(this); return bRet; }

    public override bool IsChangeMandantenNr()
    { bool bRet = Callback().IsChangeMandantenNr(); GC.KeepAlive(this); return bRet; }

    public override bool AutoRename()
    { bool auto = Callback().AutoRename(); GC.KeepAlive(this); return auto; }

    public override void AutoRename(bool val)
    { Callback().AutoRename(val); GC.KeepAlive(this); }

    public override uint AutoStep()
    { uint iNr = Callback().AutoStep(); GC.KeepAlive(this); return iNr; }

    public override void AutoStep(uint val)
    { Callback().AutoStep(val); GC.KeepAlive(this); }

    public override uint AutoNr()
    { uint iNr = Callback().AutoNr(); GC.KeepAlive(this); return iNr; }

    public override void AutoNr(uint val)
    { Callback().AutoNr(val); GC.KeepAlive(this); }
   
    /// <summary>
    /// The parent converts the percentage using the maximum passed earlier to SetMaxCount.
    /// </summary>
    public override bool StepTo(int lPercent)
    { bool bRet = Callback().StepTo(lPercent); GC.KeepAlive(this); return bRet; }

    public override bool SetCurrentMandantInfo(string pszInfo, string nummer)
    { bool bRet = Callback().SetCurrentMandantInfo(pszInfo, nummer); GC.KeepAlive(this); return bRet; }

    public override bool SetCurrentProjectInfo(string pszInfo)
    { bool bRet = Callback().SetCurrentProjectInfo(pszInfo); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// The parent records pszInfo as its current file name; this control's own GetCurrentFile does
    /// not see it.
    /// </summary>
    public override bool SetCurrentDateiInfo(string pszInfo, bool exportFile)
    { bool bRet = Callback().SetCurrentDateiInfo(pszInfo, exportFile); GC.KeepAlive(this); return bRet; }

    public override bool SetMaxCount(int MaxFiles)
    { bool bRet = Callback().SetMaxCount(MaxFiles); GC.KeepAlive(this); return bRet; }

    public override bool SetAkteInfo(AkteInfo akteInfo)
    { bool bRet = Callback().SetAkteInfo(akteInfo); GC.KeepAlive(this); return bRet; }

    public override bool SetExcelInfo(ExcelInfo excelInfo)
    { bool bRet = Callback().SetExcelInfo(excelInfo); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// stammdatenInfo is passed by ref, so the parent may change it; the shown parent leaves it as
    /// is and returns true.
    /// </summary>
    public override bool SetStammdatenInfo(ref StammdatenInfo stammdatenInfo)
    { bool bRet = Callback().SetStammdatenInfo(ref stammdatenInfo); GC.KeepAlive(this); return bRet; }


    /*Control Querry    */
    /*******************/

    public override bool CheckDeleteProject()
    { bool bRet = Callback().CheckDeleteProject(); GC.KeepAlive(this); return bRet; }

    /// <summary>
    /// Returns this control itself without consulting the parent.
    /// </summary>
    public override ImportControl ImpCtrl()
    { return this; }

    public override uint Jahr()
    { uint iRet = Callback().Jahr(); GC.KeepAlive(this); return iRet; }

    public override bool IsDeleteProjectVJ()
    { bool bRet = Callback().IsDeleteProjectVJ(); GC.KeepAlive(this); return bRet; }

    public override int ProjectNr()
    { int iRet = Callback().ProjectNr(); GC.KeepAlive(this); return iRet; }

    /// <summary>
    /// The result recorded by the parent's OnEnd, or 0 after OnBegin.
    /// </summary>
    public override long GetResult()
    { long iRet = Callback().GetResult(); GC.KeepAlive(this); return iRet; }

    /// <summary>
    /// Answered from the local field rather than the parent, so it returns the empty string set in
    /// the constructor.
    /// </summary>
    public override string GetCurrentFile()
    { return m_FileName; }

    /// <summary>
    /// Routes back into the parent's OpenSession, which registers a fresh DatevImportControlImp
    /// with the engine before opening.
    /// </summary>
    public override int OpenSession(ref VersionSession session, String mandantennummer, String modelName, int modelJahr, String user, FormGroup formgroup, String alternativenName, SynchronizationContext context)
    {
      int iRet = Callback().OpenSession(ref session, mandantennummer, modelName, modelJahr, user, formgroup, alternativenName, context);
      GC.KeepAlive(this);
      return iRet;
    }

    public override int CloseSession()
    {
      int iRet = Callback().CloseSession();
      GC.KeepAlive(this);
      return iRet;
    }
    public override int StammdatenEinlesen()
    {
      int iRet = Callback().StammdatenEinlesen();
      GC.KeepAlive(this);
      return iRet;
    }
    public override bool GetRuntimeVariabale(String key, ref string value)
    {
      bool bRet = Callback().GetRuntimeVariabale(key, ref value);
      GC.KeepAlive(this);
      return bRet;
    }
    public override bool gbl_CheckInifile(String cfgFile, ref string cfgPath, ref string cfgFileNameFull)
    {
        bool bRet = Callback().gbl_CheckInifile(cfgFile, ref cfgPath, ref cfgFileNameFull);
        GC.KeepAlive(this);
        return bRet;
    }
    public override int ImportExcel(String Mandantennummer, int Jahr, String DatevFileName)
    {
      int iRet = Callback().ImportExcel(Mandantennummer, Jahr, DatevFileName);
      GC.KeepAlive(this);
        return iRet;
    }
    public override int ExportExcel(String Mandantennummer, String TargetDirectory)
    {
      int iRet = Callback().ExportExcel(Mandantennummer, TargetDirectory);
      GC.KeepAlive(this);
      return iRet;
    }
    public override bool CheckExcel()
    {
      bool bRet = Callback().CheckExcel();
      GC.KeepAlive(this);
      return bRet;
    }


    #endregion

    /// <summary>
    /// Every forwarding override reaches the parent only through this accessor.
    /// </summary>
    protected IImportCallback Callback()
	  { return m_parentCallback; }

    /// <summary>
    /// DESTRUCTOR runs only for explicit disposal; with disposing false nothing happens.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DESTRUCTOR();
      }
    }

    /// <summary>
    /// Sealed, so subclasses change cleanup through Dispose(bool); disposing this control does not
    /// dispose the parent callback.
    /// </summary>
    public sealed override void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
	}
}
