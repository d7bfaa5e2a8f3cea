// Stand-in for the CAD host's drawing files: a plain-text format, one object per line.
// Line 1 "DATABASE" holds the header fields; every other line is: handle, type name, owner handle, then
// key=value fields from the object's Save, all separated by tabs (values escape \ tab CR LF as \\ \t \r \n).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Writes and reads the whole database as text, where AutoCAD uses binary DWG files. SaveFile
    /// writes the header fields and then every live object through DrawingWriter. ReadDwgFile first
    /// creates every object under its handle and only then loads their fields through
    /// DrawingReader, so ids between objects resolve.
    /// </summary>
    internal sealed class DrawingWriter
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public void Set(string key, string value)
        {
            if (value == null) return;
            int i = items.FindIndex(kv => kv.Key == key);
            if (i >= 0) items[i] = new KeyValuePair<string, string>(key, value);
            else items.Add(new KeyValuePair<string, string>(key, value));
        }
        public void Set(string key, double v) => Set(key, Num(v));
        public void Set(string key, int v) => Set(key, v.ToString(CultureInfo.InvariantCulture));
        public void Set(string key, Point3d p) => Set(key, Pt(p));
        public void Set(string key, ObjectId id) { if (!id.IsNull) Set(key, id.Handle.ToString()); }
        public void SetIds(string key, IEnumerable<ObjectId> ids) => Set(key, string.Join(" ", ids.Where(i => !i.IsNull).Select(i => i.Handle.ToString())));

        public override string ToString() => string.Join("\t", items.Select(kv => kv.Key + "=" + Escape(kv.Value)));

        internal static string Num(double d) => d.ToString("R", CultureInfo.InvariantCulture);
        internal static string Pt(Point3d p) => Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z);
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
    }

    internal sealed class DrawingReader
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<long, ObjectId> map;
        internal Database Database { get; }

        // map (when given) translates handles of another database, else handles belong to db.
        internal DrawingReader(string fields, Database db, Dictionary<long, ObjectId> map)
        {
            Database = db; this.map = map;
            foreach (var f in fields.Split('\t'))
            {
                int eq = f.IndexOf('=');
                if (eq > 0) values[f.Substring(0, eq)] = Unescape(f.Substring(eq + 1));
            }
        }

        public string Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        public double Double(string key, double def = 0) => Get(key) is string s ? Num(s) : def;
        public int Int(string key, int def = 0) => int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
        public Point3d Point(string key)
        {
            var c = (Get(key) ?? "0,0,0").Split(',').Select(Num).ToArray();
            return new Point3d(c[0], c.Length > 1 ? c[1] : 0, c.Length > 2 ? c[2] : 0);
        }
        public ObjectId Id(string key) => Get(key) is string s && s != "" ? Resolve(Convert.ToInt64(s, 16)) : ObjectId.Null;
        internal List<ObjectId> Ids(string key) => (Get(key) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Resolve(Convert.ToInt64(s, 16))).Where(i => !i.IsNull).ToList();

        internal ObjectId Resolve(long h) =>
            h == 0 ? ObjectId.Null : map == null ? new ObjectId(Database, h) : map.TryGetValue(h, out var id) ? id : ObjectId.Null;

        internal static double Num(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public partial class Database
    {
        const string Signature = "# CAD drawing, plain-text format: handle<TAB>type<TAB>owner<TAB>key=value...";

        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            // fileSharing, allowCPConversion and password are ignored in this stub, so a password
            // never matters; AutoCAD honours all three.
            if (!File.Exists(fileName)) throw new RtException(ErrorStatus.FileNotFound);
            var lines = File.ReadAllLines(fileName).Where(l => l.Trim() != "" && !l.StartsWith("#")).ToList();
            if (lines.Count == 0 || !lines[0].StartsWith("DATABASE")) throw new RtException(ErrorStatus.BadDwgHeader);
            objects.Clear();
            var loaded = new List<(DBObject obj, string fields)>();
            foreach (var line in lines.Skip(1))
            {
                var f = line.Split(new[] { '\t' }, 4);
                var type = typeof(DBObject).Assembly.GetType("Autodesk.AutoCAD.DatabaseServices." + f[1]);
                if (type == null || !typeof(DBObject).IsAssignableFrom(type))
                    throw new RtException(ErrorStatus.BadDwgHeader, "Unknown object type " + f[1] + " in " + fileName);
                var o = (DBObject)Activator.CreateInstance(type, true);
                o.db = this; o.handle = Convert.ToInt64(f[0], 16);
                o.ownerId = new ObjectId(this, f.Length > 2 ? Convert.ToInt64(f[2], 16) : 0);
                objects[o.handle] = o;
                loaded.Add((o, f.Length > 3 ? f[3] : ""));
            }
            var h = new DrawingReader(lines[0].Substring(8).TrimStart('\t'), this, null);
            blockTableId = h.Id("BlockTable"); layerTableId = h.Id("LayerTable"); linetypeTableId = h.Id("LinetypeTable");
            textStyleTableId = h.Id("TextStyleTable"); nodId = h.Id("NamedObjects"); layoutDictId = h.Id("Layouts");
            nextHandle = Math.Max(h.Get("NextHandle") is string nh ? Convert.ToInt64(nh, 16) : 1, objects.Keys.DefaultIfEmpty(0).Max() + 1);
            foreach (var (o, fields) in loaded) o.Load(new DrawingReader(fields, this, null));
            // Records and entities that only name their owner are added to its list.
            foreach (var (o, _) in loaded)
            {
                if (o.ownerId.Object is SymbolTable t && o is SymbolTableRecord && !t.ids.Contains(o.ObjectId)) t.ids.Add(o.ObjectId);
                if (o.ownerId.Object is BlockTableRecord b && o is Entity && !b.entities.Contains(o.ObjectId)) b.entities.Add(o.ObjectId);
            }
            Clayer = h.Id("Clayer"); Textstyle = h.Id("Textstyle"); TileMode = h.Int("TileMode", 1) != 0;
            short ci = (short)h.Int("Cecolor", 256);
            Cecolor = Color.FromColorIndex(ci == 256 ? ColorMethod.ByLayer : ci == 0 ? ColorMethod.ByBlock : ColorMethod.ByColor, ci);
            LastEntityId = AllEntities().OrderBy(e => e.handle).Select(e => e.ObjectId).LastOrDefault();   // "Last" holds in a drawing read from a file too
            Filename = Path.GetFullPath(fileName);
        }

        internal void SaveFile(string path)
        {
            var w = new DrawingWriter();
            w.Set("NextHandle", new Handle(nextHandle).ToString());
            w.Set("BlockTable", blockTableId); w.Set("LayerTable", layerTableId); w.Set("LinetypeTable", linetypeTableId);
            w.Set("TextStyleTable", textStyleTableId); w.Set("NamedObjects", nodId); w.Set("Layouts", layoutDictId);
            w.Set("Clayer", Clayer); w.Set("Textstyle", Textstyle); w.Set("Cecolor", (int)Cecolor.ColorIndex); w.Set("TileMode", TileMode ? 1 : 0);
            var sb = new StringBuilder().Append(Signature).Append('\n').Append("DATABASE\t").Append(w).Append('\n');
            // Tables, records and dictionaries come before the entities that name them.
            foreach (var o in objects.Values.Where(Alive).OrderBy(o => o is Entity ? 1 : 0).ThenBy(o => o.handle))
            {
                var ow = new DrawingWriter(); o.Save(ow);
                string fields = ow.ToString();
                sb.Append(o.Handle).Append('\t').Append(o.GetType().Name).Append('\t').Append(o.ownerId.Handle)
                  .Append(fields == "" ? "" : "\t" + fields).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
            Filename = Path.GetFullPath(path);
        }

        // Not erased and not owned (directly or further up) by an erased or dropped object.
        static bool Alive(DBObject o)
        {
            for (int depth = 0; o != null && depth < 100; depth++)
            {
                if (o.erased || o.subObject) return false;
                if (o.ownerId.IsNull) return true;
                o = o.ownerId.Object;
            }
            return false;
        }
    }
}
