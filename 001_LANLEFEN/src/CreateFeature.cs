/*
 * Stores feature-class definitions in the drawing's named objects dictionary as a tree of
 * dictionaries, and offers a command that gives a picked entity an extension dictionary.
 * CreateFeatureClass walks each layer key, opens or creates that key's dictionary beneath the
 * top-level FC_DictName dictionary, writes two Xrecords (a type text and the layer name), commits,
 * and then passes the key's field definitions to AddFields.AddAttributeDefinitions. The Open
 * helpers chain upward: the attribute helper opens the class dictionary, which opens the dataset
 * dictionary, which opens the named objects dictionary. Each helper creates a missing entry only
 * in ForWrite mode and otherwise returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace LANLEFEN
{
    public class CreateFeature
    {
        /// <summary>
        /// These names are stored in the drawing as dictionary keys; changing them means lookups no
        /// longer find entries already written under the old names.
        /// </summary>
        static string FC_DictName = "ESRI_FEATURES";
        static string FC_Type = "FeatureType";
        static string FC_Query = "FeatureQuery";
        static string FC_Attr = "ESRI_Attributes";
        // The CommandMethod attribute can be applied to any public  member 
        // function of any public class.
        // The function should take no arguments and return nothing.
        // If the method is an intance member then the enclosing class is 
        // intantiated for each document. If the member is a static member then
        // the enclosing class is NOT intantiated.
        //
        // NOTE: CommandMethod has overloads where you can provide helpid and
        // context menu.
        [CommandMethod("CreateFeatureClass")]
        public static void SetAttributes()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;             
                // Only the first selected ID is used; an empty selection makes SelectedIds[0]
                // throw, and the catch shows the message in a dialog.
                List<ObjectId> SelectedIds = commandFunctions.GetEntsOnScreen("*", "*");
                Entity SelectedEnt = null;
                using (DocumentLock docLock = doc.LockDocument())
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        SelectedEnt = (Entity)tr.GetObject(SelectedIds[0], OpenMode.ForWrite);
                        ObjectId ExtensionDictionaryId = SelectedEnt.ExtensionDictionary;

                        // Both flags are tested, so an erased dictionary is replaced just like a
                        // missing one.
                        if ((ExtensionDictionaryId.IsNull | ExtensionDictionaryId.IsErased) == true)
                        {
                            SelectedEnt.CreateExtensionDictionary();

                        }
                        // Without the commit, the new extension dictionary would be rolled back
                        // when the transaction is disposed.
                        tr.Commit();
                    }
                }
    
            }
            catch (System.Exception ex)
            {

                MessageBox.Show(ex.Message,"VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// DicLayInfo maps a layer name to values whose first element is stored as the feature
        /// type; DicFieldsInfo may map the same name to field definitions. Returns the class
        /// dictionary of the last key processed, a new unsaved DBDictionary when DicLayInfo has no
        /// usable keys, or null when there is no database or a step throws.
        /// </summary>
        public static DBDictionary CreateFeatureClass(Dictionary<string, List<string>> DicLayInfo, Dictionary<string, Dictionary<string, List<string>>> DicFieldsInfo)
        {
            try
            {
                DBDictionary outPutDict = new DBDictionary();
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (db != null)
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(db);
                    // A single lock covers the transactions for every key and is released after
                    // the loop, or when a key fails.
                    using (DocumentLock docLock = doc.LockDocument())
                    {
                        foreach (string Key in DicLayInfo.Keys)
                        {
                            // Empty keys are skipped before any transaction is started.
                            if (Key == "" || Key == null)
                                continue;
                            // A key with no entry in DicFieldsInfo passes this empty,
                            // case-insensitive dictionary on to AddAttributeDefinitions.
                            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> AddInfo = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                            using (Transaction t = db.TransactionManager.StartTransaction())
                            {
                                if (DicFieldsInfo.ContainsKey(Key))
                                {
                                    AddInfo = DicFieldsInfo[Key];
                                }
                                // LayInfo must hold at least one value; an empty list makes
                                // LayInfo[0] throw, which stops the loop and returns null while
                                // earlier keys stay committed.
                                List<string> LayInfo = DicLayInfo[Key];



                                // ForWrite makes the helpers create the top-level and per-layer
                                // dictionaries on first use, so a fresh drawing needs no setup.
                                outPutDict = OpenFeatureClassDictionary(db, Key, t, OpenMode.ForWrite);
                                Xrecord xRec = new Xrecord();
                                xRec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, LayInfo[0]));
                                // Each new Xrecord is first stored in the dictionary and then
                                // registered with the transaction, so it is committed with the
                                // dictionary.
                                outPutDict.SetAt(FC_Type, xRec);
                                t.AddNewlyCreatedDBObject(xRec, true);


                                Xrecord xRec2 = new Xrecord();
                                // The layer name is stored with the layer-name DXF group code,
                                // unlike the type, which uses the text code.
                                xRec2.Data = new ResultBuffer(new TypedValue((int)DxfCode.LayerName, Key));
                                outPutDict.SetAt(FC_Query, xRec2);
                                t.AddNewlyCreatedDBObject(xRec2, true);

                                t.Commit();
                            }

                            // This runs after the commit and outside the transaction, so the
                            // dictionary entries for this key are kept even if adding attribute
                            // definitions fails.
                            AddFields.AddAttributeDefinitions(Key, AddInfo);
                        
                        }
                        return outPutDict;
                    }
                }
            }
            catch (System.Exception ex)
            {

                MessageBox.Show(ex.Message,"VALVANIX Toolbar");
            }

            return null;
        }
        /// <summary>
        /// Returns the top-level FC_DictName dictionary. In ForWrite mode a missing one is added to
        /// the named objects dictionary and reopened through the transaction; in ForRead mode null
        /// is returned.
        /// </summary>
        static DBDictionary OpenFeatureDatasetDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
        {
            DBDictionary fd;
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                // GetAt throws when the key is absent, and the catch uses that to detect a missing
                // entry.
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
        /// Opens or creates the dictionary named name beneath the top-level one. In ForRead mode
        /// with no top-level dictionary, fd is null, so fd.GetAt throws and the catch returns null.
        /// </summary>
        static DBDictionary OpenFeatureClassDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, string name, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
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
        /// Adds a third level under FC_Attr inside a class dictionary, following the same
        /// create-only-on-write rule.
        /// </summary>
        static DBDictionary OpenFeatureClassAttributeDictionary(Autodesk.AutoCAD.DatabaseServices.Database db, string name, Autodesk.AutoCAD.DatabaseServices.Transaction t, Autodesk.AutoCAD.DatabaseServices.OpenMode mode)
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
