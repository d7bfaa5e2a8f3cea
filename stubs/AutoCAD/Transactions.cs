// Stand-in for the CAD host's managed API (DatabaseServices): nested transactions with rollback.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using RtException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Rollback scheme: when an object is first touched (opened or changed) while transactions are open,
    // every open transaction that has no snapshot of it yet records one (Save output); objects made
    // resident meanwhile are recorded as added. Abort restores the snapshots that differ and drops the
    // added objects. An inner commit just leaves the stack; the outer ones still hold their records.
    public class TransactionManager
    {
        internal readonly Database db;
        internal readonly List<Transaction> open = new List<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }

        public Transaction TopTransaction => open.Count == 0 ? null : open[open.Count - 1];
        public Transaction StartTransaction() { var t = new Transaction(this); open.Add(t); return t; }
        public Transaction StartOpenCloseTransaction() => StartTransaction();

        internal void Touch(DBObject o)
        {
            string snap = null;
            foreach (var t in open)
                if (!t.added.Contains(o) && !t.snaps.ContainsKey(o))
                    t.snaps[o] = snap ?? (snap = Snapshot(o));
        }

        internal void Added(DBObject o) { foreach (var t in open) t.added.Add(o); }

        internal static string Snapshot(DBObject o) { var w = new DrawingWriter(); o.Save(w); return w.ToString(); }
    }

    public class Transaction : IDisposable
    {
        readonly TransactionManager tm;
        internal readonly Dictionary<DBObject, string> snaps = new Dictionary<DBObject, string>();
        internal readonly HashSet<DBObject> added = new HashSet<DBObject>();
        bool ended;
        internal Transaction(TransactionManager tm) { this.tm = tm; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull) throw new RtException(ErrorStatus.NullObjectId);
            var o = id.Object ?? throw new RtException(ErrorStatus.UnknownHandle);
            if (o.erased && !openErased) throw new RtException(ErrorStatus.WasErased);
            o.Touch();
            return o;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.db != null) obj.db.TransactionManager.Added(obj);
        }

        public void Commit() => End(true);
        public void Dispose() => End(false);

        void End(bool commit)
        {
            if (ended) return;
            // Transactions started inside this one end with it.
            while (tm.TopTransaction != this && tm.TopTransaction != null) tm.TopTransaction.End(commit);
            ended = true;
            tm.open.Remove(this);
            if (commit) return;
            foreach (var kv in snaps)
                if (!added.Contains(kv.Key) && TransactionManager.Snapshot(kv.Key) != kv.Value)
                    kv.Key.Load(new DrawingReader(kv.Value, kv.Key.db, null));
            foreach (var o in added)
            {
                if (o.db == null) continue;
                if (o.db.Find(o.handle) == o) o.db.objects.Remove(o.handle);
                o.db = null; o.handle = 0; o.ownerId = ObjectId.Null;
            }
        }
    }
}
