/*
 * Reports total CPU load against a threshold scaled down by the machine's core count; both the
 * core count and the threshold are cached in static fields after the first call. GetCpuExceed
 * combines the two into a CpuExceed, whose IsExceeded compares them.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace refSql {
    public class UsageCpu {
        /// <summary>
        /// Read only on the first GetMaxPercentCore call; later changes have no effect once that
        /// result is cached.
        /// </summary>
        public static int MaxPercent = 70;
        /// <summary>
        /// Reused across calls, so each NextValue measures load since the previous call; the first
        /// reading from a new counter is 0.
        /// </summary>
        static PerformanceCounter _cpuCounter;

        public static CpuExceed GetCpuExceed() {
            return new CpuExceed {
                CpuUsage = GetCpuUsage(),
                MaxPercent = GetMaxPercentCore()
            };
        }

        static int _maxPercentCore = -1;
        public static int GetMaxPercentCore() {
            if(_maxPercentCore != -1) return _maxPercentCore;

            int coreCount = GetCoreCount();
            if(coreCount <= 0) coreCount = 1;

            int maxPercent = MaxPercent;
            if(maxPercent <= 0 || maxPercent > 100) maxPercent = 70;

            // Integer arithmetic, e.g. 4 cores and 70 give 100/4=25, then 25*70/100=17, and 1 core
            // gives 70. More than 100 cores gives 0, which falls back to 70.
            _maxPercentCore = 100 / coreCount * maxPercent / 100;
            if(_maxPercentCore <= 0 || _maxPercentCore >= 100) _maxPercentCore = 70;
            return _maxPercentCore;
        }

        static int _coreCount = -1;
        public static int GetCoreCount() {
            if(_coreCount == -1) {
                try {
                    int coreCount = 0;
                    using(var mos = new ManagementObjectSearcher("Select * from Win32_Processor"))
                    using(var items = mos.Get())
                    foreach(ManagementBaseObject item in items) {
                        // Sums NumberOfCores over every processor entry, so two sockets with 8
                        // cores each count as 16; any failure counts as one core.
                        coreCount += int.Parse(item["NumberOfCores"].ToString());
                    }
                    _coreCount = coreCount;

                    if(_coreCount <= 0) _coreCount = 1;
                } catch(Exception e1) {
                    _coreCount = 1;
                    LogException.AddLog(e1.Message, new System.Diagnostics.StackFrame());
                }

            }

            return _coreCount;
        }

        public static int GetCpuUsage() {
            if(_cpuCounter == null) _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");

            float value = _cpuCounter.NextValue();

            // Rounds to the nearest whole percent, e.g. 42.6 becomes 43.
            short usage = Convert.ToInt16(value);
            return usage;
        }
    }

    public class CpuExceed {
        public int CpuUsage = 0;
        public int MaxPercent = 0;
        public bool IsExceeded {
            get {
                // Strictly greater, so usage equal to the limit does not count as exceeded.
                return CpuUsage > MaxPercent;
            }
        }
    }
}
