using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;

namespace Tests
{
    /// <summary>Builds a test drawing through the host's API, in the active document.</summary>
    public static class Draw
    {
        public static Document Doc => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        public static Database Db => Doc.Database;

        /// <summary>Opens a new drawing (the plug-in's start-up runs for it) holding these extra layers.</summary>
        public static Document New(params string[] layers)
        {
            Plugin.Load();
            Ui.Reset();
            var doc = Host.Open(null);
            foreach (var name in layers) Layer(name);
            return doc;
        }

        /// <summary>Saves the drawing with the host's QSAVE under that path (a new drawing's name is Drawing1) and opens it from there.</summary>
        public static Document SaveAs(string path)
        {
            string cwd = Directory.GetCurrentDirectory(), dir = Path.GetDirectoryName(path);
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            try { Host.Run("QSAVE\n"); }
            finally { Directory.SetCurrentDirectory(cwd); }
            File.Move(Path.Combine(dir, "Drawing1.dwg"), path);
            return Host.Open(path);
        }

        public static ObjectId Layer(string name)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var lt = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
                if (lt.Has(name)) return lt[name];
                var ltr = new LayerTableRecord { Name = name };
                var id = lt.Add(ltr);
                tr.AddNewlyCreatedDBObject(ltr, true);
                tr.Commit();
                return id;
            }
        }

        public static ObjectId Add(Entity e, string layer)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                e.SetDatabaseDefaults();
                e.Layer = layer;
                var id = ms.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>A polyline through x,y pairs, on that layer.</summary>
        public static ObjectId Pline(string layer, params double[] xy) => Add(Polyline(xy), layer);

        /// <summary>A polyline through x,y pairs; bulges, when given, has one per vertex.</summary>
        public static Polyline Polyline(double[] xy, double[] bulges = null)
        {
            var p = new Polyline();
            for (int i = 0; i < xy.Length / 2; i++)
                p.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), bulges?[i] ?? 0, 0, 0);
            return p;
        }

        /// <summary>Gives the entity a text Xrecord named key in its extension dictionary ("FIELD|value" entries).</summary>
        public static void Record(ObjectId id, string key, params string[] values)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(id, OpenMode.ForWrite);
                if (ent.ExtensionDictionary.IsNull) ent.CreateExtensionDictionary();
                var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                var x = new Xrecord { Data = new ResultBuffer(values.Select(v => new TypedValue((int)DxfCode.Text, v)).ToArray()) };
                dict.SetAt(key, x);
                tr.AddNewlyCreatedDBObject(x, true);
                tr.Commit();
            }
        }

        /// <summary>The values of an Xrecord of the entity's extension dictionary, or null when there is none.</summary>
        public static string[] Values(ObjectId id, string key)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(id, OpenMode.ForRead);
                if (ent.ExtensionDictionary.IsNull) return null;
                var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (!dict.Contains(key)) return null;
                var x = tr.GetObject(dict.GetAt(key), OpenMode.ForRead) as Xrecord;
                return x?.Data.AsArray().Select(v => Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            }
        }

        /// <summary>The entities of that class in the current space.</summary>
        public static List<T> All<T>() where T : Entity
        {
            using (var tr = Db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }

        public static T Get<T>(ObjectId id) where T : DBObject
        {
            using (var tr = Db.TransactionManager.StartTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead);
        }

        /// <summary>The name of the entity's linetype, in capitals.</summary>
        public static string Linetype(Entity e) => Get<LinetypeTableRecord>(e.LinetypeId).Name.ToUpperInvariant();

        public static LayerTableRecord LayerRecord(string name)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
                return (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
        }

        /// <summary>An insert of the named block (an empty definition is made if the drawing lacks it) at x,y.</summary>
        public static ObjectId Block(string layer, string name, double x, double y, double rotation = 0)
        {
            ObjectId def;
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForWrite);
                if (!bt.Has(name))
                {
                    var btr = new BlockTableRecord { Name = name };
                    bt.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }
                def = bt[name];
                tr.Commit();
            }
            return Add(new BlockReference(new Point3d(x, y, 0), def) { Rotation = rotation }, layer);
        }

        /// <summary>The typed fields of the entity's ESRI_Attributes dictionary (field: first value), or null.</summary>
        public static Dictionary<string, object> Attributes(ObjectId id)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(id, OpenMode.ForRead);
                if (ent.ExtensionDictionary.IsNull) return null;
                var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (!dict.Contains("ESRI_Attributes")) return null;
                var attrs = (DBDictionary)tr.GetObject(dict.GetAt("ESRI_Attributes"), OpenMode.ForRead);
                return attrs.Cast<DBDictionaryEntry>().ToDictionary(e => e.Key, e => ((Xrecord)tr.GetObject(e.Value, OpenMode.ForRead)).Data.AsArray()[0].Value);
            }
        }
    }
}
