// Stand-in for the CAD host's managed API (DatabaseServices): dictionaries and layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Keys are case-insensitive and iterated in sorted order; entries whose object is erased are hidden.
    public class DBDictionary : DBObject, IEnumerable
    {
        /// <summary>
        /// Entries map keys to the ids of objects the dictionary owns, so erasing or copying a
        /// dictionary takes its entries along. Layout here derives straight from DBObject and holds
        /// only its block id, whereas AutoCAD's Layout derives from PlotSettings.
        /// </summary>
        SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        internal override string ClassName => "AcDbDictionary";

        List<DBDictionaryEntry> Live => entries.Where(e => e.Value.Object != null && !e.Value.Object.erased)
            .Select(e => new DBDictionaryEntry(e.Key, e.Value)).ToList();

        public bool Contains(string searchKey) =>
            entries.TryGetValue(searchKey, out var id) && id.Object != null && !id.Object.erased;

        public ObjectId GetAt(string entryName)
        {
            if (!Contains(entryName)) throw new RtException(ErrorStatus.KeyNotFound);
            return entries[entryName];
        }

        // Adds or replaces an entry; a replaced object is erased, as the host does.
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (db == null) throw new RtException(ErrorStatus.NotInDatabase);
            if (string.IsNullOrEmpty(searchKey)) throw new RtException(ErrorStatus.InvalidKey);
            Touch();
            if (entries.TryGetValue(searchKey, out var old) && old != newValue.ObjectId && old.Object != null) old.Object.Erase();
            if (newValue.db == null) db.Register(newValue, ObjectId);
            else { newValue.Touch(); newValue.ownerId = ObjectId; }
            entries[searchKey] = newValue.ObjectId;
            return newValue.ObjectId;
        }

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Live);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override IEnumerable<ObjectId> OwnedIds() => base.OwnedIds().Concat(entries.Values);

        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            int i = 0;
            foreach (var e in entries) w.Set("Entry" + i++, e.Value.Handle + " " + e.Key);
        }

        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; r.Get("Entry" + i) is string s; i++)
            {
                int sp = s.IndexOf(' ');
                var id = r.Resolve(Convert.ToInt64(s.Substring(0, sp), 16));
                if (!id.IsNull) entries[s.Substring(sp + 1)] = id;
            }
        }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DbDictionaryEnumerator : IEnumerator
    {
        readonly List<DBDictionaryEntry> items;
        int pos = -1;
        internal DbDictionaryEnumerator(List<DBDictionaryEntry> items) { this.items = items; }
        public DBDictionaryEntry Current => items[pos];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++pos < items.Count;
        public void Reset() => pos = -1;
    }

    public class Layout : DBObject
    {
        internal override string ClassName => "AcDbLayout";
        public ObjectId BlockTableRecordId { get; set; }

        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("BlockTableRecord", BlockTableRecordId); }
        internal override void Load(DrawingReader r) { base.Load(r); BlockTableRecordId = r.Id("BlockTableRecord"); }
    }
}
