/*
 * Defines the attribute schema of a feature class in the drawing's named objects dictionary.
 * AddAttributeDefinitions opens the ESRI_FEATURES / layer name / ESRI_Attributes dictionary chain
 * through the three private helpers, which create any missing level. It then stores one Xrecord
 * per field, holding an empty or zero value of that field's type. Each helper calls the one above
 * it with the same transaction and mode, so everything they create is saved by the single commit
 * in AddAttributeDefinitions.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
namespace LANLEFEN
{
    public class AddFields
    {

        private static string FC_DictName = "ESRI_FEATURES";
        private static string FC_Attr = "ESRI_Attributes";

        /// <summary>
        /// LayName selects the feature-class dictionary. Each key of DicFieldsInfo is a field name,
        /// and the first element of its list is the type name, compared case-insensitively through
        /// ToUpper. Example: {"NAME": ["String"], "COUNT": ["Integer"]} yields NAME holding empty
        /// text and COUNT holding Int32 0.
        /// </summary>
        public static void AddAttributeDefinitions(string LayName, Dictionary<string, List<string>> DicFieldsInfo)
        {
            Database acDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            // The document is looked up from the database, so the lock below belongs to the same
            // drawing the transaction edits.
            Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(acDB);
            // Released after the commit, so the lock covers the whole transaction, and also when
            // a step throws.
            using (DocumentLock docLock = activeDoc.LockDocument())
            {
                using (Transaction tr = acDB.TransactionManager.StartTransaction())
                {
                    // ForWrite makes the helpers create any missing level, so a dictionary
                    // returned here is not null.
                    DBDictionary FCClassDic = OpenFeatureClassAttributeDictionary(acDB, LayName, tr, OpenMode.ForWrite);

                    foreach (string fieldName in DicFieldsInfo.Keys)
                    {
                        // An empty list throws at index 0, and the transaction is disposed without
                        // a commit, discarding everything written so far.
                        List<string> attrDefFields = DicFieldsInfo[fieldName]; // [0] -> Type
                        // This Xrecord is replaced in every matched branch. For a type other than
                        // STRING, DATE, INTEGER or DOUBLE it is never added to a dictionary, and
                        // the field is skipped.
                        Xrecord Attrecord = new Xrecord();

                        // DATE fields use the text code, so a date value is kept as a string.
                        if (attrDefFields[0].ToUpper() == "STRING" || attrDefFields[0].ToUpper() == "DATE")
                        {
                            Attrecord = new Xrecord();
                            Attrecord.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, ""));
                            FCClassDic.SetAt(fieldName, Attrecord);

                            tr.AddNewlyCreatedDBObject(Attrecord, true);
                        }
                        else if (attrDefFields[0].ToUpper() == "INTEGER")
                        {
                            Attrecord = new Xrecord();
                            // INTEGER maps to the 32-bit code Int32, unlike the 16-bit sample
                            // written in AddAttributesToEntity, and DOUBLE maps to Real.
                            Attrecord.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, 0));
                            FCClassDic.SetAt(fieldName, Attrecord);

                            tr.AddNewlyCreatedDBObject(Attrecord, true);
                        }
                        else if (attrDefFields[0].ToUpper() == "DOUBLE")
                        {
                            Attrecord = new Xrecord();
                            Attrecord.Data = new ResultBuffer(new TypedValue((int)DxfCode.Real, 0.0));
                            FCClassDic.SetAt(fieldName, Attrecord);

                            tr.AddNewlyCreatedDBObject(Attrecord, true);
                        }
                    }

                    // The new dictionaries and Xrecords become part of the drawing only through
                    // this commit.
                    tr.Commit();
                }
            }
        }



        // Open the FeatureClasses dictionary - with an input transaction
        static DBDictionary OpenFeatureDatasetDictionary(Database db, Transaction t, OpenMode mode)
        {
            // This copy reads the dataset name from FC_DictName. The logic is otherwise the same:
            // look the key up, and on any exception either create it in write mode or return null
            // in read mode.
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                DBDictionary fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                return fd;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary ndict = new DBDictionary();
                    nod.SetAt(FC_DictName, ndict);
                    t.AddNewlyCreatedDBObject(ndict, true);
                    // The new dictionary is fetched again by key, so the returned object is opened
                    // through the transaction in the requested mode.
                    DBDictionary fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                    return fd;
                }
                else
                    return null;
            }
        }

        static DBDictionary OpenFeatureClassDictionary(Database db, string name, Transaction t, OpenMode mode)
        {
            // A null fds in read mode makes GetAt throw inside the try, so the catch returns null
            // and the missing level propagates down the chain.
            DBDictionary fds = OpenFeatureDatasetDictionary(db, t, mode);
            try
            {
                DBDictionary fc = (DBDictionary)t.GetObject(fds.GetAt(name), mode, false);
                return fc;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary ndict = new DBDictionary();

                    fds.SetAt(name, ndict);
                    t.AddNewlyCreatedDBObject(ndict, true);
                    DBDictionary fc = (DBDictionary)t.GetObject(fds.GetAt(name), mode, false);
                    return fc;
                }
                else
                   return null;
            }
        }

        static DBDictionary OpenFeatureClassAttributeDictionary(Database db, string name, Transaction t, OpenMode mode)
        {
            DBDictionary fc = OpenFeatureClassDictionary(db, name, t, mode);

            try
            {
                DBDictionary au = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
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
                else
                   return null;
            }
        }

    }

}
