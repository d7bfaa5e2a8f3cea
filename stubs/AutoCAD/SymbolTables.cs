// Stand-in for the CAD host's managed API (DatabaseServices): symbol tables (blocks, layers, linetypes, text styles).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> ids = new List<ObjectId>();

        IEnumerable<SymbolTableRecord> Live =>
            ids.Select(i => i.Object as SymbolTableRecord).Where(r => r != null && !r.erased).ToList();
        // Names are case-insensitive.
        SymbolTableRecord Find(string name) =>
            Live.FirstOrDefault(r => string.Equals(r.Name, name, System.StringComparison.OrdinalIgnoreCase));

        public bool Has(string key) => Find(key) != null;
        public ObjectId this[string key] => (Find(key) ?? throw new RtException(ErrorStatus.KeyNotFound)).ObjectId;

        public ObjectId Add(SymbolTableRecord value)
        {
            if (db == null) throw new RtException(ErrorStatus.NotInDatabase);
            if (string.IsNullOrEmpty(value.Name)) throw new RtException(ErrorStatus.InvalidKey);
            if (Has(value.Name)) throw new RtException(ErrorStatus.DuplicateRecordName);
            if (value is LayerTableRecord l && l.LinetypeObjectId.IsNull) l.LinetypeObjectId = db.ContinuousLinetype;
            // This ErrorStatus has no NotOpenForWrite, while the host throws eNotOpenForWrite when
            // Add is called on a table opened only for read.
            Touch();
            var id = db.Register(value, ObjectId);
            ids.Add(id);
            return id;
        }

        internal void Append(SymbolTableRecord r) { Touch(); ids.Add(r.ObjectId); }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Live.Select(r => r.ObjectId).ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(ids);
        internal override void Save(DrawingWriter w) { base.Save(w); w.SetIds("Records", ids); }
        internal override void Load(DrawingReader r) { base.Load(r); ids = r.Ids("Records"); }
    }

    public class SymbolTableEnumerator : IEnumerator
    {
        readonly ObjectId[] ids;
        int pos = -1;
        internal SymbolTableEnumerator(ObjectId[] ids) { this.ids = ids; }
        public ObjectId Current => ids[pos];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++pos < ids.Length;
        public void Reset() => pos = -1;
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Name", Name); }
        internal override void Load(DrawingReader r) { base.Load(r); Name = r.Get("Name") ?? ""; }
    }

    public class BlockTable : SymbolTable { internal override string ClassName => "AcDbBlockTable"; }
    public class LayerTable : SymbolTable { internal override string ClassName => "AcDbLayerTable"; }
    public class LinetypeTable : SymbolTable { internal override string ClassName => "AcDbLinetypeTable"; }
    public class TextStyleTable : SymbolTable { internal override string ClassName => "AcDbTextStyleTable"; }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public static string ModelSpace => "*Model_Space";
        public static string PaperSpace => "*Paper_Space";
        internal List<ObjectId> entities = new List<ObjectId>();
        internal override string ClassName => "AcDbBlockTableRecord";

        public ObjectId AppendEntity(Entity entity)
        {
            if (db == null) throw new RtException(ErrorStatus.NotInDatabase);
            Touch();
            var id = db.Register(entity, ObjectId);
            entities.Add(id);
            db.LastEntityId = id;
            return id;
        }

        internal void Append(Entity e) { Touch(); entities.Add(e.ObjectId); }

        // Enumerates the ids of the entities that are not erased.
        public IEnumerator<ObjectId> GetEnumerator() =>
            entities.Where(i => i.Object != null && !i.Object.erased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(entities);
        internal override void Save(DrawingWriter w) { base.Save(w); w.SetIds("Entities", entities); }
        internal override void Load(DrawingReader r) { base.Load(r); entities = r.Ids("Entities"); }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        internal override string ClassName => "AcDbLayerTableRecord";
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByColor, 7);
        public bool IsOff { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;

        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Color", (int)Color.ColorIndex); w.Set("Linetype", LinetypeObjectId); w.Set("LineWeight", (int)LineWeight);
            w.Set("IsOff", IsOff ? 1 : 0);
        }

        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            Color = Color.FromColorIndex(ColorMethod.ByColor, (short)r.Int("Color", 7));
            LinetypeObjectId = r.Id("Linetype");
            LineWeight = (LineWeight)r.Int("LineWeight", (int)LineWeight.ByLineWeightDefault);
            IsOff = r.Int("IsOff") == 1;
        }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        internal override string ClassName => "AcDbLinetypeTableRecord";
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        internal override string ClassName => "AcDbTextStyleTableRecord";
    }

    // Plain view data for the editor (never stored in a table here).
    public class ViewTableRecord : SymbolTableRecord
    {
        internal override string ClassName => "AcDbViewTableRecord";
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }
}
