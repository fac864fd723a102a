using System;
using System.Runtime.InteropServices;

using Dorrinex.swigtest;

namespace Dorrinex.CLI.Base
{
  /// <summary>
  /// Keeps the native copies of strings in two native vectors, HGLOBALs and BSTRs, and frees them
  /// all in InternalCleanUp; a second cleanup finds the vectors gone and frees nothing.
  /// </summary>
  abstract unsafe partial class StringConvertBase
  {
    private void InternalInit()
    {
      m_vec_hglobal = NewVector();
      m_vec_bstr = NewVector();
    }

    private void InternalCleanUp()
    {
      FreeVector(ref m_vec_hglobal, Marshal.FreeHGlobal);
      FreeVector(ref m_vec_bstr, Marshal.FreeBSTR);
    }

    /// <summary>
    /// A native ANSI copy of the string, valid until this object is cleaned up.
    /// </summary>
    protected sbyte* ToHGlobal(string str)
    {
      IntPtr copy = Marshal.StringToHGlobalAnsi(str);
      Append(m_vec_hglobal, copy);
      return (sbyte*)copy;
    }

    private static std.ad* NewVector()
    {
      std.ad* vec = (std.ad*)Marshal.AllocHGlobal(sizeof(std.ad));
      *vec = new std.ad();
      return vec;
    }

    private static void Append(std.ad* vec, IntPtr item)
    {
      if (vec->Count == vec->Capacity)
      {
        vec->Capacity = vec->Capacity == 0 ? 4 : vec->Capacity * 2;
        IntPtr size = (IntPtr)(vec->Capacity * sizeof(IntPtr));
        vec->Items = (IntPtr*)(vec->Items == null ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal((IntPtr)vec->Items, size));
      }
      vec->Items[vec->Count++] = item;
    }

    private static void FreeVector(ref std.ad* vec, Action<IntPtr> free)
    {
      if (vec == null)
        return;
      for (int i = 0; i < vec->Count; i++)
        free(vec->Items[i]);
      if (vec->Items != null)
        Marshal.FreeHGlobal((IntPtr)vec->Items);
      Marshal.FreeHGlobal((IntPtr)vec);
      vec = null;
    }
  }
}
