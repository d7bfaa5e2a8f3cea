/*
 * Provides a command that erases one feature-class dictionary from the drawing's named objects
 * dictionary tree, using private helpers that mirror those in CreateFeature. The command always
 * targets the class named "MyFeatureClass" and opens it in ForWrite mode. As a result, when the
 * top-level or class dictionary is missing, the helpers first create it and the command then
 * erases the new one. The helpers detect missing entries by catching the exception that GetAt
 * throws for an absent key.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;

namespace LANLEFEN
{
    public class DeleteFeatureClass
    {
        static string FC_DictName = "ESRI_FEATURES";
        static string FC_Attr = "ESRI_ATTRIBUTES";

        /// <summary>
        /// Because this command is an instance method, AutoCAD creates a DeleteFeatureClass object
        /// for each document it runs in.
        /// </summary>
        [CommandMethod("DeleteFeatureClass")]
        public void DeleteFeatureClass1()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.GetDocument(db);
                // The lock is held across the erase and the commit and is released only after the
                // commit.
                DocumentLock docLock = doc.LockDocument();
                DBDictionary outPutDict = OpenFeatureClassDictionary(db, "MyFeatureClass", t, OpenMode.ForWrite);
                // Only the class dictionary is erased; the top-level dictionary stays, even when
                // it becomes empty.
                outPutDict.Erase();
                // Without the commit, the erase would be rolled back when the transaction is
                // disposed.
                t.Commit();
                docLock.Dispose();
            }
        }

        /// <summary>
        /// Returns the top-level dictionary. A failed GetAt either creates the entry (ForWrite) or
        /// returns null (ForRead).
        /// </summary>
        DBDictionary OpenFeatureDatasetDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
        {
            DBDictionary fd;
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                return fd;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    fd = new DBDictionary();
                    nod.SetAt(FC_DictName, fd);
                    t.AddNewlyCreatedDBObject(fd, true);
                    fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                    return fd;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Looks up name beneath the top-level dictionary. If the parent is null in ForRead mode,
        /// GetAt on it throws and null is returned.
        /// </summary>
        DBDictionary OpenFeatureClassDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, string name, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
        {
            DBDictionary fd = OpenFeatureDatasetDictionary(db, t, mode);
            try
            {
                DBDictionary nodToReturn = (DBDictionary)t.GetObject(fd.GetAt(name), mode, false);
                return nodToReturn;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary nod = new DBDictionary();
                    fd.SetAt(name, nod);
                    t.AddNewlyCreatedDBObject(nod, true);
                    nod = (DBDictionary)t.GetObject(fd.GetAt(name), mode, false);
                    return nod;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Adds the FC_Attr level under a class dictionary, creating it only in ForWrite mode.
        /// </summary>
        DBDictionary OpenFeatureClassAttributeDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, string name, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
        {
            DBDictionary fc = OpenFeatureClassDictionary(db, name, t, mode);
            try
            {
                DBDictionary nodToReturn = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                return nodToReturn;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary nod = new DBDictionary();
                    fc.SetAt(FC_Attr, nod);
                    t.AddNewlyCreatedDBObject(nod, true);
                    nod = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                    return nod;
                }
                else
                    return null;
            }
        }
    }
}
