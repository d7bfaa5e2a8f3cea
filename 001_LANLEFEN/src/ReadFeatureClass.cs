/*
 * Implements the ListFeatureClass command, which prints every feature class stored under
 * ESRI_FEATURES in the drawing's named objects dictionary. For each class it reads the FeatureType
 * and FeatureQuery Xrecords from the class dictionary and writes their values to the command line.
 * The three private helpers form a chain: the dataset lookup finds or creates ESRI_FEATURES, the
 * class lookup builds on it, and the attribute lookup builds on that. In read mode each helper
 * returns null for a missing key; in write mode it creates the dictionary and adds it to the
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;

namespace LANLEFEN
{
    public class ReadFeatureClass
    {
        /// <summary>
        /// These are the key of the top-level feature dictionary and the key of each class's
        /// attribute subdictionary.
        /// </summary>
        private static string FC_DictName = "ESRI_FEATURES";
        private static string FC_Attr = "ESRI_ATTRIBUTES";

        [CommandMethod("ListFeatureClass")]
        public void ListFeatureClasses()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The lock is taken on the document that owns db, which is the active one, and it
                // is held while the dictionaries are read.
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(db);
                // The document stays locked until the block below ends.
                using (DocumentLock docLock = doc.LockDocument())
                {

                    // In read mode, a drawing without ESRI_FEATURES yields null, and the command
                    // prints only nothing.
                    DBDictionary fcDict = OpenFeatureDatasetDictionary(db, tr, OpenMode.ForRead);
                    if (fcDict != null)
                    {
                        foreach (DBDictionaryEntry entry in fcDict)
                        {
                            ed.WriteMessage("Name: " + entry.Key + System.Environment.NewLine);
                            // Retrieve the FeatureType
                            DBDictionary fc = OpenFeatureClassDictionary(db, entry.Key, tr, OpenMode.ForRead);
                            // GetAt throws when a class has no FeatureType entry, so every listed
                            // class must hold both a FeatureType and a FeatureQuery Xrecord.
                            Xrecord oXRFeatureType = (Xrecord)tr.GetObject(fc.GetAt("FeatureType"), OpenMode.ForRead, false);
                            // The format string uses only index 1, so just each value is printed,
                            // not its type code.
                            foreach (TypedValue tv in oXRFeatureType.Data.AsArray())
                            ed.WriteMessage(string.Format("FeatureType = {1}", tv.TypeCode, tv.Value) + System.Environment.NewLine);

                            // Retrieve the FeatureQuery
                            Xrecord oXRFeatureQuery = (Xrecord)tr.GetObject(fc.GetAt("FeatureQuery"), OpenMode.ForRead, false);
                            ResultBuffer oRBFeatureQuery = oXRFeatureQuery.Data;
                            // Each query term is printed with its DXF group code; for example, a
                            // layer condition prints TypeCode=8, Value=Roads.
                            foreach (TypedValue tv1 in oXRFeatureQuery.Data.AsArray())
                            ed.WriteMessage(string.Format("TypeCode={0}, Value={1}", tv1.TypeCode, tv1.Value) + System.Environment.NewLine);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The named objects dictionary is opened in the requested mode, so in write mode it is
        /// already writable when SetAt adds to it.
        /// </summary>
        private DBDictionary OpenFeatureDatasetDictionary(Database db, Transaction t, OpenMode mode)
        {
            DBDictionary db_dict;
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                // GetAt throws when the key is absent, and the catch below treats any exception as
                // not found.
                db_dict = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                return db_dict;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    // Cannot add a new dictionary unless opened for write...
                    return null;
                else
                {
                    // OK, now we can add
                    db_dict = new DBDictionary();
                    nod.SetAt(FC_DictName, db_dict);
                    // Registering the new object with the transaction ties it to that
                    // transaction's commit or abort; it is then reopened by id in the requested
                    // mode.
                    t.AddNewlyCreatedDBObject(db_dict, true);

                    db_dict = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                    return db_dict;
                }
            }
        }
        private DBDictionary OpenFeatureClassDictionary(Database db, String name, Transaction t, OpenMode mode)
        {
            // In write mode the parent is created as needed, so on an empty drawing this builds
            // both ESRI_FEATURES and the class dictionary. In read mode a null parent makes
            // fc.GetAt throw, and the catch turns that into null.
            DBDictionary fc = OpenFeatureDatasetDictionary(db, t, mode);
            try
            {
                DBDictionary fcl = (DBDictionary)t.GetObject(fc.GetAt(name), mode, false);
                return fcl;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    return null;
                else
                {
                    DBDictionary fcldict = new DBDictionary();
                    fc.SetAt(name, fcldict);
                    t.AddNewlyCreatedDBObject(fcldict, true);
                    fcldict = (DBDictionary)t.GetObject(fc.GetAt(name), mode, false);
                    return fcldict;
                }
            }
        }
        private DBDictionary OpenFeatureClassAttributeDictionary(Database db, String name, Transaction t, OpenMode mode)
        {
            // The same find-or-create pattern applies one level deeper, to the class dictionary's
            // ESRI_ATTRIBUTES subdictionary.
            DBDictionary fcl = OpenFeatureClassDictionary(db, name, t, mode);
            try
            {
                DBDictionary fclattr = (DBDictionary)t.GetObject(fcl.GetAt(FC_Attr), mode, false);
                return fclattr;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    return null;
                else
                {
                    DBDictionary fcattr = new DBDictionary();
                    fcl.SetAt(FC_Attr, fcattr);
                    t.AddNewlyCreatedDBObject(fcattr, true);
                    fcattr = (DBDictionary)t.GetObject(fcl.GetAt(FC_Attr), mode, false);
                    return fcattr;
                }
            }
        }
    }
}
