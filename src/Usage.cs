using System;
using System.Diagnostics;
using System.IO;

namespace refSql
{
    /// <summary>
    /// Processor time and memory of this process, for the log line.
    /// </summary>
    public class Usage
    {
        public string CpuMem;

        public Usage()
        {
            var process = Process.GetCurrentProcess();
            CpuMem = string.Format("Cpu: {0} Mem: {1}", process.TotalProcessorTime, process.WorkingSet64.ToSize());
        }
    }

    public static class SysOp
    {
        /// <summary>
        /// Free space of the system drive.
        /// </summary>
        public static string GetTotalFreeSpaceCdesc()
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
            return drive.TotalFreeSpace.ToSize();
        }
    }
}
