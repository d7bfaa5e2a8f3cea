// Stand-in for the CAD host's managed API (DatabaseServices): the in-memory drawing database, ids and handles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Holds the whole drawing as a map from handle to object, with symbol tables and the
    /// named-object and layout dictionaries built by the default-drawing constructor or by
    /// ReadDwgFile. Ids resolve by looking their handle up in that map. OpenMode here lacks
    /// AutoCAD's ForNotify member.
    /// </summary>
    public enum OpenMode { ForRead = 0, ForWrite = 1 }
    public enum FindFileHint { Default = 0 }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        readonly Database db;
        readonly long h;
        internal ObjectId(Database db, long handle) { this.db = handle == 0 ? null : db; h = db == null ? 0 : handle; }
        public static ObjectId Null => new ObjectId();
        public Database Database => db;
        public Handle Handle => new Handle(h);
        public bool IsNull => h == 0;
        public bool IsValid => Object != null;
        public bool IsErased => Object?.erased ?? false;
        public RXClass ObjectClass { get { var o = Object; return o == null ? null : RXClass.Get(o.ClassName); } }
        // The live object for this id (null for Null or an unknown handle).
        internal DBObject Object => db?.Find(h);
        public bool Equals(ObjectId other) => h == other.h && db == other.db;
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => h.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + h + ")";
    }

    public class ObjectIdCollection : Collection<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(new List<ObjectId>(ids)) { }
    }

    public class DBObjectCollection : Collection<DBObject> { }

    public class IntegerCollection : Collection<int>
    {
        public IntegerCollection(int[] values) : base(new List<int>(values)) { }
    }

    public abstract class HostApplicationServices
    {
        sealed class Host : HostApplicationServices { }
        public static HostApplicationServices Current { get; } = new Host();
        public static Database WorkingDatabase { get; set; }

        // Looks beside the stand-in's own program, then in the drawing's folder.
        public virtual string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (Path.IsPathRooted(fileName) && File.Exists(fileName)) return fileName;
            var dirs = new List<string> { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(Database).Assembly.Location) };
            if (!string.IsNullOrEmpty(database?.Filename)) dirs.Add(Path.GetDirectoryName(Path.GetFullPath(database.Filename)));
            foreach (var d in dirs)
                if (!string.IsNullOrEmpty(d) && File.Exists(Path.Combine(d, fileName))) return Path.GetFullPath(Path.Combine(d, fileName));
            throw new RtException(ErrorStatus.FileNotFoundInSearchPath);
        }
    }

    public partial class Database : IDisposable
    {
        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal long nextHandle = 1;
        internal ObjectId blockTableId, layerTableId, linetypeTableId, textStyleTableId, nodId, layoutDictId;

        /// <summary>
        /// noDocument has no effect in this stub, while AutoCAD uses it to decide whether the
        /// database is tied to the current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefault();
        }

        public TransactionManager TransactionManager { get; }
        public string Filename { get; internal set; }
        public ObjectId BlockTableId => blockTableId;
        public ObjectId LayerTableId => layerTableId;
        public ObjectId LinetypeTableId => linetypeTableId;
        public ObjectId TextStyleTableId => textStyleTableId;
        public ObjectId NamedObjectsDictionaryId => nodId;
        public ObjectId LayoutDictionaryId => layoutDictId;
        public ObjectId ByLayerLinetype => SymbolId(linetypeTableId, "ByLayer");
        internal ObjectId ContinuousLinetype => SymbolId(linetypeTableId, "Continuous");
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public Color Cecolor { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        internal bool TileMode { get; set; } = true;
        internal ObjectId LastEntityId { get; set; }

        public ObjectId CurrentSpaceId
        {
            get
            {
                var ms = SymbolId(blockTableId, BlockTableRecord.ModelSpace);
                if (TileMode) return ms;
                var ps = SymbolId(blockTableId, BlockTableRecord.PaperSpace);
                return ps.IsNull ? ms : ps;
            }
        }

        internal DBObject Find(long handle) => objects.TryGetValue(handle, out var o) ? o : null;

        ObjectId SymbolId(ObjectId tableId, string name)
        {
            var t = tableId.Object as SymbolTable;
            return t != null && t.Has(name) ? t[name] : ObjectId.Null;
        }

        // Makes a new object resident with the next handle; open transactions drop it again on abort.
        internal ObjectId Register(DBObject o, ObjectId owner)
        {
            if (o.db != null) throw new RtException(ErrorStatus.AlreadyInDb);
            o.db = this; o.handle = nextHandle++; o.ownerId = owner;
            objects[o.handle] = o;
            TransactionManager.Added(o);
            return o.ObjectId;
        }

        // Objects derived from their owner's own data (e.g. polyline vertices): not in transactions or files.
        internal ObjectId AddSubObject(DBObject o, ObjectId owner)
        {
            if (o.db != null) throw new RtException(ErrorStatus.AlreadyInDb);
            o.db = this; o.handle = nextHandle++; o.ownerId = owner; o.subObject = true;
            objects[o.handle] = o;
            return o.ObjectId;
        }

        internal IEnumerable<Entity> Entities(ObjectId spaceId)
        {
            if (spaceId.Object is BlockTableRecord btr)
                foreach (var id in btr) if (id.Object is Entity e && !e.erased) yield return e;
        }

        internal IEnumerable<ObjectId> LayoutBlockIds()
        {
            var ids = new List<ObjectId> { SymbolId(blockTableId, BlockTableRecord.ModelSpace) };
            if (layoutDictId.Object is DBDictionary d)
                foreach (DBDictionaryEntry e in d)
                    if (e.Value.Object is Layout l && !ids.Contains(l.BlockTableRecordId)) ids.Add(l.BlockTableRecordId);
            return ids;
        }

        internal IEnumerable<Entity> AllEntities() => LayoutBlockIds().SelectMany(Entities).ToList();

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // createIfNotFound and identifier are ignored, so an unknown handle always throws
            // eUnknownHandle here; AutoCAD hands back a new id for the handle when
            // createIfNotFound is true.
            if (!objects.ContainsKey(objHandle.Value)) throw new RtException(ErrorStatus.UnknownHandle);
            return new ObjectId(this, objHandle.Value);
        }

        void BuildDefault()
        {
            var bt = new BlockTable(); blockTableId = Register(bt, ObjectId.Null);
            var lt = new LayerTable(); layerTableId = Register(lt, ObjectId.Null);
            var tt = new TextStyleTable(); textStyleTableId = Register(tt, ObjectId.Null);
            var ltt = new LinetypeTable(); linetypeTableId = Register(ltt, ObjectId.Null);
            var nod = new DBDictionary(); nodId = Register(nod, ObjectId.Null);
            var lod = new DBDictionary(); nod.SetAt("ACAD_LAYOUT", lod); layoutDictId = lod.ObjectId;
            foreach (var n in new[] { "ByBlock", "ByLayer", "Continuous" }) ltt.Add(new LinetypeTableRecord { Name = n });
            Clayer = lt.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = ContinuousLinetype });
            Textstyle = tt.Add(new TextStyleTableRecord { Name = "Standard" });
            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace }; bt.Add(ms);
            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace }; bt.Add(ps);
            lod.SetAt("Model", new Layout { BlockTableRecordId = ms.ObjectId });
            lod.SetAt("Layout1", new Layout { BlockTableRecordId = ps.ObjectId });
        }

        // Loads the linetypes named by ltName ("*" or a wildcard list) from a .lin file.
        public void LoadLineTypeFile(string ltName, string fileName)
        {
            if (!File.Exists(fileName)) fileName = HostApplicationServices.Current.FindFile(fileName, this, FindFileHint.Default);
            var table = (LinetypeTable)linetypeTableId.Object;
            bool duplicate = false;
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (!line.StartsWith("*")) continue;
                int comma = line.IndexOf(',');
                string name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                if (!EditorInput.Editor.WcMatch(name, ltName)) continue;
                if (table.Has(name)) { duplicate = true; continue; }
                // Only the name is taken from the file; the description and dash pattern that
                // AutoCAD loads with each linetype are skipped.
                table.Add(new LinetypeTableRecord { Name = name });
            }
            if (duplicate) throw new RtException(ErrorStatus.DuplicateKey);
        }

        // Copies the side database's model space into a new block definition called blockName.
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            var map = new Dictionary<long, ObjectId>();
            var bt = (BlockTable)blockTableId.Object;
            foreach (var pair in new[] { (dataBase.layerTableId, layerTableId), (dataBase.linetypeTableId, linetypeTableId), (dataBase.textStyleTableId, textStyleTableId), (dataBase.blockTableId, blockTableId) })
            {
                if (!(pair.Item1.Object is SymbolTable src) || !(pair.Item2.Object is SymbolTable dst)) continue;
                foreach (var id in src)
                {
                    var rec = (SymbolTableRecord)id.Object;
                    if (dst.Has(rec.Name)) { map[id.Handle.Value] = dst[rec.Name]; continue; }
                    if (rec is BlockTableRecord b && (b.Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || b.Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase))) continue;
                    dst.Append((SymbolTableRecord)CopyTree(rec, dst.ObjectId, map));
                }
            }
            BlockTableRecord def;
            if (bt.Has(blockName))
            {
                def = (BlockTableRecord)bt[blockName].Object;
                foreach (var id in def) id.Object.Erase();
            }
            else { def = new BlockTableRecord { Name = blockName }; bt.Add(def); }
            foreach (var e in dataBase.Entities(dataBase.SymbolId(dataBase.blockTableId, BlockTableRecord.ModelSpace)))
                def.Append((Entity)CopyTree(e, def.ObjectId, map));
            return def.ObjectId;
        }

        // Deep copy of an object and everything it owns into this database; map translates source handles.
        internal DBObject CopyTree(DBObject src, ObjectId owner, Dictionary<long, ObjectId> map)
        {
            var copy = (DBObject)Activator.CreateInstance(src.GetType(), true);
            map[src.handle] = Register(copy, owner);
            foreach (var child in src.OwnedIds().ToList())
                if (child.Object is DBObject c && !c.erased) CopyTree(c, copy.ObjectId, map);
            var w = new DrawingWriter(); src.Save(w);
            copy.Load(new DrawingReader(w.ToString(), this, map));
            return copy;
        }

        /// <summary>
        /// Dispose does nothing here, so the objects stay readable afterwards; AutoCAD frees the
        /// database and its objects when it is disposed.
        /// </summary>
        public void Dispose() { }
    }
}
