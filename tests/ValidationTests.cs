/*
 * Runs the checks on the palette's validation tab against small drawings of pipes, valves and
 * service areas, and reads back the text report each run writes. Validate saves the drawing to a
 * fresh folder, ticks the named checks, presses Validate, runs the queued save and returns the
 * report lines after confirming a matching PDF holds the same text. Errors cuts the error lines
 * out of a report, and AssertTotals checks the footer's feature count and error percentage. The
 * constructor opens a new drawing for every test, so each one starts from an empty database.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using LANLEFEN;
using UglyToad.PdfPig;
using Xunit;

namespace Tests
{
    /// <summary>The palette's Validations tab: each check through its Validate button, on a drawing saved as Area1.dwg.</summary>
    public class ValidationTests
    {
        const string Pipe = "WATER_PIPE", Valve = "VALVE";
        /// <summary>
        /// A record with these values passes Invalid Features: a diameter of 150 is not below the
        /// 50 mm limit that the thin pipe's 40 fails.
        /// </summary>
        static readonly string[] Good = { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|150" };

        public ValidationTests() { Draw.New(); }

        /// <summary>
        /// The point's id is returned so its handle can be matched in the error lines.
        /// </summary>
        static ObjectId Point(double x, double y) => Draw.Add(new DBPoint { Position = new Point3d(x, y, 0) }, Valve);

        // The palette's last tab, reached as the user opens the palette.
        static Control Tab()
        {
            // The palette command runs on every call, and the validation tab is taken to be the
            // last tab page, holding a single Validationsfrm.
            Host.Run("VALVANIX\n");
            var tabs = Ui.Find<TabControl>(Ui.Window("TEST_Valvanix"), "DewatabControl");
            return tabs.TabPages[tabs.TabCount - 1].Controls.OfType<Validationsfrm>().Single();
        }

        // Saves the drawing as Area1.dwg in a folder of its own, ticks the checks, presses Validate and runs the
        // queued save. Returns the report (null when none is written) after checking its PDF and the save.
        static string[] Validate(params string[] checks)
        {
            // A new GUID-named folder per call keeps reports from earlier runs out of the
            // Directory.GetFiles search.
            string dir = Path.Combine(Path.GetTempPath(), "valid-" + Guid.NewGuid().ToString("N")), dwg = Path.Combine(dir, "Area1.dwg");
            Draw.SaveAs(dwg);
            // The file from SaveAs is deleted so the File.Exists check below passes only if
            // pressing Validate saved the drawing again.
            File.Delete(dwg);
            var tab = Tab();
            var list = Ui.Find<CheckedListBox>(tab, "ValidateChkbox");
            // Every item is set explicitly, ticked only when named in checks, so ticks from a
            // previous call cannot leak in.
            for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, checks.Contains(list.Items[i]));
            Ui.Invoke(tab, "btnValidate_Click");
            // The empty command lets the queued save run before the files are checked.
            Host.Run("");
            Assert.Empty(Ui.Boxes);
            Assert.True(File.Exists(dwg));
            string[] report = null;
            foreach (string txt in Directory.GetFiles(dir, "*.txt"))
            {
                // A single check names the report after itself, e.g. Area1_Zero Length
                // Entities.txt; two or more use All_Validations.
                Assert.Equal("Area1_" + (checks.Length == 1 ? checks[0] : "All_Validations") + ".txt", Path.GetFileName(txt));
                report = File.ReadAllLines(txt);
                // The PDF must share the report's base name, and each trimmed report line must
                // appear in the concatenated page text.
                using (var pdf = PdfDocument.Open(Path.ChangeExtension(txt, ".pdf")))
                {
                    string text = string.Concat(pdf.GetPages().Select(p => p.Text));
                    Assert.All(report, l => Assert.Contains(l.Trim(), text));
                }
            }
            Directory.Delete(dir, true);
            // report stays null when the folder holds no text file, which the nothing-ticked test
            // relies on.
            return report;
        }

        // The lines the checks wrote, between the report's head and its footer.
        static string[] Errors(string[] report) => report.Skip(2).TakeWhile(l => l != " ").ToArray();

        // A single-check report's footer: the features the check looked at, on every layer, and the errors' share of them.
        static void AssertTotals(string[] report, int features, string percent)
        {
            // The labels are padded to line up their colons and each expected string must equal a
            // whole report line, so the spacing must be exact.
            Assert.Contains("Total Features        : " + features, report);
            Assert.Contains("Error Percent         : " + percent + "%", report);
        }

        // A valve and a service area beside the pipes: features on every configured layer.
        static void OtherLayers()
        {
            // The valve and the three-vertex service area add one feature on each other configured
            // layer, so checks that count every layer see more than the pipes.
            Point(500, 500);
            Draw.Pline("SERVICE_AREA", 500, 600, 600, 600, 600, 700);
        }

        [Fact]
        public void ItemsShowTheirHelpAndSelectAllTogglesThemAll()
        {
            var tab = Tab();
            var list = Ui.Find<CheckedListBox>(tab, "ValidateChkbox");
            list.ClearSelected();
            // Selecting an item, without ticking it, is enough to show its help text.
            list.SelectedIndex = list.Items.IndexOf("Zero Length Entities");
            Assert.Equal("Check if linear features having lessthan are equal to 0.01 length.", Ui.Find<TextBox>(tab, "textHelp").Text);
            // The first press ticks all six items and renames the button, and the second clears
            // them and restores the name.
            Ui.Invoke(tab, "btnSAll_Click");
            Assert.Equal(6, list.CheckedItems.Count);
            Assert.Equal("Un Select All", Ui.Find<Button>(tab, "btnSAll").Text);
            Ui.Invoke(tab, "btnSAll_Click");
            Assert.Empty(list.CheckedItems);
            Assert.Equal("Select All", Ui.Find<Button>(tab, "btnSAll").Text);
        }

        [Fact]
        public void ZeroLengthEntities()
        {
            // 0.005 is below the 0.01 limit in the help text, so only this pipe fails; four
            // features are counted (two pipes, the valve, the service area) and 1 of 4 gives 25%.
            var zero = Draw.Pline(Pipe, 0, 0, 0.005, 0);
            Draw.Pline(Pipe, 0, 10, 50, 10);
            OtherLayers();
            var report = Validate("Zero Length Entities");
            AssertTotals(report, 4, "25");
            Assert.Equal(new[] { zero.Handle + " -------> WATER_PIPE entity length should not <= 0" }, Errors(report));
            // The header lines keep the report's own wording and spelling, so they must match
            // exactly.
            Assert.Contains("Validation Execued     : Zero Length Entities", report);
            Assert.Contains("Total Errors Found    : 1", report);
            Assert.Contains("User Name             : " + Environment.UserName, report);
            Assert.Single(report, l => l.StartsWith("Start Time            : "));
            Assert.Single(report, l => l.StartsWith("End Time              : "));
        }

        [Fact]
        public void InvalidFeatures()
        {
            var thin = Draw.Pline(Pipe, 0, 0, 50, 0);
            // Diameter 40 with otherwise valid values isolates the diameter check.
            Draw.Record(thin, Pipe, "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|40");
            Draw.Record(Draw.Pline(Pipe, 0, 10, 50, 10), Pipe, Good);
            OtherLayers();
            var report = Validate("Invalid Features");
            // With one thin pipe of the two counted, the footer shows 50%.
            Assert.Equal(new[] { thin.Handle + " -------> WATER_PIPE Pipe diameter below 50 mm" }, Errors(report));
            AssertTotals(report, 2, "50");   // only WATER_PIPE has checks
        }

        [Fact]
        public void InvalidFeaturesOfACheckWithoutMessageGetTheDefaultMessage()
        {
            string xlsx = Path.Combine(Plugin.Dir001, "Configuration", "VALVANIX_CADTemplate_Configuration.xlsx");
            // The workbook is copied aside first so the finally block can restore it even when an
            // assertion fails.
            File.Copy(xlsx, xlsx + ".bak", true);
            try
            {
                // The workbook is opened through EPPlus with the configuration's password, the
                // cell at row 2, column 3 of the Validations sheet is cleared, and it is saved
                // with the same password.
                using (var book = new OfficeOpenXml.ExcelPackage(new FileInfo(xlsx), Configuration.Instance().Password))
                {
                    book.Workbook.Worksheets["Validations"].Cells[2, 3].Value = null;
                    book.Save(Configuration.Instance().Password);
                }
                var thin = Draw.Pline(Pipe, 0, 0, 50, 0);
                Draw.Record(thin, Pipe, "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|40");
                // With that cell empty the error line falls back to the default text "Invalid
                // features".
                Assert.Equal(new[] { thin.Handle + " -------> WATER_PIPE Invalid features" }, Errors(Validate("Invalid Features")));
            }
            finally { File.Copy(xlsx + ".bak", xlsx, true); File.Delete(xlsx + ".bak"); }
        }

        [Fact]
        public void DuplicateFeatures()
        {
            // a and b share every vertex; the third differs only in its last vertex, so only a and
            // b are reported.
            var a = Draw.Pline(Pipe, 0, 0, 30, 0, 30, 20);
            var b = Draw.Pline(Pipe, 0, 0, 30, 0, 30, 20);
            Draw.Pline(Pipe, 0, 0, 30, 0, 30, 40);
            Draw.Pline(Pipe, 0, 0, 30, 0, 30, 20, 50, 20);   // runs on past a and b: no duplicate of them
            Draw.Add(new Line(new Point3d(0, 0, 0), new Point3d(30, 0, 0)), Pipe);   // a line along their first leg
            OtherLayers();
            var report = Validate("Duplicate Features");
            Assert.Equal(new[] { a.Handle + " -------> WATER_PIPE Duplicated", b.Handle + " -------> WATER_PIPE Duplicated" }, Errors(report));
            // Seven features are counted, five on the pipe layer plus the valve and service area;
            // 2 of 7 gives 28.57%, rounded to two decimals.
            AssertTotals(report, 7, "28.57");
        }

        [Fact]
        public void SelfIntersections()
        {
            // The bow tie's first segment (0,0)-(10,10) crosses its third (10,0)-(0,10) at (5,5),
            // the point in the message; the second polyline is an open U with no crossing.
            var bow = Draw.Pline(Pipe, 0, 0, 10, 10, 10, 0, 0, 10);
            Draw.Pline(Pipe, 20, 0, 20, 10, 30, 10, 30, 0);
            Assert.Equal(new[] { bow.Handle + " -------> WATER_PIPE found with Self-Intersection at [ 5.0000 - 5.0000 - 0.000 ]" },
                Errors(Validate("Self-Intersections")));
        }

        [Fact]
        public void AttributeValidations()
        {
            // bare gets no record at all, empty gets an empty MATERIAL with SUBMISSIONTYPE 2, odd
            // gets a SUBTYPECD of 7, and the fourth pipe has an empty MATERIAL with SUBMISSIONTYPE
            // 1 and is expected to pass.
            var bare = Draw.Pline(Pipe, 0, 0, 50, 0);
            var empty = Draw.Pline(Pipe, 0, 10, 50, 10);
            var odd = Draw.Pline(Pipe, 0, 20, 50, 20);
            // MATERIAL is mandatory As_Built only.
            Draw.Record(empty, Pipe, "SUBTYPECD|1", "SUBMISSIONTYPE|2", "DIAMETER_MM|150", "MATERIAL|");
            Draw.Record(odd, Pipe, "SUBTYPECD|7", "SUBMISSIONTYPE|1", "DIAMETER_MM|150");
            Draw.Record(Draw.Pline(Pipe, 0, 30, 50, 30), Pipe, "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|150", "MATERIAL|");
            // The messages keep their exact spacing; the mandatory-field line has a longer arrow
            // with no space before the layer name.
            Assert.Equal(new[]
            {
                bare.Handle + " -------> WATER_PIPE Attribute table is not attached to the entity",
                empty.Handle + " -------->WATER_PIPE - MATERIAL Should be a mandatery field",
                odd.Handle + " -------> WATER_PIPE Invalid Value found-Attribute doesn't exist in VALVANIX layers",
            }, Errors(Validate("Attribute Validations")));
        }

        [Fact]
        public void OverlapJunctions()
        {
            // Two valves share one position while the third sits 10 units away; three features are
            // counted, not the pipe, so 1 error of 3 gives 33.33%.
            var a = Point(100, 200);
            var b = Point(100, 200);
            Point(100, 210);
            Draw.Pline(Pipe, 0, 0, 30, 0);
            var report = Validate("Overlap Junctions");
            Assert.Equal(new[] { "VALVE of ID " + a.Handle + " is overlaped with  VALVE Of ID " + b.Handle }, Errors(report));
            AssertTotals(report, 3, "33.33");
        }

        [Fact]
        public void SeveralChecksWriteOneReportWithTheirTotal()
        {
            var zero = Draw.Pline(Pipe, 0, 0, 0.005, 0);
            Draw.Record(zero, Pipe, Good);
            var a = Point(100, 200);
            var b = Point(100, 200);
            // The two coincident valves fail both the duplicate and the overlap check, so the
            // total is 2 + 1 + 1 = 4.
            var report = Validate("Duplicate Features", "Zero Length Entities", "Overlap Junctions");
            Assert.Equal(new[]
            {
                a.Handle + " -------> VALVE Duplicated", b.Handle + " -------> VALVE Duplicated",
                zero.Handle + " -------> WATER_PIPE entity length should not <= 0",
                "VALVE of ID " + a.Handle + " is overlaped with  VALVE Of ID " + b.Handle,
            }, Errors(report));
            // The header joins the check names with " & ", after an extra space following the
            // colon.
            Assert.Contains("Validation Execued     :  Duplicate Features & Zero Length Entities & Overlap Junctions", report);
            Assert.Contains("Total Errors Found    : 4", report);
        }

        [Fact]
        public void NothingTickedWritesNoReportButSaves()
        {
            Draw.Pline(Pipe, 0, 0, 0.005, 0);
            // With nothing ticked no text report exists, yet Validate still asserts that the
            // drawing was saved.
            Assert.Null(Validate());
        }
    }
}
