/*
 * Holds one process-wide database access object and the configuration its OpenDB returns; Open
 * creates the access object once and calls OpenDB again on later calls while no configuration is
 * held.
 */
using System.Runtime.InteropServices;
using Dorrinex.Connect.Model.FO;

namespace Dorrinex.DatevImportCLI
{
  public class DBHelper
  {
    private static FastObjectsDBAccess m_DB = null;
    private static FastObjectsConfiguration m_DBConf = null;

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Open()
    {
      if (m_DB == null)
      {
        m_DBConf = null;
        m_DB = new FastObjectsDBAccess();
      }
      if (m_DB != null && m_DBConf == null)
      {
        m_DBConf = m_DB.OpenDB();
      }
      return m_DBConf != null;
    }

    public static FastObjectsConfiguration DBConf()
    {
      // Only opens when no access object exists yet, so after an earlier failed OpenDB this
      // returns null without retrying.
      if (m_DB == null)
        Open();
      return m_DBConf;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Close()
    {
      return true;
    }
  }
}
