/*
 * Attaches attribute data to a drawing entity through AutoCAD extension dictionaries and named
 * dictionaries. AddAttributesToEnt takes the first id returned by commandFunctions.GetEntsOnScreen
 * and makes sure that entity has an extension dictionary in one transaction. In a second
 * transaction it adds an ESRI_Attributes sub-dictionary filled with four sample Xrecords, unless
 * one is already there. The three private Open helpers form a chain from the drawing's named
 * objects dictionary down to ESRI_FEATURES, then a named feature class, then its ESRI_Attributes
 * dictionary. Each helper calls the one above it and shares the caller's transaction and open
 * mode.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace LANLEFEN
{
    public class AddAttributesToEntity
    {
        // Names of our top-level
        // features dictionary, and
        // the attribute dictionary we define
        private static string FC_DictName = "ESRI_FEATURES";
        /// <summary>
        /// FC_Attr is the key of the attribute sub-dictionary, both under an entity's extension
        /// dictionary and under a feature-class dictionary; the dataset helper below uses its own
        /// local constant with the same text as FC_DictName.
        /// </summary>
        private static string FC_Attr = "ESRI_Attributes";
        public static void AddAttributesToEnt()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
         
            // Only the first id is used; an empty list makes the index throw before any lock or
            // transaction is taken.
            List<ObjectId> ObjIDs = commandFunctions.GetEntsOnScreen("*", "*");
            Entity ent = null;
            //attach extension dictionary to entity
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction myT = doc.Database.TransactionManager.StartTransaction())
                {
                    ent = (Entity)myT.GetObject(ObjIDs[0], OpenMode.ForWrite, false);
                    // Check for an extension dictionary, create if missing

                    ObjectId edId = ent.ExtensionDictionary;
                    // An erased dictionary id counts as missing, so a fresh extension dictionary
                    // is created instead of reusing the erased one.
                    if (edId.IsNull || edId.IsErased)
                        ent.CreateExtensionDictionary();

                    // Committing here saves the new extension dictionary, so the second
                    // transaction can open it by id.
                    myT.Commit();
                }
            }

            using (Transaction myT = doc.Database.TransactionManager.StartTransaction())
            {

                using (DocumentLock docLock = doc.LockDocument())
                {
                    // The entity is reopened by id because the object obtained in the first
                    // transaction belonged to a transaction that has already been committed.
                    ent = (Entity)myT.GetObject(ent.ObjectId, OpenMode.ForWrite, false);
                    ObjectId edId = ent.ExtensionDictionary;

                    DBDictionary ed =
                        (DBDictionary)myT.GetObject(edId, OpenMode.ForWrite);
                    try
                    {
                        // GetAt throws when the key is absent, so the catch block below is the
                        // create path; when the sub-dictionary already exists nothing is written
                        // and the commit changes nothing.
                        ObjectId at = ed.GetAt(FC_Attr);
                    }
                    catch (System.Exception Ex)
                    {

                        // A nested dictionary, not an Xrecord, is stored under FC_Attr, so each
                        // field can get its own Xrecord keyed by field name.
                        DBDictionary xRecord = new DBDictionary();

                        ObjectId id = ed.SetAt(FC_Attr, xRecord);

                        // Each new object is added to the transaction right after SetAt gives it
                        // an owner, so it is saved on commit.
                        myT.AddNewlyCreatedDBObject(xRecord, true);

                        DBDictionary fc =
                      (DBDictionary)myT.GetObject(id, OpenMode.ForWrite);

                        // Each Xrecord holds one typed value: Field1 and Field2 are text, Field3
                        // is the 16-bit integer 50, and Field4 is the real 321.23.
                        Xrecord sr = new Xrecord();
                        sr.Data = new ResultBuffer(
                                      new TypedValue((int)DxfCode.Text, "Value1")
                                  );
                        fc.SetAt("Field1", sr);
                        myT.AddNewlyCreatedDBObject(sr, true);

                        sr = new Xrecord();
                        sr.Data = new ResultBuffer(
                                      new TypedValue((int)DxfCode.Text, "Value2")
                                  );
                        fc.SetAt("Field2", sr);
                        myT.AddNewlyCreatedDBObject(sr, true);


                        sr = new Xrecord();
                        sr.Data = new ResultBuffer(
                                      new TypedValue((int)DxfCode.Int16, 50)
                                  );
                        fc.SetAt("Field3", sr);
                        myT.AddNewlyCreatedDBObject(sr, true);



                        sr = new Xrecord();
                        sr.Data = new ResultBuffer(
                                      new TypedValue((int)DxfCode.Real, 321.23)
                                  );
                        fc.SetAt("Field4", sr);
                        myT.AddNewlyCreatedDBObject(sr, true);
                    }

                    myT.Commit();
                }
            }

        }

        // Open the FeatureClasses dictionary - with an input transaction

        static DBDictionary OpenFeatureDatasetDictionary(Database db, Transaction t, OpenMode mode)
        {
            const string dictName = "ESRI_FEATURES";

            // The dataset dictionary hangs off the drawing's named objects dictionary, which is
            // opened in the same mode as the requested result.
            DBDictionary nod =
              (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);

            // The bare catch treats any failure of the lookup as a missing key. In write mode the
            // dictionary is created, then fetched again by key so it comes back opened in the
            // requested mode. In read mode the method returns null.
            try
            {
                DBDictionary fd = (DBDictionary)t.GetObject(nod.GetAt(dictName), mode, false);
                return fd;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary ndict = new DBDictionary();

                    nod.SetAt(dictName, ndict);
                    t.AddNewlyCreatedDBObject(ndict, true);
                    DBDictionary fd = (DBDictionary)t.GetObject(nod.GetAt(dictName), mode, false);
                    return fd;
                }
                else return null;
            }
        }

        static DBDictionary OpenFeatureClassDictionary(
          Database db, string name,
          Transaction t, OpenMode mode)
        {
            // In read mode fds can be null. GetAt on it then throws inside the try, so the catch
            // returns null, and a missing level anywhere in the chain yields null to the caller.
            DBDictionary fds = OpenFeatureDatasetDictionary(db, t, mode);

            try
            {
                DBDictionary fc =
                  (DBDictionary)t.GetObject(fds.GetAt(name), mode, false);
                return fc;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary ndict = new DBDictionary();

                    fds.SetAt(name, ndict);
                    t.AddNewlyCreatedDBObject(ndict, true);
                    DBDictionary fc =
                      (DBDictionary)t.GetObject(fds.GetAt(name), mode, false);
                    return fc;
                }
                else return null;
            }
        }
        /// <summary>
        /// Completes the chain ESRI_FEATURES / name / ESRI_Attributes. With OpenMode.ForWrite, each
        /// missing level is created in the caller's transaction, which the caller must still
        /// commit.
        /// </summary>
        static DBDictionary OpenFeatureClassAttributeDictionary(
         Database db, string name, Transaction t, OpenMode mode)
        {
            DBDictionary fc = OpenFeatureClassDictionary(db, name, t, mode);

            try
            {
                DBDictionary au =
                  (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                return au;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary ndict = new DBDictionary();

                    fc.SetAt(FC_Attr, ndict);
                    t.AddNewlyCreatedDBObject(ndict, true);
                    DBDictionary fd = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                    return fd;
                }
                else return null;
            }
        }
    }
}
