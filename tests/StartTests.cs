using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>The drawing in tests/data: layers WATER_PIPE and VALVE, a pipe with a WATER_PIPE record, a VALVE_GATE insert.</summary>
        public static string CopyOfStartDrawing()
        {
            string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string dwg = Path.Combine(dir, "start.dwg");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "start.dwg"), dwg);
            return dwg;
        }

        // The README's start command, typed input on standard input; returns what the host wrote.
        static string Start(string dwg, string input)
        {
            string Q(string s) => "\"" + s + "\"";
            var psi = new ProcessStartInfo("mono", string.Join(" ", Q(Path.Combine(Plugin.Root, "stubs", "AutoCAD", "bin", "Debug", "net48", "AutoCAD.exe")),
                Q(Path.Combine(Plugin.Dir001, "LANLEFEN.dll")), Q(Path.Combine(Plugin.Dir002, "GlobalFunction.dll")), Q(dwg)))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(dwg) };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(input);
                p.StandardInput.Close();   // the end of the input ends the host
                if (!p.WaitForExit(120000)) p.Kill();
                Assert.True(p.HasExited && p.ExitCode == 0, "host did not end: " + output.Result);
                return output.Result;
            }
        }

        [Fact]
        public void HostOpensTheDrawingRunsTypedLoadToolsAndQsaveKeepsEveryObject()
        {
            string dwg = CopyOfStartDrawing();
            var before = File.ReadAllLines(dwg);

            // Opening creates the missing layers; LoadTools then finds them all.
            Assert.Equal("\r CreateLayers.....:\nCommand: LOADTOOLS\nCommand: QSAVE\n", Start(dwg, "LoadTools\nQSAVE\n"));

            // Every object comes back with its handle and fields; only the layer table (SERVICE_AREA added), the linetype
            // table (acad.lin loaded) and the named objects dictionary (ESRI_FEATURES added) changed, as LoadTool does.
            var after = File.ReadAllLines(dwg);
            Assert.Empty(before.Skip(2).Where(l => !l.StartsWith("2\t") && !l.StartsWith("4\t") && !l.StartsWith("5\t")).Except(after));
            var db = new Database(false, true);
            db.ReadDwgFile(dwg, FileShare.ReadWrite, true, "");
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                var features = (DBDictionary)tr.GetObject(nod.GetAt("ESRI_FEATURES"), OpenMode.ForRead);
                Assert.True(features.Contains("WATER_PIPE") && features.Contains("VALVE") && features.Contains("SERVICE_AREA"));
                Assert.True(((LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead)).Has("DASHED"));
                StartupTests.AssertConfiguredLayers(db, tr);
                var pipe = (Polyline)tr.GetObject(db.GetObjectId(false, new Handle(0x13), 0), OpenMode.ForRead);
                var rec = (Xrecord)tr.GetObject(((DBDictionary)tr.GetObject(pipe.ExtensionDictionary, OpenMode.ForRead)).GetAt("WATER_PIPE"), OpenMode.ForRead);
                Assert.Equal("DIAMETER_MM|150", rec.Data.AsArray()[2].Value);
                Assert.Equal("VALVE_GATE", ((BlockReference)tr.GetObject(db.GetObjectId(false, new Handle(0x14), 0), OpenMode.ForRead)).Name);
            }
        }
    }
}
