/*
 * Drives the revision-history dialog through the RetriveData and UpdateData commands on a drawing
 * built by KeyPlan, whose paper space holds title texts and revision rows on one layer. Each test
 * queues a handler with Ui.Answer before running the command, so the handler sees the open form,
 * edits its text boxes and grid, and invokes its button handlers directly. Shown reads what the
 * form displays, and Sheet reads back what the commands left in paper space, so a test can compare
 * the drawing before and after the dialog. Message boxes raised along the way are collected in
 * Ui.Boxes and checked at the end.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    public class RevisionHistoryTests
    {
        /// <summary>
        /// Every text and point the tests create or read is on this layer, and Sheet ignores
        /// anything on other layers.
        /// </summary>
        const string Lay = "DrgRevisionHistory";

        // Layout1 also filed as KeyPlanA0 (or the given name) and, sorting before it, Cover; its paper space holds the title texts and two revision rows
        // at the Layout sheet's positions. Model space is left current, so the commands must switch to paper space themselves.
        static void KeyPlan(string key = "KeyPlanA0")
        {
            Draw.New(Lay);
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
            {
                // The layout dictionary is opened for write because SetAt adds entries; both new
                // keys point at the existing Layout1 object.
                var d = (DBDictionary)tr.GetObject(Draw.Db.LayoutDictionaryId, OpenMode.ForWrite);
                d.SetAt(key, tr.GetObject(d.GetAt("Layout1"), OpenMode.ForWrite));
                d.SetAt("Cover", tr.GetObject(d.GetAt("Layout1"), OpenMode.ForWrite));
                tr.Commit();
            }
            // Setting TILEMODE to 0 makes a layout current while the texts are added, and setting
            // it back to 1 afterwards leaves model space current for the command under test.
            AcApp.SetSystemVariable("TILEMODE", 0);
            Text(1104.3703, 47.9257, 1.5, "DWG-001");
            Text(985, 75, 6.5, "Water Main");
            Text(985, 60, 6.5, "CAR-7");
            Text(1150, 47.9257, 2.5, "S1");
            // Revision rows sit 8 units apart: row A at y 343.3158 and row B at 351.3158, and the
            // update test expects rows C and D at 359.3158 and 367.3158. Each row holds the
            // letter, date and description at fixed x positions.
            Text(983.8714, 343.3158, 1.5, "A"); Text(1004.0237, 343.3158, 1.5, "01/15/2024"); Text(1029.9338, 343.3158, 1.5, "First issue");
            Text(983.8714, 351.3158, 1.5, "B"); Text(1004.0237, 351.3158, 1.5, "02/20/2024"); Text(1029.9338, 351.3158, 1.5, "Valves added");
            AcApp.SetSystemVariable("TILEMODE", 1);
        }

        /// <summary>
        /// The x, y and h given here are exactly what Sheet later prints back, so expected strings
        /// must use the same figures.
        /// </summary>
        static void Text(double x, double y, double h, string s) =>
            Draw.Add(new DBText { Position = new Point3d(x, y, 0), Height = h, TextString = s }, Lay);

        // Every live object of the paper space as "text@x,y/height" or "point@x,y:record", in order.
        static string[] Sheet()
        {
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Draw.Db.BlockTableId, OpenMode.ForRead);
                var ps = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.PaperSpace], OpenMode.ForRead);
                // The cast to Entity assumes every paper-space object is an entity, and anything
                // on the layer that is not a DBText is formatted as a DBPoint with the values
                // Draw.Values reads from it. Objects come out in the block's record order, so the
                // expected arrays also check the order in which the commands append objects.
                return ps.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).Where(o => ((Entity)o).Layer == Lay)
                    .Select(o => o is DBText t ? string.Format(CultureInfo.InvariantCulture, "{0}@{1},{2}/{3}", t.TextString, t.Position.X, t.Position.Y, t.Height)
                        : string.Format(CultureInfo.InvariantCulture, "point@{0},{1}:{2}", ((DBPoint)o).Position.X, ((DBPoint)o).Position.Y,
                            string.Join(",", Draw.Values(o.ObjectId, Lay)))).ToArray();
            }
        }

        /// <summary>
        /// The grid is looked up by its control name on each call, so every helper works on the
        /// form it is passed.
        /// </summary>
        static DataGridView Grid(Form f) => Ui.Find<DataGridView>(f, "dataGridView1");

        // Drawing, project, car and sheet numbers, then the grid's rows.
        static string[] Shown(Form f) =>
            new[] { "txtDwgName", "ProjectNoTxt", "CartextBox", "SheetNotextBox" }.Select(n => Ui.Find<TextBox>(f, n).Text)
                .Concat(Grid(f).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                    .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value)))).ToArray();

        [Fact]
        public void RetriveDataShowsTheTitleAndRevisionRowsOnce()
        {
            KeyPlan();
            string[] shown = null;
            bool second = false;
            // The handler runs while the dialog is open: it records what is shown, queues a second
            // handler and runs RetriveData again, so the second flag only turns true if the
            // command opens another dialog on top of the first.
            Ui.Answer(f =>
            {
                shown = Shown(f);
                Ui.Answer(g => second = true);
                Host.Run("RetriveData\n");
                f.Close();
            });
            Host.Run("RetriveData\n");
            Assert.Equal(new[] { "DWG-001", "Water Main", "CAR-7", "S1", "A|01/15/2024|First issue", "B|02/20/2024|Valves added" }, shown);
            Assert.False(second);
            // TILEMODE still 0 shows the command left paper space current.
            Assert.Equal(0, AcApp.GetSystemVariable("TILEMODE"));
            // No message box is raised on this path.
            Assert.Empty(Ui.Boxes);
        }

        [Fact]
        public void UpdateRewritesTheTextsFromTheDialog()
        {
            KeyPlan();
            // The date is formatted with the invariant culture in the grid's month/day/year
            // pattern, so the comparison does not depend on the machine's locale.
            string today = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), clicked = null;
            bool open = true;
            Ui.Answer(f =>
            {
                var g = Grid(f);
                // Row C is added without a date; clicking its date cell (column 1, row 2) is
                // expected to fill in today's date, which clicked captures before the picker
                // changes it.
                g.Rows.Add("C", null, "Hydrants");
                g.Rows.Add("D", "04/01/2024", "Meters fitted on every service line");   // a fourth revision, with a long description
                g.CurrentCell = g[1, 2];
                Ui.Invoke(f, "dataGridView1_CellClick", new DataGridViewCellEventArgs(1, 2));
                clicked = (string)g[1, 2].Value;
                // The grid is expected to host exactly one DateTimePicker; setting its value and
                // then calling EndEdit commits the picked date to the cell, which Update writes as
                // MM/dd/yyyy text.
                g.Controls.OfType<DateTimePicker>().Single().Value = new DateTime(2024, 3, 5);   // a date picked in the drop-down
                g.EndEdit();
                // ProjectNoTxt holds the second title text, so only that text should change; the
                // other title texts keep their values.
                Ui.Find<TextBox>(f, "ProjectNoTxt").Text = "Water Main 2";
                Ui.Invoke(f, "btnUpdate_Click");
                // Visible is read after the update handler returns, so false means pressing Update
                // closed the dialog.
                open = f.Visible;
            });
            Host.Run("UpdateData\n");
            Assert.Equal(today, clicked);
            Assert.False(open);
            // The expected order is the four revision rows, then a point at row A's position
            // carrying the last revision letter and the drawing number, then the title texts,
            // which now follow the rows. Row C's y of 359.3158 is row B's 351.3158 plus 8.
            Assert.Equal(new[] {
                "A@983.8714,343.3158/1.5", "01/15/2024@1004.0237,343.3158/1.5", "First issue@1029.9338,343.3158/1.5",
                "B@983.8714,351.3158/1.5", "02/20/2024@1004.0237,351.3158/1.5", "Valves added@1029.9338,351.3158/1.5",
                "C@983.8714,359.3158/1.5", "03/05/2024@1004.0237,359.3158/1.5", "Hydrants@1029.9338,359.3158/1.5",
                "D@983.8714,367.3158/1.5", "04/01/2024@1004.0237,367.3158/1.5", "Meters fitted on every service line@1029.9338,367.3158/1.5",
                "point@983.8714,343.3158:RevisionNo|D,DrawingName|DWG-001", "DWG-001@1104.3703,47.9257/1.5",
                "Water Main 2@985,75/6.5", "CAR-7@985,60/6.5", "S1@1150,47.9257/2.5" }, Sheet());

            string[] shown = null;
            Ui.Answer(f => { shown = Shown(f); f.Close(); });
            // Reopening reads the rewritten sheet, so the four rows and the new project text must
            // round-trip through the drawing.
            Host.Run("RetriveData\n");
            Assert.Equal(new[] { "DWG-001", "Water Main 2", "CAR-7", "S1", "A|01/15/2024|First issue", "B|02/20/2024|Valves added", "C|03/05/2024|Hydrants", "D|04/01/2024|Meters fitted on every service line" }, shown);
            Assert.Empty(Ui.Boxes);
        }

        [Fact]
        public void UpdateChecksTheDrawingNumberEmptyCellsAndDates()
        {
            KeyPlan();
            // The snapshot is taken before the dialog opens so after can show that the failed
            // presses left paper space untouched.
            var before = Sheet();
            string[] after = null, errors = null, written = null;
            bool open = false;
            Ui.Answer(f =>
            {
                var g = Grid(f);
                // An empty drawing name is expected to stop the update with a message box.
                Ui.Find<TextBox>(f, "txtDwgName").Text = "";
                Ui.Invoke(f, "btnUpdate_Click");
                Ui.Find<TextBox>(f, "txtDwgName").Text = "DWG-001";
                // Blanking row B's description (column 2, row 1) makes the second press fail on a
                // mandatory field: that cell gets an error text and a message box appears, while
                // the date cell beside it keeps no error.
                g[2, 1].Value = "";
                Ui.Invoke(f, "btnUpdate_Click");
                after = Sheet();
                errors = new[] { g[2, 1].ErrorText, g[1, 1].ErrorText };
                g[2, 1].Value = "Valves added";
                // Row A's date in year-first form is rejected as not MM/DD/YYYY; the third press
                // raises no further message box, since Ui.Boxes holds only the first two messages.
                g[1, 0].Value = "2024-01-15";
                g[0, 1].Value = "A";   // a repeated revision after that error
                g.Rows.Add("C", "03/05/2024", "Hydrants");
                Ui.Invoke(f, "btnUpdate_Click");
                errors = errors.Concat(new[] { g[1, 0].ErrorText }).ToArray();
                written = Sheet();
                open = f.Visible;
                f.Close();
            });
            Host.Run("RetriveData\n");
            Assert.Equal(new[] { "Drawing name should not empty", "Please Enter mandatory fields." }, Ui.Boxes);
            Assert.Equal(before, after);
            Assert.Equal(new[] { "   Field Should not blank", "", "    Enter Date value(MM/DD/YYYY)" }, errors);
            // Row C, the third grid row, lands at 359.3158, which is 343.3158 + 2 × 8.
            Assert.Contains("Hydrants@1029.9338,359.3158/1.5", written);   // each row keeps its own line
            // The dialog is still visible after the third press, with row A's date error shown.
            Assert.True(open);
        }

        [Fact]
        public void AKeyLayoutWithoutLayoutRowsStillOpensTheDialog()
        {
            KeyPlan("KeyPlanA1");   // no rows in the Layout sheet: the drawing number is read at its usual position
            string[] shown = null;
            Ui.Answer(f => { shown = Shown(f); f.Close(); });
            Host.Run("RetriveData\n");
            // Only the drawing number is filled; the project, car and sheet boxes are empty and
            // the grid has no rows.
            Assert.Equal(new[] { "DWG-001", "", "", "" }, shown);
        }

        [Fact]
        public void CancelClosesAndWritesNothing()
        {
            KeyPlan();
            var before = Sheet();
            bool open = true;
            Ui.Answer(f =>
            {
                // This row is added before Cancel and must not reach the drawing: Sheet is
                // compared with the snapshot taken before the dialog opened.
                Grid(f).Rows.Add("C", "03/05/2024", "Hydrants");
                Ui.Invoke(f, "buttonCancel_Click");
                open = f.Visible;
            });
            Host.Run("RetriveData\n");
            Assert.False(open);
            Assert.Equal(before, Sheet());
        }

        [Fact]
        public void NoKeyLayoutGivesTemplateNotFoundAndNoDialog()
        {
            // Without KeyPlan no layout is filed under a KeyPlan name, so the command shows a
            // message instead of the dialog.
            Draw.New(Lay);
            bool shown = false;
            Ui.Answer(f => shown = true);
            Host.Run("RetriveData\n");
            Assert.False(shown);
            Assert.Equal(new[] { "Valvanix Template not found" }, Ui.Boxes);
        }
    }
}
