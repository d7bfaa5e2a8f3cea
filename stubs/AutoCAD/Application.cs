// Stand-in for the CAD host's managed API (ApplicationServices): documents, command events and system variables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.Interop.AcadApplication;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// Keeps one document collection and one case-insensitive system-variable table in memory. Both
    /// Application classes read and write that same table. Making a document current also makes its
    /// database the working database, which the layer, drawing-name and tile-mode variables then
    /// read.
    /// </summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static object GetSystemVariable(string name) => SystemVariables.Get(name);
        public static void SetSystemVariable(string name, object value) => SystemVariables.Set(name, value);
        public static object AcadApplication => AcadApp.Instance;
        public static object MenuGroups => AcadApp.Instance.MenuGroups;
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs { }

    // Locks nest freely and guard nothing: the stand-in runs everything on one thread.
    public class DocumentLock : IDisposable
    {
        internal DocumentLock() { }
        public void Dispose() { }
    }

    public class Document
    {
        internal Document(Database database) { Database = database; Editor = new Editor(this); }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        public string CommandInProgress { get; internal set; } = "";
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public DocumentLock LockDocument() => new DocumentLock();

        // The string runs as typed input once the current command (or event handler) is done.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) =>
            AutoCADHost.Host.Send(command);

        internal void OnCommandEnded(string name, bool cancelled) =>
            (cancelled ? CommandCancelled : CommandEnded)?.Invoke(this, new CommandEventArgs(name));
    }

    public class DocumentCollection
    {
        readonly List<Document> documents = new List<Document>();
        Document active;
        internal DocumentCollection() { }

        public event DocumentCollectionEventHandler DocumentCreated;

        public Document MdiActiveDocument
        {
            get => active;
            internal set { active = value; HostApplicationServices.WorkingDatabase = value?.Database; }
        }

        public Document GetDocument(Database db) => documents.FirstOrDefault(d => d.Database == db);

        // Makes a document for the database, makes it current, then tells the listeners.
        internal Document Add(Database db)
        {
            var doc = new Document(db);
            documents.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs());
            return doc;
        }
    }

    // One store for both application classes; names are case-insensitive.
    static class SystemVariables
    {
        /// <summary>
        /// Only these few names and the four handled in Get exist in this stub, while AutoCAD knows
        /// hundreds of system variables; any other name throws eInvalidInput.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["CMDDIA"] = 1, ["CMDECHO"] = 1, ["FILEDIA"] = 1, ["OSMODE"] = 4133, ["PDMODE"] = 0, ["SDI"] = 0, ["SECURELOAD"] = 1
        };

        static Database Db => HostApplicationServices.WorkingDatabase;

        internal static object Get(string name)
        {
            var db = Db;
            switch (name.ToUpperInvariant())
            {
                case "CLAYER": return (db?.Clayer.Object as LayerTableRecord)?.Name ?? "0";
                case "DWGNAME": return db?.Filename == null ? "Drawing1.dwg" : Path.GetFileName(db.Filename);
                case "DWGPREFIX":
                    string dir = db?.Filename == null ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(db.Filename));
                    return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
                case "TILEMODE": return db == null || db.TileMode ? 1 : 0;
            }
            if (values.TryGetValue(name, out var v)) return v;
            throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name);
        }

        internal static void Set(string name, object value)
        {
            var db = Db;
            switch (name.ToUpperInvariant())
            {
                case "CLAYER":
                    var layers = (LayerTable)db.LayerTableId.Object;
                    string layer = Convert.ToString(value);
                    if (!layers.Has(layer)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + layer);
                    db.Clayer = layers[layer];
                    return;
                case "TILEMODE":
                    if (db != null) db.TileMode = Convert.ToInt32(value) != 0;
                    return;
                case "DWGNAME": case "DWGPREFIX":
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name + " is read-only");
            }
            // Any name and any value type are stored here, so an unknown variable simply comes
            // into being; AutoCAD rejects an unknown name or a value of the wrong type with
            // eInvalidInput.
            values[name] = value;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object GetSystemVariable(string name) => SystemVariables.Get(name);
        public static void SetSystemVariable(string name, object value) => SystemVariables.Set(name, value);
    }
}
