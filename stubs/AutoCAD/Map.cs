// Stand-in for the CAD host's Map add-on API (object data): only the members this plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;

namespace Autodesk.Gis.Map
{
    public static class Constants
    {
        public enum OpenMode { OpenForRead = 0 }
    }

    public static class HostMapApplicationServices
    {
        public static MapApplication Application { get; } = new MapApplication();
    }

    public class MapApplication
    {
        readonly Dictionary<Database, ProjectModel> projects = new Dictionary<Database, ProjectModel>();
        internal MapApplication() { }

        // One project per drawing: the working database's.
        public ProjectModel ActiveProject
        {
            get
            {
                var db = HostApplicationServices.WorkingDatabase;
                if (db == null) return null;
                if (!projects.TryGetValue(db, out var p)) projects[db] = p = new ProjectModel();
                return p;
            }
        }
    }
}

namespace Autodesk.Gis.Map.Project
{
    public class ProjectModel
    {
        internal ProjectModel() { }
        public Tables ODTables { get; } = new Tables();
    }
}

namespace Autodesk.Gis.Map.ObjectData
{
    public class Record
    {
        internal Record(string tableName, object[] values) { TableName = tableName; Values = values; }
        public string TableName { get; }
        internal object[] Values { get; }
    }

    public class Records : IDisposable
    {
        readonly List<Record> items;
        internal Records(List<Record> items) { this.items = items; }
        public int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        /// <summary>
        /// Releases nothing here, while the Map API's Records wraps native data that Dispose frees.
        /// </summary>
        public void Dispose() { }
    }

    public class Table
    {
        internal readonly Dictionary<ObjectId, List<Record>> records = new Dictionary<ObjectId, List<Record>>();
        public string Name { get; }

        public void AddRecord(Record record, ObjectId id)
        {
            if (!records.TryGetValue(id, out var list)) records[id] = list = new List<Record>();
            list.Add(new Record(Name, (object[])record.Values.Clone()));
        }
    }

    public class Tables
    {
        readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        internal Tables() { }
        public int TablesCount => tables.Count;
        public Table this[string name] => tables.TryGetValue(name, out var t) ? t : throw new KeyNotFoundException(name);

        // Every record attached to the object, over all tables.
        public Records GetObjectRecords(uint index, ObjectId id, Constants.OpenMode openMode, bool useXData) =>
            new Records(tables.Values.SelectMany(t => t.records.TryGetValue(id, out var l) ? l : new List<Record>()).ToList());
    }
}
