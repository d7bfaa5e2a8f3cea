// Stand-in for the CAD host's managed API (Runtime): the error status, the host exception and RXClass.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        /// <summary>
        /// Numbered from zero here; in the host's enum zero is Ok, so these integer values differ
        /// from the host's.
        /// </summary>
        KeyNotFound, DuplicateKey, DuplicateRecordName, NullObjectId, UnknownHandle, WasErased,
        NotInDatabase, AlreadyInDb, InvalidInput, InvalidKey, FileNotFound, FileNotFoundInSearchPath,
        BadDwgHeader, WrongDatabase, NotApplicable, InvalidIndex, NullExtents
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    public class RXClass
    {
        static readonly Dictionary<string, RXClass> all = new Dictionary<string, RXClass>();
        RXClass(string name) { Name = name; }
        public string Name { get; }
        internal static RXClass Get(string name)
        {
            lock (all)
            {
                if (!all.TryGetValue(name, out var c)) all[name] = c = new RXClass(name);
                return c;
            }
        }
    }
}
