/*
 * Drives the feature-class commands by typing into the host's command line, then checks the
 * drawing database the commands leave behind. Each test starts a new drawing with Draw.New first.
 * The expected class list shows that a new drawing already holds SERVICE_AREA, VALVE and
 * WATER_PIPE definitions under ESRI_FEATURES. Put seeds extra definitions or attributes as
 * Xrecords at nested dictionary paths, and Features reads the ESRI_FEATURES dictionary back so
 * tests can check which classes remain.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using Xunit;

namespace Tests
{
    /// <summary>The commands declared outside class Commands, typed on the host's command line.</summary>
    public class FeatureClassCommandTests
    {
        // Puts an Xrecord at a path of nested dictionaries under dictId, making the dictionaries that are missing.
        static void Put(ObjectId dictId, string path, params TypedValue[] values)
        {
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
            {
                var d = (DBDictionary)tr.GetObject(dictId, OpenMode.ForWrite);
                // Every segment but the last names a dictionary and the last is the Xrecord's key,
                // e.g. "ESRI_FEATURES/MyFeatureClass/FeatureType" walks two dictionaries and
                // stores the record under FeatureType.
                var keys = path.Split('/');
                foreach (var key in keys.Take(keys.Length - 1))
                {
                    // A dictionary created here has to be added to the transaction after SetAt, or
                    // it would not become part of the database on commit.
                    if (!d.Contains(key)) { var n = new DBDictionary(); d.SetAt(key, n); tr.AddNewlyCreatedDBObject(n, true); }
                    d = (DBDictionary)tr.GetObject(d.GetAt(key), OpenMode.ForWrite);
                }
                var x = new Xrecord { Data = new ResultBuffer(values) };
                d.SetAt(keys.Last(), x);
                tr.AddNewlyCreatedDBObject(x, true);
                tr.Commit();
            }
        }

        static DBDictionary Features()
        {
            using (var tr = Draw.Db.TransactionManager.StartTransaction())
                return (DBDictionary)tr.GetObject(((DBDictionary)tr.GetObject(Draw.Db.NamedObjectsDictionaryId, OpenMode.ForRead)).GetAt("ESRI_FEATURES"), OpenMode.ForRead);
        }

        [Fact]
        public void NlLoadsAnAssemblyWhoseCommandsThenRunAndReportsOneThatCannotLoad()
        {
            Draw.New();
            // A fresh GUID in the name gives each run its own file, so an assembly already loaded
            // from an earlier run cannot be hit again.
            string dll = Path.Combine(Path.GetTempPath(), "nl" + Guid.NewGuid().ToString("N") + ".dll");
            // Referencing the host assembly lets the compiled source use its CommandMethod
            // attribute and the document manager it reaches through Application.
            var options = new CompilerParameters(new[] { "System.dll", typeof(Host).Assembly.Location }, dll);
            var built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options,
                "public class Hello { [Autodesk.AutoCAD.Runtime.CommandMethod(\"NLHELLO\")] public static void Run() { " +
                "Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(\"\\nhello from a loaded part\"); } }");
            Assert.Empty(built.Errors);

            // One script: load the new assembly, run the command it declares, then try to load a
            // path that does not exist.
            string output = Host.Run("NL\n" + dll + "\nNLHELLO\nNL\n/no/such/part.dll\n");

            // The NL prompt is expected to echo the plugin's own DLL path followed by the typed
            // path.
            Assert.Contains("Command: NL\n" + Path.Combine(Plugin.Dir001, "LANLEFEN.dll") + dll, output);
            Assert.Contains("Command: NLHELLO\nhello from a loaded part", output);
            // Only the prefix up to the colon is checked, since the load error text follows it.
            Assert.Contains("\nCannot load /no/such/part.dll: ", output);
        }

        [Fact]
        public void AddAppEventAfterStartUpStillRunsLoadToolOnceForADrawingOpenedLater()
        {
            Draw.New();
            // The other tests get the host's handlers back, whatever the command leaves.
            var docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // DocumentCreated is a private field of the host's document collection; its delegate
            // chain is saved so that finally can put it back.
            var created = typeof(DocumentCollection).GetField("DocumentCreated", BindingFlags.NonPublic | BindingFlags.Instance);
            var handlers = created.GetValue(docs);
            try
            {
                Host.Run("AddAppEvent\n");
                string dwg = StartTests.CopyOfStartDrawing();
                Host.Run("OPEN " + dwg + "\n");

                Assert.Equal(dwg, Draw.Db.Filename);
                // Each LoadTool run hooks its rotate handler to the drawing's CommandEnded; start-up has already added LoadTool.
                var ended = (Delegate)typeof(Document).GetField("CommandEnded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Draw.Doc);
                // Exactly one rotate handler is expected, although both start-up and AddAppEvent
                // have added LoadTool.
                Assert.Equal(1, ended.GetInvocationList().Count(d => d.Method.Name == "MdiActiveDocumentCommandEndedRotate"));
            }
            finally { created.SetValue(docs, handlers); }
        }

        [Fact]
        public void CreateFeatureClassGivesTheFirstSelectedEntityAnExtensionDictionary()
        {
            Draw.New();
            var first = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            var second = Draw.Pline("WATER_PIPE", 0, 5, 10, 5);

            // Both handles go into one selection, yet only the first entity is expected to get an
            // extension dictionary.
            Host.Run("CreateFeatureClass\n" + first.Handle + " " + second.Handle + "\n");

            Assert.False(Draw.Get<Entity>(first).ExtensionDictionary.IsNull);
            Assert.True(Draw.Get<Entity>(second).ExtensionDictionary.IsNull);
            Assert.Empty(Ui.Boxes);
        }

        [Fact]
        public void DeleteFeatureClassRemovesMyFeatureClassOnly()
        {
            Draw.New();
            // Adds MyFeatureClass next to the classes a new drawing already holds, so the test can
            // show that the others survive.
            Put(Draw.Db.NamedObjectsDictionaryId, "ESRI_FEATURES/MyFeatureClass/FeatureType", new TypedValue(1, "Point"));

            Host.Run("DeleteFeatureClass\n");

            Assert.False(Features().Contains("MyFeatureClass"));
            Assert.True(Features().Contains("WATER_PIPE"));
        }

        [Fact]
        public void ListAttributesPrintsEachEsriAttributeWithItsTypeCode()
        {
            Draw.New();
            var pipe = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            // The extension dictionary has to exist first, because Put only creates dictionaries
            // below the one it is given.
            using (var tr = Draw.Db.TransactionManager.StartTransaction()) { tr.GetObject(pipe, OpenMode.ForWrite).CreateExtensionDictionary(); tr.Commit(); }
            var ext = Draw.Get<Entity>(pipe).ExtensionDictionary;
            // Group code 90 holds a 32-bit integer and code 1 a string; the listing is expected to
            // print each code in parentheses after the name.
            Put(ext, "ESRI_Attributes/DIAMETER_MM", new TypedValue(90, 150));
            Put(ext, "ESRI_Attributes/MATERIAL", new TypedValue(1, "PVC"));

            string output = Host.Run("ListAttributes\n" + pipe.Handle + "\n");

            // EndsWith is used because the output before this point holds the command echo and the
            // selection prompt; the prompt ends with "1 found".
            Assert.EndsWith("1 found\nDIAMETER_MM(90) = 150\nMATERIAL(1) = PVC", output);
        }

        [Fact]
        public void ListFeatureClassPrintsEachClassWithTypeAndQuery()
        {
            Draw.New();

            // Line endings are normalised, so the comparison does not depend on the newline of the
            // platform.
            string output = Host.Run("ListFeatureClass\n").Replace(Environment.NewLine, "\n");

            // Classes are expected in alphabetical order, each with its FeatureType and a query
            // made of a group code 8 (layer name) filter.
            Assert.Equal("Command: LISTFEATURECLASS" +
                "Name: SERVICE_AREA\nFeatureType = Polygon\nTypeCode=8, Value=SERVICE_AREA\n" +
                "Name: VALVE\nFeatureType = Point\nTypeCode=8, Value=VALVE\n" +
                "Name: WATER_PIPE\nFeatureType = Polyline\nTypeCode=8, Value=WATER_PIPE\n", output.TrimStart('\n'));
        }

        [Fact]
        public void SelectFeaturesSelectsTheEntitiesOfMyFeatureClassTypeAndQuery()
        {
            Draw.New();
            // MyFeatureClass asks for polylines on WATER_PIPE; the expected result also includes
            // the Line on that layer but not the point or the SERVICE_AREA polyline.
            Put(Draw.Db.NamedObjectsDictionaryId, "ESRI_FEATURES/MyFeatureClass/FeatureType", new TypedValue(1, "Polyline"));
            Put(Draw.Db.NamedObjectsDictionaryId, "ESRI_FEATURES/MyFeatureClass/FeatureQuery", new TypedValue(8, "WATER_PIPE"));
            var pipe = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            var line = Draw.Add(new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)), "WATER_PIPE");
            Draw.Add(new DBPoint { Position = new Point3d(5, 0, 0) }, "WATER_PIPE");
            Draw.Pline("SERVICE_AREA", 0, 9, 10, 9);

            Host.Run("SelectFeatures\n");

            // SelectImplied reads the pickfirst set that the command leaves; the array comparison
            // also expects the ids in creation order.
            Assert.Equal(new[] { pipe, line }, Draw.Doc.Editor.SelectImplied().Value.GetObjectIds());
        }
    }
}
