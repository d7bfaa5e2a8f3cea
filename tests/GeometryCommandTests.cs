/*
 * Runs the geometry commands through the host's command line: arc-to-segment conversion, break
 * with record copy, zoom to handles and point placement. The tests then check vertices, records,
 * views, highlights and message boxes. Vertices reads a polyline's 2D points, Zoom drives the
 * navigation form and returns only the command-line text it produced, and Highlighted reads the
 * entity's private highlight flag. Each test starts from a new drawing.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using LANLEFEN;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    public class GeometryCommandTests
    {
        static Point2d[] Vertices(ObjectId id)
        {
            var p = Draw.Get<Polyline>(id);
            // Points come in index order and bulges are not read, so arc segments show up only as
            // their end vertices.
            return Enumerable.Range(0, p.NumberOfVertices).Select(p.GetPoint2dAt).ToArray();
        }

        [Fact]
        public void Arc2PLTurnsArcsOfSelectedPolylinesIntoVerticesOnTheArc()
        {
            Draw.New();
            // Bulge 1 is a half turn, so this single segment is a half circle from (0,0) to (2,0)
            // centred on (1,0) with radius 1.
            var arc = Draw.Add(Draw.Polyline(new double[] { 0, 0, 2, 0 }, new double[] { 1, 0 }), "0");
            var straight = Draw.Pline("0", 0, 5, 3, 5);
            var line = Draw.Add(new Line(new Point3d(0, 9, 0), new Point3d(1, 9, 0)), "0");
            var closed = Draw.Polyline(new double[] { 0, 100, 10, 100, 10, 110, 0, 110 }, new double[] { 0, 0, 0, 1 });
            closed.Closed = true;   // its closing segment, (0,110) back to (0,100), is a half circle round (0,105)
            var closedId = Draw.Add(closed, "0");
            // The command changes these system variables while it runs; the assertion after the
            // run expects the values set here back.
            var settings = new[] { "OSMODE", "CMDECHO", "CMDDIA", "FILEDIA" };
            var before = new object[] { 35, 1, 0, 0 };
            for (int i = 0; i < settings.Length; i++) AcApp.SetSystemVariable(settings[i], before[i]);
            // Three picks: the Line is not a polyline and is expected to be filtered out, while
            // the straight polyline is gathered but has no arc.
            string output = Host.Run("Arc2PL\n" + arc.Handle + " " + straight.Handle + " " + line.Handle + "\n");
            Assert.Equal(before, settings.Select(AcApp.GetSystemVariable));

            var v = Vertices(arc);
            // The expected counts fit about ten points per unit of arc length with both ends
            // included: length π ≈ 3.14 gives 31 points, the last being the end (2,0).
            Assert.Equal(31, v.Length);
            Assert.All(v, p => Assert.Equal(1, p.GetDistanceTo(new Point2d(1, 0)), 9));
            Assert.Equal(new Point2d(2, 0), v[30]);
            Assert.False(Draw.Get<Polyline>(arc).HasBulges);
            Assert.Equal(new[] { new Point2d(0, 5), new Point2d(3, 5) }, Vertices(straight));
            Assert.Contains("1 filtered out", output);
            Assert.Contains("Gathering Polyline Information: 2/2", output);
            Assert.EndsWith("Total [1] Polyline Arcsegments are Converted to linesegments", output);

            // The closed polyline is converted on its own: its closing half circle has radius 5
            // and length 5π ≈ 15.71, so 157 points, and its two ends are the existing vertices
            // (0,110) and (0,100), leaving 155 new ones after the four originals.
            Host.Run("Arc2PL\n" + closedId.Handle + "\n");
            v = Vertices(closedId);
            Assert.Equal(4 + 155, v.Length);
            Assert.False(Draw.Get<Polyline>(closedId).HasBulges);
            Assert.All(v.Skip(4), p => Assert.True(p.X < 0 && Math.Abs(p.GetDistanceTo(new Point2d(0, 105)) - 5) < 1e-9));
            Assert.True(v.Skip(3).Zip(v.Skip(4), (p, n) => n.Y < p.Y).All(x => x));   // in order from (0,110) down to (0,100)
        }

        [Fact]
        public void Arc2LineSegmentsTakesOneSamplePerTenthOfArcLength()
        {
            Draw.New();
            double b = Math.Tan(Math.PI / 8);   // a quarter circle of radius 10: length 15.708, 157 samples
            // Bulge is the tangent of a quarter of the included angle, so tan(π/8) makes a quarter
            // turn from (10,0) to (0,10) round the origin; the next segment is straight to
            // (-5,10).
            var id = Draw.Add(Draw.Polyline(new double[] { 10, 0, 0, 10, -5, 10 }, new double[] { b, 0, 0 }), "0");
            Host.Run("Arc2PL\n" + id.Handle + "\n");
            var v = Vertices(id);
            // 157 points lie on the arc with both ends included, then comes the untouched last
            // vertex.
            Assert.Equal(157 + 1, v.Length);
            Assert.All(v.Take(157), p => Assert.Equal(10, p.GetDistanceTo(new Point2d(0, 0)), 9));
            Assert.Equal(new Point2d(-5, 10), v[157]);
        }

        [Fact]
        public void BrkXrecSplitsAConfiguredLineAtThePickAndCopiesItsRecord()
        {
            Draw.New();
            var pipe = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            // The pipe gets a WATER_PIPE record whose values both pieces are expected to carry
            // after the break.
            Draw.Record(pipe, "WATER_PIPE", "MATERIAL|PVC", "DIAMETER_MM|150");
            // A layer-0 polyline crossing the pipe at x=4 is expected to stay whole.
            var other = Draw.Pline("0", 4, -5, 4, 5);
            var handle = pipe.Handle;
            // The pick (4,0) lies on the pipe and on the crossing polyline alike.
            Host.Run("BrkXrec\n4,0\n");

            // The original keeps its handle and the part up to the pick, while a new polyline on
            // the same layer takes the rest.
            Assert.Equal(handle, Draw.Get<Polyline>(pipe).Handle);
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(4, 0) }, Vertices(pipe));
            Assert.Equal(new[] { "MATERIAL|PVC", "DIAMETER_MM|150" }, Draw.Values(pipe, "WATER_PIPE"));
            var piece = Draw.All<Polyline>().Single(p => p.ObjectId != pipe && p.ObjectId != other);
            Assert.Equal("WATER_PIPE", piece.Layer);
            Assert.Equal(new[] { new Point2d(4, 0), new Point2d(10, 0) }, Vertices(piece.ObjectId));
            Assert.Equal(new[] { "MATERIAL|PVC", "DIAMETER_MM|150" }, Draw.Values(piece.ObjectId, "WATER_PIPE"));
            Assert.Equal(2, Vertices(other).Length);
            Assert.Equal(3, Draw.All<Polyline>().Count);
        }

        [Fact]
        public void BrkXrecOffAnyLineSaysSoAndChangesNothing()
        {
            Draw.New();
            var pipe = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            // (4,3) lies on neither polyline.
            Host.Run("BrkXrec\n4,3\n");
            Assert.Equal(new[] { "please pick on linear feature" }, Ui.Boxes);
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 0) }, Vertices(pipe));
            Assert.Single(Draw.All<Polyline>());
        }

        // Opens the form through the command (twice), types the handles, queues the prompt answers and presses Zoom;
        // returns the command-line text.
        static string Zoom(string handles, string answers = "")
        {
            int start = Host.Output.Length;
            Host.Run("Z2H\n");
            Host.Run("Z2H\n");
            var form = Ui.Window("Navigate to Feature");
            Ui.Find<TextBox>(form, "txtBxhandles").Text = handles;
            // The answers are queued before the click so that the prompts raised by the Zoom
            // button can read them.
            Draw.Doc.SendStringToExecute(answers, true, false, false);
            Ui.Invoke(form, "btnZoom_Click");
            // Only the text written since start is returned, so output from earlier tests cannot
            // match.
            return Host.Output.Substring(start);
        }

        static bool Highlighted(ObjectId id) =>
            (bool)typeof(Entity).GetField("Highlighted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Draw.Get<Entity>(id));

        [Fact]
        public void Z2HZoomsToTheUnionOfHandlesJoinedByBarAndHighlightsThem()
        {
            Draw.New();
            var a = Draw.Pline("0", 0, 0, 10, 5);
            var b = Draw.Pline("0", 20, -3, 25, 8);
            var c = Draw.Pline("0", 50, 50, 60, 60);
            // Bar-joined handles, with spaces and an unknown handle ZZ mixed in: the union of a
            // and b spans (0,-3) to (25,8), so the view is expected at centre (12.5,2.5), width
            // 25, height 11.
            string output = Zoom(a.Handle + "| " + b.Handle + "|ZZ");
            Assert.Contains("View: centre (12.5,2.5), width 25, height 11", output);
            Assert.Contains("No entity is found with handle [ZZ]", output);
            Assert.True(Highlighted(a) && Highlighted(b) && !Highlighted(c));
            // A successful zoom is expected to close the form.
            Assert.Null(Ui.Window("Navigate to Feature"));
        }

        [Fact]
        public void Z2HVisitsHandlesJoinedByCommaOneAtATime()
        {
            Draw.New();
            var a = Draw.Pline("0", 0, 0, 10, 4);
            var b = Draw.Pline("0", 20, 0, 22, 6);
            string output = Zoom(a.Handle + ", " + b.Handle, "Next\nPrevious\n");   // then Esc twice
            // Each view fits one polyline's extents: a spans (0,0)–(10,4) and b spans
            // (20,0)–(22,6).
            string viewA = "View: centre (5,2), width 10, height 4", viewB = "View: centre (21,3), width 2, height 6";
            var views = output.Split('\n').Where(l => l.StartsWith("View")).ToArray();
            // The sequence a, b, a, b is what the queued Next and Previous answers and the cancels
            // are expected to produce.
            Assert.Equal(new[] { viewA, viewB, viewA, viewB }, views);
            Assert.Contains("Enter an option [Next/Previous] <Next>: ", output);
        }

        [Fact]
        public void Z2HWithAnEmptyBoxAsksForHandlesAndStaysOpen()
        {
            Draw.New();
            // Blanks alone count as an empty box.
            Zoom("  ");
            Assert.Equal(new[] { "No Handles Entered" }, Ui.Boxes);
            // The form stays open, so the test closes it to leave no window behind for later
            // tests.
            Ui.Window("Navigate to Feature").Close();
        }

        [Fact]
        public void PlacePointKeepsThePickAndEscKeepsThePreviousOne()
        {
            Draw.New();
            Host.Run("PlacePoint\n3,4\n");
            // BlkPnt is static, so the pick outlives the command.
            Assert.Equal(new Point3d(3, 4, 0), Commands.BlkPnt);
            // "*Cancel*" stands for Esc at the point prompt; the point from the previous run is
            // expected to stay.
            Host.Run("PlacePoint\n*Cancel*\n");
            Assert.Equal(new Point3d(3, 4, 0), Commands.BlkPnt);
        }
    }
}
