/*
 * Checks what loading the plug-in and opening a drawing produce: the feature schema in the named
 * objects dictionary, the configured layers and linetypes, the palette, the log file and the
 * toolbar built by the SyroRioBar command. The constructor loads the plug-in before each test, and
 * Draw.New opens the drawing that triggers the startup work. Toolbar bitmaps depend on static
 * counters in Commands, so Fresh sets them to a new drawing's values around a test and restores
 * them afterwards. Schema flattens the feature dictionaries into one comparable string, and
 * AssertConfiguredLayers compares the layer table against the expected layer properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using AutoCADHost;
using LANLEFEN;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    public class StartupTests
    {
        /// <summary>
        /// xUnit calls the constructor for every test, so each test starts with the plug-in loaded.
        /// </summary>
        public StartupTests() { Plugin.Load(); }

        /// <summary>
        /// The layer names the configuration workbook is expected to define, in the order
        /// AssertConfiguredLayers compares them.
        /// </summary>
        static readonly string[] Configured = { "WATER_PIPE", "VALVE", "SERVICE_AREA" };

        /// <summary>
        /// Toolbars are reached through the COM application object's first menu group; Toolbar then
        /// looks up the plug-in's toolbar by name.
        /// </summary>
        static AcadToolbars Toolbars() => ((AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).MenuGroups.Item(0).Toolbars;
        public static AcadToolbar Toolbar() => Toolbars().Item("SyroRioBars");

        public static string Bitmap(string button)
        {
            // GetBitmaps returns the small and large bitmap paths, and only the small one is kept.
            Toolbar().Item(button).GetBitmaps(out string small, out _);
            return small;
        }

        /// <summary>Runs body with the toolbar counters of a drawing just started (bulb On, flag Red); the shared counters and toolbar are put back after.</summary>
        internal static void Fresh(Action body)
        {
            // Both counters are saved and then set to 1, the state the toolbar test expects to
            // show as Bulb_On and GIS_RedFlag.
            int v = Commands.val, f = Commands.Fval;
            Commands.val = Commands.Fval = 1;
            // The finally block restores the counters and rebuilds the toolbar even when an
            // assertion in body throws, so later tests do not see a toolbar built from this test's
            // values.
            try { body(); }
            finally { Commands.val = v; Commands.Fval = f; clsToolBar.SyroRiobars(); }
        }

        // ESRI_FEATURES as text: per layer its FeatureType, FeatureQuery and each field's code/type/value.
        static string Schema()
        {
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
            {
                // Dict opens a named entry as a subdictionary; Rec joins an Xrecord's values as
                // code/type/value, e.g. "1/String/Polygon", so a change in a value's .NET type
                // shows as well as a change in its content.
                DBDictionary Dict(DBDictionary d, string key) => (DBDictionary)tr.GetObject(d.GetAt(key), OpenMode.ForRead);
                string Rec(DBDictionary d, string key) => string.Join(",", ((Xrecord)tr.GetObject(d.GetAt(key), OpenMode.ForRead)).Data.AsArray()
                    .Select(v => v.TypeCode + "/" + v.Value.GetType().Name + "/" + v.Value));
                var fc = Dict((DBDictionary)tr.GetObject(Draw.Db.NamedObjectsDictionaryId, OpenMode.ForRead), "ESRI_FEATURES");
                // Each layer's line lists the layer's own keys, its FeatureType and FeatureQuery
                // records, then every attribute with its record, separated by spaces.
                return string.Join("\n", fc.Cast<DBDictionaryEntry>().Select(e =>
                {
                    var layer = Dict(fc, e.Key);
                    var attrs = Dict(layer, "ESRI_Attributes");
                    return e.Key + " " + string.Join(" ", layer.Cast<DBDictionaryEntry>().Select(x => x.Key)) + ": " + Rec(layer, "FeatureType") + " " + Rec(layer, "FeatureQuery")
                        + " | " + string.Join(" ", attrs.Cast<DBDictionaryEntry>().Select(a => a.Key + "=" + Rec(attrs, a.Key)));
                }));
            }
        }

        [Fact]
        public void OpeningADrawingWritesTheSchemaAndSyroRioBarReplacesIt()
        {
            Draw.New();
            Assert.Empty(Ui.Boxes);
            // The layers are expected in alphabetical key order, SERVICE_AREA, VALVE, WATER_PIPE,
            // not in the order of Configured, and each attribute holds an empty or zero default.
            string expected = string.Join("\n",
                "SERVICE_AREA ESRI_Attributes FeatureQuery FeatureType: 1/String/Polygon 8/String/SERVICE_AREA | AREA_SQM=40/Double/0 NAME=1/String/ SUBMISSIONTYPE=90/Int32/0",
                "VALVE ESRI_Attributes FeatureQuery FeatureType: 1/String/Point 8/String/VALVE | ANGLE=40/Double/0 INSTALLDATE=1/String/ SIZE_MM=90/Int32/0 SUBMISSIONTYPE=90/Int32/0 SUBTYPECD=90/Int32/0",
                "WATER_PIPE ESRI_Attributes FeatureQuery FeatureType: 1/String/Polyline 8/String/WATER_PIPE | DEPTH_M=40/Double/0 DIAMETER_MM=90/Int32/0 INSTALLDATE=1/String/ MATERIAL=1/String/ STATUSINDICATOR=1/String/ SUBMISSIONTYPE=90/Int32/0 SUBTYPECD=90/Int32/0");
            Assert.Equal(expected, Schema());
            // Running the command must leave the schema exactly as opening the drawing wrote it.
            Host.Run("SyroRioBar\n");
            Assert.Equal(expected, Schema());
        }

        [Fact]
        public void SyroRioBarBuildsOneDockedToolbarWhoseButtonsSendTheirMacros() => Fresh(() =>
        {
            Draw.New();
            // SECURELOAD is set beforehand so the test can check the command leaves this value as
            // it found it.
            AcApp.SetSystemVariable("SECURELOAD", 2);
            Host.Run("SyroRioBar\n");
            Assert.Equal(2, Convert.ToInt32(AcApp.GetSystemVariable("SECURELOAD")));
            // Counting matches among the first nine toolbars checks that the command did not add a
            // second copy of its toolbar.
            Assert.Equal(1, Enumerable.Range(0, 9).Count(i => Toolbars().Item(i)?.Name == "SyroRioBars"));
            var bar = Toolbar();
            Assert.Equal(Autodesk.AutoCAD.Interop.Common.AcToolbarDockStatus.acToolbarDockTop, bar.DockStatus);
            var items = Enumerable.Range(0, bar.Count).Select(i => bar.Item(i)).ToList();
            // Each button is compared as name|help string|macro|bitmap file name without
            // extension; each macro ends with a space, which in a macro acts as Enter.
            Assert.Equal(new[] {
                "Load VALVANIX CAD data capture tools|Load VALVANIX CAD data capture tools|LoadTools |Load",
                "Non-ValvanixLayersOnOff|Turn ON OFF Non-GIS layers|NonLayOnOff |GIS_RedFlag",
                "ValvanixLayersOnOff|Turn ON OFF VALVANIX GIS layers|LayOnOff |Bulb_On",
                "Edit Attributes|Edit Selected Entity Attributes|EditXrec |AttributeEdit",
                "Data transfer|Transfer Attributes within same subtype|DataTrans |DataTransfor",
                "Break Linear|Break Lines without losing attributes|BrkXrec |LinearBreak",
                "Zoom to Handle|Enter Handle and Navigate to entity|Z2H |ZoomHandle",
                "EnterLayoutInformation|Update DRG No & Revision History |RetriveData |Layout" },
                items.Select(b => b.Name + "|" + b.HelpString + "|" + b.Macro + "|" + Path.GetFileNameWithoutExtension(Bitmap(b.Name))));
            // Every button's bitmap is expected in the temp folder under the file name the toolbar
            // reports.
            Assert.All(items, b => Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), Path.GetFileName(Bitmap(b.Name))))));
            // All eight are on the screen, side by side, each showing its name beside its bitmap, none in an overflow.
            var window = Ui.Window("SyroRioBars");
            var strip = window.Controls.OfType<ToolStrip>().Single();
            Assert.True(Screen.PrimaryScreen.WorkingArea.Contains(window.Bounds));
            // Placement Main means the button is on the strip rather than in its overflow menu,
            // and its Bounds must lie inside the strip's client area; the button text is the
            // failure message.
            Assert.All(strip.Items.Cast<ToolStripItem>(), b => Assert.True(b.Placement == ToolStripItemPlacement.Main && b.Visible
                && b.DisplayStyle == ToolStripItemDisplayStyle.ImageAndText && strip.ClientRectangle.Contains(b.Bounds), b.Text));

            // The click is expected to queue the button's macro; Host.Run with an empty string
            // returns the command-line output, where Z2H must appear, and the window that command
            // opens is closed afterwards.
            Ui.Click("SyroRioBars", "Zoom to Handle");
            Assert.Contains("Command: Z2H", Host.Run(""));
            Ui.Window("Navigate to Feature").Close();
        });

        [Fact]
        public void OpeningADrawingLoadsTheLinetypesAndCreatesTheConfiguredLayers()
        {
            Draw.New();
            // acad.lin is read from the host assembly's folder; each line starting with an
            // asterisk begins a linetype definition, and its name is the text between the asterisk
            // and the first comma.
            string lin = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "acad.lin");
            var names = File.ReadAllLines(lin).Where(l => l.StartsWith("*")).Select(l => l.Substring(1).Split(',')[0].Trim());
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
            {
                var lt = (LinetypeTable)tr.GetObject(Draw.Db.LinetypeTableId, OpenMode.ForRead);
                // Each name is the failure message, so a missing linetype is named in the output.
                Assert.All(names, n => Assert.True(lt.Has(n), n));
                AssertConfiguredLayers(Draw.Db, tr);
            }
        }

        /// <summary>The database holds every configured layer with the workbook's colour, linetype and lineweight.</summary>
        internal static void AssertConfiguredLayers(Database db, Transaction tr)
        {
            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            // Where(layers.Has) drops a missing layer instead of throwing, so it shows up as a
            // shorter sequence; each layer is written as name, colour index, linetype name and
            // LineWeight enum name.
            Assert.Equal(new[] { "WATER_PIPE 5 Continuous LineWeight050", "VALVE 1 Continuous LineWeight025", "SERVICE_AREA 4 DASHED LineWeight030" },
                Configured.Where(layers.Has).Select(n => (LayerTableRecord)tr.GetObject(layers[n], OpenMode.ForRead)).Select(l => l.Name + " "
                    + l.Color.ColorIndex + " " + ((LinetypeTableRecord)tr.GetObject(l.LinetypeObjectId, OpenMode.ForRead)).Name + " " + l.LineWeight));
        }

        [Fact]
        public void ThePaletteShowsOnceWithTheStagesAndLoadToolsShowsItAgain()
        {
            Draw.New();
            Assert.True(Ui.Window("TEST_Valvanix").Visible);
            var stages = Ui.Find<ComboBox>(Ui.Window("TEST_Valvanix"), "combLfCycle");
            Assert.Equal(new[] { "Proposed", "As_Built" }, stages.Items.Cast<string>());
            // The palette set is kept so the test can check that LoadTools shows the same instance
            // again.
            var set = Commands.mainPalette;
            set.Visible = false;
            Host.Run("LoadTools\n");
            Assert.Same(set, Commands.mainPalette);
            Assert.True(Ui.Window("TEST_Valvanix").Visible);
        }

        [Fact]
        public void ValvanixWritesItsStepsToTheDailyLog()
        {
            Draw.New();
            // DateTime.Today is at midnight, so the hh_mm part of the name is always 12_00 and
            // only the date part varies.
            string log = @"C:\VALVANIX_ADDIN_Logs\Log-" + DateTime.Today.ToString("MM-dd-yyyy_hh_mm") + ".txt";
            // An old log is deleted first so the text read afterwards comes from this run only.
            if (File.Exists(log)) File.Delete(log);
            Host.Run("Valvanix\n");
            Assert.Contains("Finish mainPalette", File.ReadAllText(log));
        }

        [Fact]
        public void AWorkbookThatCannotBeOpenedGivesItsMessageAndNoLayers()
        {
            Draw.New();   // the palette and the tables read once per process come from the good workbook
            string xlsx = Path.Combine(Plugin.Dir001, "Configuration", "VALVANIX_CADTemplate_Configuration.xlsx");
            // The real workbook is moved aside and replaced by a plain text file, so the second
            // Draw.New cannot open it; the finally block deletes that file and moves the original
            // back even if an assertion fails.
            File.Move(xlsx, xlsx + ".bak");
            try
            {
                File.WriteAllText(xlsx, "not a workbook");
                Draw.New();
                Assert.NotEmpty(Ui.Boxes);
                // Every message box carries the toolbar caption and names the workbook file, and
                // only layer 0 remains, so no configured layer was created.
                Assert.All(Ui.Captions, c => Assert.Equal("VALVANIX Toolbar", c));
                Assert.All(Ui.Boxes, b => Assert.Contains("VALVANIX_CADTemplate_Configuration.xlsx", b));
                using (var tr = Draw.Db.TransactionManager.StartTransaction())
                    Assert.Equal(new[] { "0" }, ((LayerTable)tr.GetObject(Draw.Db.LayerTableId, OpenMode.ForRead)).Cast<ObjectId>()
                        .Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name));
            }
            finally
            {
                File.Delete(xlsx);
                File.Move(xlsx + ".bak", xlsx);
            }
        }
    }
}
