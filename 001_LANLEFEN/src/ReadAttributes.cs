/*
 * Implements the ListAttributes command: the user picks one entity, and the command prints the
 * entries stored under ESRI_ATTRIBUTES in that entity's extension dictionary. It follows the chain
 * from entity to extension dictionary, to the ESRI_ATTRIBUTES dictionary, then to each Xrecord,
 * all read-only inside one transaction. For each entry it prints the key, the type code and the
 * value. A missing, erased or wrongly typed link anywhere in that chain ends the command without
 * output.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace LANLEFEN
{
    public class ReadAttributes
    {

        [CommandMethod("ListAttributes")]
        public void ListAttributes()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptSelectionOptions pSelOpts = new PromptSelectionOptions();
            pSelOpts.MessageForAdding = "\nSelect object to list: ";
            pSelOpts.AllowDuplicates = false;
            // SingleOnly ends selection after the first pick, so the set holds one object.
            pSelOpts.SingleOnly = true;

            PromptSelectionResult pSelRes = ed.GetSelection(pSelOpts);

            // Any other status, such as a cancelled pick, leaves the command without output.
            if (pSelRes.Status == PromptStatus.OK)
            {
                SelectionSet ss = pSelRes.Value;

                ObjectId[] idaSSObjs = ss.GetObjectIds();
                // Only the first id is used; with SingleOnly there is no other.
                ObjectId selectedObjectId = idaSSObjs[0];

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Passing true allows an erased entity to be opened, so this call does not
                    // fail on one.
                    Entity ent = (Entity)tr.GetObject(selectedObjectId, OpenMode.ForRead, true);
                    ObjectId extDictId = ent.ExtensionDictionary;
                    // An entity without an extension dictionary has a null id here, so the whole
                    // chain is skipped.
                    if (!extDictId.IsNull && !extDictId.IsErased)
                    {
                        DBObject obj = tr.GetObject(extDictId, OpenMode.ForRead);
                        DBDictionary extDict = obj as DBDictionary;
                        if (extDict != null)
                        {
                            // GetAt is reached only after Contains succeeds, so a missing key
                            // never throws here.
                            if (extDict.Contains("ESRI_ATTRIBUTES"))
                            {
                                ObjectId ExtAttributesId = extDict.GetAt("ESRI_ATTRIBUTES");
                                if (!ExtAttributesId.IsNull && !ExtAttributesId.IsErased)
                                {
                                    DBObject attObj = tr.GetObject(ExtAttributesId, OpenMode.ForRead);
                                    DBDictionary ESRIAttributeDict = attObj as DBDictionary;
                                    if (ESRIAttributeDict != null)
                                    {
                                        // Each entry's key is printed as the name, and its value
                                        // is the id of an object that should be an Xrecord; the
                                        // as-cast below skips other object types.
                                        foreach (DBDictionaryEntry entry in ESRIAttributeDict)
                                        {
                                            ObjectId xRecordEntryId = entry.Value;
                                            DBObject xRecordObj = tr.GetObject(xRecordEntryId, OpenMode.ForRead);
                                            Xrecord xRecord = xRecordObj as Xrecord;

                                            if (xRecord != null)
                                            {
                                                if (xRecord.Data != null)
                                                {
                                                    // Only the first TypedValue of each Xrecord is read;
                                                    // any further values are ignored.
                                                    var iter = xRecord.Data.GetEnumerator();
                                                    iter.MoveNext();
                                                    TypedValue tVal = iter.Current;

                                                    bool once = true;

                                                    // Output per entry is a newline, the key, the
                                                    // numeric type code in parentheses, " = " and the
                                                    // value; for example, key NAME holding TypedValue(1,
                                                    // "Main") prints NAME(1) = Main.
                                                    ed.WriteMessage("\n");
                                                    ed.WriteMessage(entry.Key);
                                                    ed.WriteMessage("(");
                                                    ed.WriteMessage(tVal.TypeCode.ToString());
                                                    ed.WriteMessage(")");
                                                    ed.WriteMessage(" = ");
                                                    ed.WriteMessage(tVal.Value.ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
