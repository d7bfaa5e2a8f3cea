/*
 * Stores a list of strings as an Xrecord under a named key in a database object's extension
 * dictionary, and creates that dictionary first if the object has none. The work runs inside its
 * own transaction on the working database. The strings are packed into a ResultBuffer using the
 * caller's DXF code. An existing entry is replaced only when OverWrite is true. Any exception is
 * shown in a message box and not passed back to the caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GlobalFunction.SS
{
    public class clsXrecordFuncs
    {
        /// <summary>
        /// Add extenstion XRecord with key and values with key provided 
        /// </summary>
        /// <param name="cDBObject">Current Acad Object</param>
        /// <param name="KeyName">Key setup of the XRecord</param>
        /// <param name="Values">Values add with XRecord </param>
        /// <param name="OverWrite">Overrite if key already exist</param>
        /// <param name="cDoce">Dxf code for the particular Values</param>
        public static void AddXRecord(DBObject cDBObject, string KeyName, IList<string> Values, bool OverWrite, DxfCode cDoce)
        {
            try
            {
                Transaction cTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                // Changes are kept only when Commit runs at the end; if an exception skips it,
                // disposing the transaction rolls everything back.
                using (cTransaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {

                    // The id is taken from the caller's object before it is reopened; a null id
                    // means the object has no extension dictionary yet.
                    ObjectId cId = cDBObject.ExtensionDictionary;
                    //  
                    // Open the object for read, and see if there is 
                    // an extension dictionary attached 
                    // 
                    cDBObject = cTransaction.GetObject(cDBObject.ObjectId, OpenMode.ForRead);
                    //
                    if (cId.IsNull)
                    {
                        // The object was opened ForRead, so it has to be upgraded to write before
                        // a dictionary can be attached to it.
                        cDBObject.UpgradeOpen();
                        cDBObject.CreateExtensionDictionary();
                        cId = cDBObject.ExtensionDictionary;
                    }
                    // 
                    // Open the extension dictionary for write
                    // 
                    using (DBDictionary cDBDict = (DBDictionary)cTransaction.GetObject(cId, OpenMode.ForWrite, false))
                    {
                        ResultBuffer buffer = new ResultBuffer();
                        string valList = "";
                        // For every key except ADCS_Childs, each string becomes its own
                        // TypedValue, so {"A","B"} gives two entries with the same DXF code.
                        if (KeyName != null && KeyName != "ADCS_Childs")
                        {
                            foreach (string data in Values)
                            {
                           
                                TypedValue type = new TypedValue((int)cDoce, data);
                                buffer.Add(type);
                            }
                        }
                        else if (KeyName != null && KeyName == "ADCS_Childs")
                        {
                            // ADCS_Childs is stored as a single comma-joined value instead, so
                            // {"A","B","C"} becomes one TypedValue "A,B,C".
                            foreach (string data in Values)
                            {
                          
                                // The first value starts the list, which keeps a leading comma out
                                // of the result.
                                if (valList!=null && valList.Length == 0)
                                    valList = data;
                                else
                                    valList = valList + "," + data;
                            }
                            TypedValue type = new TypedValue((int)cDoce, valList);
                            buffer.Add(type);
                        }
                        Xrecord xrec = null;

                        // When the key exists and OverWrite is false, nothing is written and the
                        // stored record is left as it is.
                        if (cDBDict.Contains(KeyName))
                        {
                            if (OverWrite)
                            {
                                xrec = (Xrecord)cTransaction.GetObject(cDBDict.GetAt(KeyName), OpenMode.ForWrite);
                                xrec.Data = buffer;
                                xrec.Close();
                                buffer.Dispose();
                            }
                        }
                        else
                        {
                            xrec = new Xrecord();
                            xrec.Data = buffer;
                            cDBDict.SetAt(KeyName, xrec);
                            // The new record is registered with the transaction so that it is
                            // committed or rolled back together with the dictionary change.
                            cTransaction.AddNewlyCreatedDBObject(xrec, true);
                            buffer.Dispose();
                        }
                    }
                    cTransaction.Commit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " AddXRecord", "VALVANIX Toolbar");
            }
        }
    }
}
