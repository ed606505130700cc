using System;
using System.IO;

// One test at a time: every log write of the library rewrites the whole log file.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace refSql.Tests
{
    /// <summary>
    /// Points the library's log at a writable file before any test runs.
    /// </summary>
    static class LogSetup
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "refSqlTests");

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Folder);
            new LogException(Path.Combine(Folder, "log.txt"));
        }

        /// <summary>
        /// A new empty scratch folder for one test.
        /// </summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Folder, name + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
