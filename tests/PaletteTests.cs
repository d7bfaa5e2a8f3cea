/*
 * Exercises the feature-capture palette from start to finish: it opens the palette, chooses a
 * submission type, clicks layer or subtype nodes in its trees and answers the attribute form. It
 * then checks the entities drawn or converted, their layers, styles, records and block attributes,
 * and any message boxes. The two Palette helpers return the control in its loaded state, the
 * second one after Update. Click builds a node click that is handed to Host.Run together with the
 * typed input. Submit records what the form showed before it fills and submits it. Form answers
 * are queued with Ui.Answer before the click that raises the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using LANLEFEN;
using Xunit;

namespace Tests
{
    /// <summary>The capture palette (User_SyroRios): Update, line, area and point features, converting a selection.</summary>
    public class PaletteTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the plugin load runs before every test.
        /// </summary>
        public PaletteTests() { Plugin.Load(); }

        /// <summary>The palette as Valvanix shows it, back in its loaded state.</summary>
        static UserControl Palette()
        {
            Host.Run("Valvanix\n");
            var p = Ui.Find<UserControl>(Ui.Window("TEST_Valvanix"), "User_SyroRios");
            // Invoking the load handler directly brings the palette back to its loaded state even
            // when it was already shown.
            Ui.Invoke(p, "UserSyroRiosLoad");
            return p;
        }

        /// <summary>The palette after choosing the submission type in its list and pressing Update.</summary>
        static UserControl Palette(string type)
        {
            var p = Palette();
            var combo = Ui.Find<ComboBox>(p, "combLfCycle");
            // IndexOf gives -1 for a type not in the list, and that clears the selection.
            combo.SelectedIndex = combo.Items.IndexOf(type);
            Ui.Invoke(p, "btnUpd_Click");
            return p;
        }

        /// <summary>A click on a layer node (sub null) or a subtype node of the palette's trees.</summary>
        static Action Click(UserControl p, string layer, string sub) => () =>
        {
            // Searches the trees of every tab for the one whose top level holds the layer; First
            // throws when no tree does.
            var tree = Ui.Find<TabControl>(p, "DewatabControl").TabPages.Cast<TabPage>().SelectMany(t => t.Controls.OfType<TreeView>())
                .First(t => t.Nodes.Cast<TreeNode>().Any(n => n.Text == layer));
            var node = tree.Nodes.Cast<TreeNode>().First(n => n.Text == layer);
            // Subtype nodes are the children of their layer node.
            if (sub != null) node = node.Nodes.Cast<TreeNode>().First(n => n.Text == sub);
            // The handler is private and static, so it is called by reflection with the tree as
            // sender and a single left click on the node.
            p.GetType().GetMethod("trvw_NodeMouseClick", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
        };

        /// <summary>Notes the form's title and these fields as "FIELD=value" (with " locked" when read-only), fills the pairs and submits.</summary>
        static Action<Form> Submit(List<string> seen, string[] show, params string[] pairs) => f =>
        {
            // The title is expected to be the layer name.
            seen.Add(f.Text);
            // A read-only value cell marks a field the form locks.
            seen.AddRange(show.Select(s => s + "=" + AttributeForm.Value(f, s) + (AttributeForm.Row(f, s).Cells[1].ReadOnly ? " locked" : "")));
            // The pairs are filled only after the shown values were noted, so seen holds what the
            // form prefilled.
            AttributeForm.Submitting(pairs)(f);
        };

        [Fact]
        public void UpdateShowsTheTabsOfTheChosenTypeAndRewritesBlockAngles()
        {
            Draw.New();
            // A block turned π/2 with an ANGLE|0 record: Update is expected to rewrite both the
            // record and the attribute to 90.
            var valve = Draw.Block("VALVE", "OLD_VALVE", 5, 5, Math.PI / 2);
            Draw.Record(valve, "VALVE", "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|0");
            var p = Palette();
            var tabs = Ui.Find<TabControl>(p, "DewatabControl");
            var combo = Ui.Find<ComboBox>(p, "combLfCycle");
            Func<IEnumerable<string>> trees = () => tabs.TabPages.Cast<TabPage>().Select(t => t.Text + ": " + string.Join(" ", t.Controls.OfType<TreeView>()
                .SelectMany(v => v.Nodes.Cast<TreeNode>()).Select(n => n.Text + "(" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + ")")));
            // Before Update the trees are already built but hidden.
            Assert.False(tabs.Visible);
            // Every layer of a tab has its subtypes, the first one too.
            Assert.Equal(new[] { "Water: WATER_PIPE(Main,Service) VALVE(Gate,Butterfly)", "Areas: SERVICE_AREA()", "Validations: " }, trees());
            Assert.Equal(new object[] { "Proposed", "As_Built" }, combo.Items.Cast<object>());

            // An empty combo text counts as no type chosen.
            combo.Text = "";
            Ui.Invoke(p, "btnUpd_Click");
            Assert.Equal(new[] { "Please select a Submission Type" }, Ui.Boxes);
            Assert.False(tabs.Visible);

            combo.SelectedIndex = 1;
            // Selecting an item sets the static SelectLfStatus at once, before Update runs.
            Assert.Equal("As_Built", User_SyroRios.SelectLfStatus);
            Ui.Invoke(p, "btnUpd_Click");
            Assert.True(tabs.Visible);
            // With As_Built the Areas tab is dropped, while Water keeps both of its layers.
            Assert.Equal(new[] { "Water: WATER_PIPE(Main,Service) VALVE(Gate,Butterfly)", "Validations: " }, trees());
            // π/2 radians is written back as 90 degrees, in the record as text and in the block
            // attribute as a number.
            Assert.Contains("ANGLE|90", Draw.Values(valve, "VALVE"));
            Assert.Equal(90.0, Draw.Attributes(valve)["ANGLE"]);
        }

        [Fact]
        public void LineFeatureIsDrawnWithPlineAndGetsTheSubmittedRecordOrIsErasedOnCancel()
        {
            Draw.New();
            var p = Palette("Proposed");
            var seen = new List<string>();
            // The form is expected to show SUBTYPECD and SUBMISSIONTYPE, and Submit sets
            // DIAMETER_MM to 150 before submitting.
            Ui.Answer(Submit(seen, new[] { "SUBTYPECD", "SUBMISSIONTYPE" }, "DIAMETER_MM", "150"));
            // The Main node of WATER_PIPE is expected to start PLINE on that layer; three points
            // and an empty line draw a polyline with three vertices.
            string output = Host.Run("0,0\n10,0\n20,5\n\n", Click(p, "WATER_PIPE", "Main"));

            Assert.Contains("Command: PLINE", output);
            Assert.Equal("WATER_PIPE", Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLAYER"));
            // The subtype comes from the clicked node and the submission type from the palette's
            // choice, and both are locked.
            Assert.Equal(new[] { "WATER_PIPE", "SUBTYPECD=Main locked", "SUBMISSIONTYPE=Proposed locked" }, seen);
            var pipe = Draw.All<Polyline>().Single();
            Assert.Equal(3, pipe.NumberOfVertices);
            // Names are stored as codes by their position in the lists: Main is 1 and Proposed is
            // 1.
            Assert.Equal(new[] { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|150" }, Draw.Values(pipe.ObjectId, "WATER_PIPE").Take(3));
            Assert.Equal(150, Draw.Attributes(pipe.ObjectId)["DIAMETER_MM"]);
            // The layer, colour 5, CONTINUOUS linetype and 0.50 mm weight are expected on the
            // drawn pipe.
            Assert.Equal(new object[] { "WATER_PIPE", 5, "CONTINUOUS", LineWeight.LineWeight050 }, new object[] { pipe.Layer, pipe.ColorIndex, Draw.Linetype(pipe), pipe.LineWeight });

            // A cancelled form is expected to erase the polyline just drawn, leaving only the
            // first pipe.
            Ui.Answer(AttributeForm.Cancel);
            Host.Run("0,10\n10,10\n\n", Click(p, "WATER_PIPE", "Service"));
            Assert.Equal(pipe.ObjectId, Draw.All<Polyline>().Single().ObjectId);
            Assert.Empty(Ui.Boxes);
        }

        [Fact]
        public void AreaFeatureIsAClosedPolylineAndNeedsThreePoints()
        {
            Draw.New();
            var p = Palette("Proposed");
            var seen = new List<string>();
            Ui.Answer(Submit(seen, new[] { "SUBMISSIONTYPE" }, "NAME", "North"));
            // Four points and Enter: the area comes out closed, so the first point does not need
            // to be picked again.
            Host.Run("0,0\n10,0\n10,10\n0,10\n\n", Click(p, "SERVICE_AREA", null));

            // Areas have no subtype node, so only the submission type is prefilled.
            Assert.Equal(new[] { "SERVICE_AREA", "SUBMISSIONTYPE=Proposed locked" }, seen);
            var area = Draw.All<Polyline>().Single();
            Assert.True(area.Closed);
            Assert.Equal(4, area.NumberOfVertices);
            Assert.Contains("NAME|North", Draw.Values(area.ObjectId, "SERVICE_AREA"));
            // The area is expected in colour 4, with a DASHED linetype and a 0.30 mm weight.
            Assert.Equal(new object[] { "SERVICE_AREA", 4, "DASHED", LineWeight.LineWeight030 }, new object[] { area.Layer, area.ColorIndex, Draw.Linetype(area), area.LineWeight });

            // Esc before the first point of a line feature draws nothing and leaves the area alone.
            Host.Run("*Cancel*\n", Click(p, "WATER_PIPE", "Main"));
            Assert.Equal(area.ObjectId, Draw.All<Polyline>().Single().ObjectId);

            // Two points are too few for a polygon: a message is shown and no new polyline is
            // kept.
            Host.Run("20,0\n30,0\n\n", Click(p, "SERVICE_AREA", null));
            Assert.Equal(new[] { "Pick at least 3 points to draw a polygon" }, Ui.Boxes);
            Assert.Equal(area.ObjectId, Draw.All<Polyline>().Single().ObjectId);

            // Likewise for an area: a polyline drawn before stays.
            var drawn = Draw.Pline("0", 0, 20, 10, 20);
            Host.Run("*Cancel*\n", Click(p, "SERVICE_AREA", null));
            // The only message box is still the one from the two-point try, so Esc here shows
            // none.
            Assert.Single(Ui.Boxes);
            // The unrelated layer-0 polyline drawn before the click is expected to survive the
            // cancelled area.
            Assert.Equal(new[] { area.ObjectId, drawn }, Draw.All<Polyline>().Select(l => l.ObjectId));
        }

        [Fact]
        public void PointFeatureInsertsTheMappedBlockOnAPipeAndSplitsIt()
        {
            Draw.New();
            // A pipe from (0,0) to (60,80), whose direction is atan2(80,60) ≈ 53.1301 degrees.
            var pipe = Draw.Pline("WATER_PIPE", 0, 0, 60, 80);
            Draw.Record(pipe, "WATER_PIPE", "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|150");
            // A plain line on layer 0 also passes through (30,40); the valve is expected to take
            // its angle from the pipe, not from this line.
            Draw.Add(new Line(new Point3d(0, 80, 0), new Point3d(60, 0, 0)), "0");   // a plain line through the valve's point
            var p = Palette("Proposed");
            var seen = new List<string>();
            // Submit fills in nothing here; it only notes the locked subtype and angle.
            Ui.Answer(Submit(seen, new[] { "SUBTYPECD", "ANGLE" }));
            string output = Host.Run("30,40\n", Click(p, "VALVE", "Gate"));

            Assert.Contains("Specify insertion point: 30,40", output);
            // ANGLE is expected to come from the pipe under the pick: atan2(80,60) = 53.1301
            // degrees to four places, locked.
            Assert.Equal(new[] { "VALVE", "SUBTYPECD=Gate locked", "ANGLE=53.1301 locked" }, seen);
            Assert.Empty(Ui.Boxes);
            var valve = Draw.All<BlockReference>().Single();
            // VALVE_GATE sits at the position of Gate in the valve row's block column, as Gate
            // does in its subtype column; the block is expected in colour 1 at the pick.
            Assert.Equal(new object[] { "VALVE_GATE", "VALVE", new Point3d(30, 40, 0), 1 }, new object[] { valve.Name, valve.Layer, valve.Position, valve.ColorIndex });
            Assert.Equal(Math.Atan2(80, 60), valve.Rotation, 9);
            // The inserted definition is expected to hold entities rather than be empty.
            Assert.NotEmpty(Draw.Get<BlockTableRecord>(valve.BlockTableRecord).Cast<ObjectId>());
            Assert.Equal(new[] { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|53.1301" }, Draw.Values(valve.ObjectId, "VALVE").Take(3));

            // SplitRule VALVE_GATE | WATER_PIPE | Main | YES: the pipe is split at the valve.
            var pieces = Draw.All<Polyline>();
            Assert.Equal(2, pieces.Count);
            // The original pipe keeps (0,0)–(30,40) and a new piece runs (30,40)–(60,80).
            Assert.Equal(pipe, pieces[0].ObjectId);
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(30, 40, 0), new Point3d(30, 40, 0), new Point3d(60, 80, 0) },
                pieces.SelectMany(l => new[] { l.StartPoint, l.EndPoint }));
            // The new piece is expected to carry the same record values and attributes as the
            // original.
            Assert.Equal(Draw.Values(pipe, "WATER_PIPE"), Draw.Values(pieces[1].ObjectId, "WATER_PIPE"));
            Assert.Equal(150, Draw.Attributes(pieces[1].ObjectId)["DIAMETER_MM"]);

            // A cancelled form takes the new valve away, and nothing more happens.
            Ui.Answer(AttributeForm.Cancel);
            // (100,0) is off any pipe; after the cancelled form only the first valve is left.
            Host.Run("100,0\n", Click(p, "VALVE", "Gate"));
            Assert.Empty(Ui.Boxes);
            Assert.Equal(valve.ObjectId, Draw.All<BlockReference>().Single().ObjectId);
        }

        [Fact]
        public void SplitRuleNoOnlyTurnsTheValveAndNoRuleLeavesIt()
        {
            Draw.New();
            var main = Draw.Pline("WATER_PIPE", 0, 0, 60, 80);
            Draw.Record(main, "WATER_PIPE", "SUBTYPECD|1");
            var service = Draw.Pline("WATER_PIPE", 100, 0, 100, 50);
            Draw.Record(service, "WATER_PIPE", "SUBTYPECD|2");
            var p = Palette("Proposed");
            // Two answers are queued, one for each point feature, and each submits the prefilled
            // values.
            Ui.Answer(AttributeForm.Submitting(), AttributeForm.Submitting());
            Host.Run("30,40\n", Click(p, "VALVE", "Butterfly"));   // VALVE_BUTTERFLY | WATER_PIPE | Main | NO
            Host.Run("100,25\n", Click(p, "VALVE", "Gate"));       // no rule for a Service pipe

            Assert.Equal(2, Draw.All<Polyline>().Count);
            // The main pipe keeps its end (60,80), so the NO rule did not split it, yet the
            // butterfly valve still turned to the pipe's angle.
            Assert.Equal(new Point3d(60, 80, 0), Draw.Get<Polyline>(main).EndPoint);
            var valves = Draw.All<BlockReference>();
            Assert.Equal(new[] { "VALVE_BUTTERFLY", "VALVE_GATE" }, valves.Select(v => v.Name));
            Assert.Equal(Math.Atan2(80, 60), valves[0].Rotation, 9);
            // The gate on the service pipe keeps rotation 0.
            Assert.Equal(0, valves[1].Rotation);
        }

        [Fact]
        public void ConvertToAnAreaClosesThePolylineOrRefusesAShortOne()
        {
            Draw.New();
            // A two-vertex polyline with constant width 1.
            var wide = Draw.Polyline(new double[] { 0, 20, 10, 20 });
            wide.ConstantWidth = 1;
            var shortOne = Draw.Add(wide, "0");
            var open = Draw.Pline("0", 0, 0, 10, 0, 10, 10, 0, 10);
            var p = Palette("Proposed");
            Ui.Answer(AttributeForm.Submitting("NAME", "North"));

            // Refused: the polyline is left as it was.
            Host.Run("SELECT\n" + shortOne.Handle + "\n");
            Host.Run("", Click(p, "SERVICE_AREA", null));
            // This message ends with a space, unlike the one from drawing an area.
            Assert.Equal(new[] { "Pick at least 3 points to draw a polygon " }, Ui.Boxes);
            // Width 1 unchanged shows the polyline was left as it was.
            Assert.Equal(1, Draw.Get<Polyline>(shortOne).ConstantWidth);

            // The layer's type as the table may also write it.
            var layer = User_SyroRios.DicFeatInfo["SERVICE_AREA"];
            // Upper-case POLYGON must still be read as an area type.
            layer[0] = "POLYGON";
            try
            {
                Host.Run("SELECT\n" + open.Handle + "\n");
                Host.Run("", Click(p, "SERVICE_AREA", null));
            }
            finally { layer[0] = "Polygon"; }
            var area = Draw.Get<Polyline>(open);
            Assert.True(area.Closed);
            Assert.Equal("SERVICE_AREA", area.Layer);
            Assert.Contains("NAME|North", Draw.Values(open, "SERVICE_AREA"));
        }

        [Fact]
        public void ConvertReplacesTheOneSelectedEntity()
        {
            Draw.New();
            var oldValve = Draw.Block("VALVE", "OLD_VALVE", 50, 50, 0);
            var line = Draw.Add(new Line(new Point3d(0, 0, 0), new Point3d(20, 0, 0)), "0");
            var p = Palette("Proposed");
            var seen = new List<string>();
            // The answers are used in order: first for the block conversion, then for the line
            // conversion, which sets DIAMETER_MM to 100.
            Ui.Answer(Submit(seen, new[] { "SUBTYPECD" }), Submit(seen, new[] { "SUBTYPECD" }, "DIAMETER_MM", "100"));

            // The block first: the line converted after it must still get its own record.
            Host.Run("SELECT\n" + oldValve.Handle + "\n");
            Host.Run("", Click(p, "VALVE", "Butterfly"));
            Host.Run("SELECT\n" + line.Handle + "\n");
            Host.Run("", Click(p, "WATER_PIPE", "Service"));

            Assert.Equal(new[] { "VALVE", "SUBTYPECD=Butterfly locked", "WATER_PIPE", "SUBTYPECD=Service locked" }, seen);
            Assert.Empty(Ui.Boxes);
            // Both originals are erased: the block becomes VALVE_BUTTERFLY at the same position,
            // and the line becomes a WATER_PIPE polyline with the same end points.
            Assert.True(oldValve.IsErased && line.IsErased);
            var valve = Draw.All<BlockReference>().Single();
            Assert.Equal(new object[] { "VALVE_BUTTERFLY", "VALVE", new Point3d(50, 50, 0) }, new object[] { valve.Name, valve.Layer, valve.Position });
            // Butterfly is the second subtype, so its code is 2.
            Assert.Contains("SUBTYPECD|2", Draw.Values(valve.ObjectId, "VALVE"));
            var pipe = Draw.All<Polyline>().Single();
            Assert.Equal(new object[] { "WATER_PIPE", 3, new Point3d(0, 0, 0), new Point3d(20, 0, 0) }, new object[] { pipe.Layer, pipe.ColorIndex, pipe.StartPoint, pipe.EndPoint });
            Assert.Equal(new[] { "SUBTYPECD|2", "SUBMISSIONTYPE|1", "DIAMETER_MM|100" }, Draw.Values(pipe.ObjectId, "WATER_PIPE").Take(3));

            // A cancelled replacement keeps the block it would have replaced.
            Ui.Answer(AttributeForm.Cancel);
            Host.Run("SELECT\n" + valve.Handle + "\n");
            Host.Run("", Click(p, "VALVE", "Gate"));
            Assert.Empty(Ui.Boxes);
            Assert.Equal(valve.ObjectId, Draw.All<BlockReference>().Single().ObjectId);

            // With two entities selected the conversion is refused with a message, and both stay,
            // leaving two entities in all.
            Host.Run("SELECT\n" + valve.Handle + " " + pipe.Handle + "\n");
            Host.Run("", Click(p, "WATER_PIPE", "Main"));
            Assert.Equal(new[] { "Select only one feature" }, Ui.Boxes);
            Assert.Equal(2, Draw.All<Entity>().Count);
        }
    }
}
