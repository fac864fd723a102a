/*
 * Abstract base that ties a pair of setup and teardown routines to object lifetime: the
 * constructor runs InternalInit, and InternalCleanUp runs from either the finalizer or Dispose.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;

using Dorrinex.swigtest;
using Dorrinex.CLI.Base;

namespace Dorrinex.CLI.Base 
{
	using Dorrinex.Business.Steuern.DatevImport;
	using Dorrinex.Business.Steuern.DatevImport.Integration;
	using Dorrinex.Business.Steuern.DatevImport.TransBase;
	using Dorrinex.Connect.Model.FO;
	using Dorrinex.ModelSystem.Common.Core;
	using Dorrinex.ModelSystem.Runtime.Core;

  [DebuggerStepThrough()]
  abstract unsafe partial class StringConvertBase : IDisposable
  {
    protected std.ad* m_vec_hglobal;
    protected std.ad* m_vec_bstr;

    [DebuggerStepThrough()]
    protected StringConvertBase()
    {
      InternalInit();
    }
    [DebuggerStepThrough()]
    ~StringConvertBase()
    {
      InternalCleanUp();
    }
    public void Dispose()
    {
      Dispose(true/*free managed*/);
      // After an explicit Dispose the finalizer is suppressed, so InternalCleanUp does not run a
      // second time when the object is collected.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      // Both branches run the same cleanup.
      if (disposing)
      {
        InternalCleanUp();
      }
      else 
      {
        InternalCleanUp();
      }
    }
  }
}
