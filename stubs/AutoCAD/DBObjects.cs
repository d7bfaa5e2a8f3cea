// Stand-in for the CAD host's managed API (DatabaseServices): database objects, Xrecords and typed values.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps database objects, Xrecords and typed-value lists in memory and writes them as text
    /// through DrawingWriter and DrawingReader, each subclass adding its own fields after the base
    /// ones. DxfCode here lists only a handful of the group codes that AutoCAD's enum defines.
    /// </summary>
    public enum DxfCode { Start = 0, Text = 1, LayerName = 8, Real = 40, Int16 = 70, Int32 = 90 }

    public class DBObject : IDisposable
    {
        internal Database db;
        internal long handle;
        internal ObjectId ownerId, xdict;
        internal List<TypedValue> xdata;
        internal bool erased, subObject;

        public ObjectId ObjectId => new ObjectId(db, handle);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public ObjectId ExtensionDictionary => xdict;
        internal virtual string ClassName => "AcDbObject";

        // Open modes are not enforced, and objects stay usable after their transaction ends.
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Close() { }
        public void Dispose() { }

        internal void Touch() => db?.TransactionManager.Touch(this);

        public void CreateExtensionDictionary()
        {
            if (db == null) throw new RtException(ErrorStatus.NotInDatabase);
            if (!xdict.IsNull && !xdict.IsErased) return;
            Touch();
            xdict = db.Register(new DBDictionary(), ObjectId);
        }

        public void Erase()
        {
            if (erased) return;
            Touch();
            erased = true;
            foreach (var id in OwnedIds().ToList()) id.Object?.Erase();
        }

        // Objects this one owns: erased with it and copied with it.
        internal virtual IEnumerable<ObjectId> OwnedIds() { if (!xdict.IsNull) yield return xdict; }

        public ResultBuffer XData
        {
            get => xdata == null || xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            // Setting replaces all xdata at once and null clears it, with no check that the
            // application names are registered; AutoCAD replaces only the data of the applications
            // named in the buffer and throws when a name is not in the registered-application
            // table.
            set { Touch(); xdata = value?.AsArray().ToList(); }
        }

        // The two objects exchange ids (and handles, owners); xdata and extension dictionaries go with the id when asked.
        public void SwapIdWith(ObjectId otherId, bool swapXdata, bool swapExtDict)
        {
            var other = otherId.Object;
            if (db == null || other == null || other.db != db) throw new RtException(ErrorStatus.WrongDatabase);
            Touch(); other.Touch();
            (handle, other.handle) = (other.handle, handle);
            (ownerId, other.ownerId) = (other.ownerId, ownerId);
            db.objects[handle] = this; db.objects[other.handle] = other;
            if (swapXdata) (xdata, other.xdata) = (other.xdata, xdata);
            if (swapExtDict) (xdict, other.xdict) = (other.xdict, xdict);
            else
            {
                if (xdict.Object != null) xdict.Object.ownerId = ObjectId;
                if (other.xdict.Object != null) other.xdict.Object.ownerId = other.ObjectId;
            }
        }

        internal virtual void Save(DrawingWriter w)
        {
            if (!xdict.IsNull) w.Set("ExtDict", xdict);
            if (erased) w.Set("Erased", 1);
            TypedValue.SaveList(w, "XData", xdata);
        }

        internal virtual void Load(DrawingReader r)
        {
            xdict = r.Id("ExtDict");
            erased = r.Int("Erased") == 1;
            xdata = TypedValue.LoadList(r, "XData");
            if (xdata.Count == 0) xdata = null;
        }
    }

    public class Xrecord : DBObject
    {
        List<TypedValue> data = new List<TypedValue>();
        internal override string ClassName => "AcDbXrecord";
        public ResultBuffer Data
        {
            get => data.Count == 0 ? null : new ResultBuffer(data.ToArray());
            set { Touch(); data = value == null ? new List<TypedValue>() : value.AsArray().ToList(); }
        }
        internal override void Save(DrawingWriter w) { base.Save(w); TypedValue.SaveList(w, "Data", data); }
        internal override void Load(DrawingReader r) { base.Load(r); data = TypedValue.LoadList(r, "Data"); }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }

        // Each value is stored as "code,kind,text" under key prefix+index; kind keeps the value's type.
        internal static void SaveList(DrawingWriter w, string prefix, List<TypedValue> list)
        {
            if (list == null) return;
            for (int i = 0; i < list.Count; i++)
            {
                var v = list[i].Value; string kind, text;
                switch (v)
                {
                    case null: kind = "n"; text = ""; break;
                    case short s: kind = "h"; text = s.ToString(); break;
                    case int n: kind = "i"; text = n.ToString(); break;
                    case long l: kind = "l"; text = l.ToString(); break;
                    case double d: kind = "d"; text = DrawingWriter.Num(d); break;
                    case Geometry.Point2d p: kind = "p2"; text = DrawingWriter.Num(p.X) + "," + DrawingWriter.Num(p.Y); break;
                    case Geometry.Point3d p: kind = "p3"; text = DrawingWriter.Pt(p); break;
                    case ObjectId id: kind = "id"; text = id.Handle.ToString(); break;
                    default: kind = "s"; text = v.ToString(); break;
                }
                w.Set(prefix + i, list[i].TypeCode + "," + kind + "," + text);
            }
        }

        internal static List<TypedValue> LoadList(DrawingReader r, string prefix)
        {
            var list = new List<TypedValue>();
            for (int i = 0; ; i++)
            {
                string s = r.Get(prefix + i);
                if (s == null) return list;
                var parts = s.Split(new[] { ',' }, 3);
                string kind = parts[1], text = parts.Length > 2 ? parts[2] : "";
                var a = kind[0] == 'p' ? text.Split(',').Select(DrawingReader.Num).ToArray() : null;
                object v;
                switch (kind)
                {
                    case "n": v = null; break;
                    case "h": v = short.Parse(text); break;
                    case "i": v = int.Parse(text); break;
                    case "l": v = long.Parse(text); break;
                    case "d": v = DrawingReader.Num(text); break;
                    case "p2": v = new Geometry.Point2d(a[0], a[1]); break;
                    case "p3": v = new Geometry.Point3d(a[0], a[1], a[2]); break;
                    case "id": v = r.Resolve(Convert.ToInt64(text, 16)); break;
                    default: v = text; break;
                }
                list.Add(new TypedValue(int.Parse(parts[0]), v));
            }
        }
    }

    public class ResultBuffer : IDisposable
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values.ToArray());
        public void Dispose() { }
    }

    public class ResultBufferEnumerator
    {
        readonly TypedValue[] values;
        int pos = -1;
        internal ResultBufferEnumerator(TypedValue[] values) { this.values = values; }
        public TypedValue Current => values[pos];
        public bool MoveNext() => ++pos < values.Length;
    }
}
