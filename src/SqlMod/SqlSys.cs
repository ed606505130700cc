/*
 * Lists the Windows services whose names contain "mssql$" and wraps each one as an InstanceSql
 * inside a ResErr result. If enumeration throws, the exception message is returned in Err instead.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceProcess;

namespace refSql.SqlMod
{
  public class SqlSys
  {
    /// <summary>
    /// Case-insensitive match on the service name.
    /// </summary>
    static Func<ServiceController, bool> isSqlInstance = x => x.ServiceName.ToLower().Contains("mssql$");
    public static ResErr<List<InstanceSql>> GetListInstanceData()
    {
      try
      {
        List<System.ServiceProcess.ServiceController> services = System.ServiceProcess.ServiceController.GetServices().ToList();
        var instances = services.Where(isSqlInstance).ToList();

        ResErr<List<InstanceSql>> ret = new ResErr<List<InstanceSql>>();
        ret.Ti = new List<InstanceSql>();

        foreach (System.ServiceProcess.ServiceController instance in instances)
        {
          if (instance.ServiceName.Length > 6)
          {
            // Drops the first six characters, the length of "MSSQL$", e.g. "MSSQL$SQLEXPRESS"
            // gives Name "SQLEXPRESS"; the length check skips names with nothing after that
            // prefix.
            string name = instance.ServiceName.Substring(6, instance.ServiceName.Length - 6);
            ret.Ti.Add(new InstanceSql { Name = name, DisplayName = instance.DisplayName, ServiceName = instance.ServiceName, Status = instance.Status });
          }
        }

        return ret;
      }
      catch (Exception ex)
      {
        return new ResErr<List<InstanceSql>> { Err = ex.Message };
      }
    }
  }
}
