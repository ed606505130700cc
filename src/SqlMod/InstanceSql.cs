/*
 * Holds one service's instance name, service and display names, and its ServiceControllerStatus.
 */
using System.ServiceProcess;

namespace refSql.SqlMod
{
  public class InstanceSql
  {
    public string Name = "";
    public string ServiceName = "";
    public string DisplayName = "";
    public ServiceControllerStatus Status { get; set; }
  }
}
