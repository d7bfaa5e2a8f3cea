/*
 * Loads both plugin assemblies into the host once per test run, answering assembly lookups with
 * ones already loaded.
 */
using System;
using System.IO;
using System.Linq;
using AutoCADHost;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Both parts loaded into the host stand-in once, each from its own output folder, as the start command does.
    /// </summary>
    public static class Plugin
    {
        /// <summary>
        /// Four levels above the test output folder.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public static readonly string Dir001 = Path.Combine(Root, "001_LANLEFEN", "bin", "Debug", "net48");
        public static readonly string Dir002 = Path.Combine(Root, "002_GlobalFunction", "bin", "Debug", "net48");
        static bool loaded;

        public static void Load()
        {
            if (loaded) return;
            // Set before loading, so a load that throws is not retried by later calls.
            loaded = true;
            // Matches by simple name only (text before the first comma), ignoring version; returns
            // null when no loaded assembly matches.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == e.Name.Split(',')[0]);
            Host.Load(Path.Combine(Dir001, "LANLEFEN.dll"));
            Host.Load(Path.Combine(Dir002, "GlobalFunction.dll"));
        }
    }
}
