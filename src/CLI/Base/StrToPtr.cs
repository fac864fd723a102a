namespace Dorrinex.CLI.Base
{
  /// <summary>
  /// A native, zero-terminated ANSI copy of one string. It stays valid until the object is
  /// disposed or finalized.
  /// </summary>
  unsafe class StrToPtr : StringConvertBase
  {
    private readonly sbyte* m_ptr;

    public StrToPtr(string str)
    {
      m_ptr = ToHGlobal(str);
    }

    public sbyte* toPtr()
    {
      return m_ptr;
    }
  }
}
