/*
 * This code backs an AutoCAD plug-in. It reads a password-protected configuration workbook with
 * EPPlus into case-insensitive dictionaries: coded domains, field mappings, layer settings,
 * validations and split rules. It stores and reads per-entity attribute values as Xrecords in
 * extension dictionaries, and wraps drawing operations such as selection, layer and linetype
 * edits, zooming, splitting curves and copying XData or Map object data. The workbook readers
 * build on each other: DataTypeVal calls DicDomins to size its column range, and DicForDomians
 * joins the two results. Attribute writes flow through AddXRecord, which stores "field|value"
 * strings under a layer-named key, and then through SetOldXrecord and SetNetXrecord, which reread
 * that list and write one typed Xrecord per field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using OfficeOpenXml;
using System.IO;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map;
using System.Linq;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;
using AcadApp = Autodesk.AutoCAD.Interop;
using static LANLEFEN.User_SyroRios;
using System.Data;

namespace LANLEFEN
{
    /// <summary>
    /// Apart from the instance command EditXrecordForEntity, every member is static, so callers use
    /// the helpers without creating an instance; the Selenty field is the only state the class
    /// itself keeps between calls.
    /// </summary>
    public class commandFunctions
    {
        /// <summary>
        /// Set by EditXrecordForEntity to the single picked entity just before the dialog opens. It
        /// keeps its last value between runs and is not cleared when a later selection is cancelled
        /// or holds more than one entity.
        /// </summary>
        public static Entity Selenty;

        #region Tool

        /// <summary>
        /// update the Xrecords of selected entity
        /// </summary>
        public void EditXrecordForEntity()
        {
            try
            {
                int xData = 5002;
                int xStyle = 5003;

                Document DDoc_F = acApp.DocumentManager.MdiActiveDocument;

                // Both filters are "*", so any entity on any layer qualifies; passing true makes
                // the prompt end after one pick. A null return from the selection helper would
                // throw at the Count check below and end up in this method's catch.
                List<ObjectId> AlEntitis = GetEntsOnScreen("*", "*", true);

                // Anything other than exactly one picked entity, including a cancelled prompt that
                // yields an empty list, ends the command without a message and without opening the
                // dialog.
                if (AlEntitis.Count != 1)
                {
                    return;
                }

                DBObject DObj1 = ObjectIdToDbObject(DDoc_F, AlEntitis[0]);

                // The entity comes back opened read-only from a transaction that has already been
                // committed, so it is used here only to read properties such as its type and
                // Layer.
                Selenty = ObjectIdToDbObject(DDoc_F, AlEntitis[0]) as Autodesk.AutoCAD.DatabaseServices.Entity;
                // Only lightweight polylines get an on-screen outline; every other entity type
                // goes straight to the dialog.
                if (Selenty is Polyline)
                {
                    using (ResultBuffer recbuf = new ResultBuffer())
                    {
                        Point3dCollection pc = GetPoints(Selenty as Autodesk.AutoCAD.DatabaseServices.Polyline);
                        // Each pair of consecutive vertices contributes one segment made of three
                        // typed values, so n vertices give n-1 segments. Example: 4 vertices give
                        // 3 segments and 9 values. GetPoints does not repeat the first vertex, so
                        // the closing side of a closed polyline is not part of the outline.
                        for (int i = 0; i < pc.Count - 1; i++)
                        {
                            recbuf.Add(new TypedValue(xStyle, 5));
                            recbuf.Add(new TypedValue(xData, new Point2d(pc[i].X, pc[i].Y)));
                            recbuf.Add(new TypedValue(xData, new Point2d(pc[i + 1].X, pc[i + 1].Y)));
                        }

                        // DrawVectors paints temporary graphics in the editor only; nothing is
                        // added to the drawing database. The identity matrix means the vertex
                        // coordinates are drawn exactly as read.
                        DDoc_F.Editor.DrawVectors(recbuf, Matrix3d.Identity);
                        // Puts keyboard focus back on the drawing view after the vectors are
                        // drawn.
                        Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
                    }
                }

                FrmXrecord frmXrecord = new FrmXrecord(true);
                // The dialog title is set to the picked entity's layer name. The dialog is shown
                // modally, so the command returns only after the form closes.
                frmXrecord.Text = Selenty.Layer;
                frmXrecord.ShowDialog();
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message, "VALVANIX Toolbar"); }
        }
        #endregion Tool

        #region Common Functions

        /// <summary>
        /// Create Dictionary of Domains
        /// </summary>
        /// <param name="ExcelPath"></param>
        /// <returns></returns>
        public static Dictionary<string, List<string>> DicDomins(string ExcelPath)
        {
            // The dictionary compares keys case-insensitively, and names are also stored
            // upper-cased below. That is why callers can look up keys such as
            // "ASBUILTSUBMISSIONSTAGEDOMAIN" whatever casing the sheet uses.
            Dictionary<string, List<string>> DicDomnInfo = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                FileInfo fl = new FileInfo(ExcelPath);
                // The workbook is opened with the password from Configuration. A missing file, a
                // wrong password or a missing sheet throws; the catch shows the message and
                // returns whatever was collected before the failure.
                using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                {
                    ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["Coded_Domains"];

                    int rowCount = xlWorksheet.Dimension.End.Row;
                    int colCount = xlWorksheet.Dimension.End.Column;

                    // Row 1 holds the sheet's headers, so data rows start at row 2 and run to the
                    // last used row.
                    for (int i = 2; i <= rowCount; i++)
                    {
                        string DomName = "";
                        string Domakey = string.Empty;
                        string Domvalue = string.Empty;
                        List<string> DomList = new List<string>();

                        // Only columns 1 to 3 are read: domain name, pipe-separated codes and
                        // pipe-separated descriptions. Later columns are visited but ignored.
                        for (int j = 1; j <= colCount; j++)
                        {
                            if (j == 1)
                            {
                                DomName = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else if (j == 2)
                            {
                                Domakey = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else if (j == 3)
                            {
                                Domvalue = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                        }
                        // A row missing either list skips the pairing step but still reaches the
                        // add below, so its domain is registered with an empty list.
                        if (Domakey != string.Empty && Domvalue != string.Empty)
                        {

                            // The two cells are parallel pipe-separated lists, and each position
                            // becomes one "code@description" string. Example: codes "1|2" and
                            // descriptions "Open|Closed" give ["1@Open", "2@Closed"].
                            string[] domaKeyList = Domakey.Split(new char[] { '|' });
                            string[] domaValueList = Domvalue.Split(new char[] { '|' });
                            if (domaKeyList.Length == domaValueList.Length)
                            {
                                for (int j = 0; j < domaKeyList.Length; j++)
                                {
                                    string strVal1 = domaKeyList[j] + "@" + domaValueList[j];
                                    DomList.Add(strVal1);
                                }
                            }
                            else
                            {
                                // When the two lists differ in length, a warning naming the domain
                                // is shown and the row is skipped entirely, so that domain is not
                                // added at all.
                                MessageBox.Show(DomName + "   Domain Values not match with Domain Description", "VALVANIX Toolbar");
                                continue;
                            }
                        }
                        // The first row for a name wins; later rows with the same name in any
                        // casing are ignored, and rows with a blank name are dropped.
                        if (!DicDomnInfo.ContainsKey(DomName.ToUpper()) && DomName != "" && DomName != string.Empty && DomName != null)
                            DicDomnInfo.Add(DomName.ToUpper(), DomList);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return DicDomnInfo;
        }

        /// <summary>
        /// Get Dictionary of Datatype Values
        /// </summary>
        /// <param name="InputPath"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, List<string>>> DataTypeVal(string InputPath)
        {
            // The outer key is the layer name and the inner key the field name, both
            // case-insensitive. The value list holds that row's cells from column 3 onward, where
            // index 0 is the field's data type name read by SetNetXrecord.
            Dictionary<string, Dictionary<string, List<string>>> DicDataType = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                // An empty path returns the empty dictionary without touching any file. A null
                // path passes this check, fails when FileInfo is built, and the catch reports it.
                if (InputPath != string.Empty)
                {
                    FileInfo fl = new FileInfo(InputPath);
                    using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                    {
                        ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["Mapping"];

                        int rowCount = xlWorksheet.Dimension.End.Row;
                        int colCount = xlWorksheet.Dimension.End.Column;

                        // The same workbook is read a second time to count the entries of the
                        // submission-stage domain. If that domain is missing, the indexer throws
                        // KeyNotFoundException and the whole read ends in the catch with an empty
                        // result.
                        Dictionary<string, List<string>> DicDoms = DicDomins(InputPath);
                        int AsBltColCnt = DicDoms["ASBUILTSUBMISSIONSTAGEDOMAIN"].Count;
                        // This is the number of columns read per row: two key columns, then five
                        // value columns plus one per submission-stage domain entry. Example: 3
                        // entries give No = 10, so columns 3 to 10 add 8 values when the sheet is
                        // at least that wide.
                        int No = 7 + AsBltColCnt;
                        for (int i = 2; i <= rowCount; i++)
                        {
                            List<string> alDefltVal = new List<string>();
                            string layerName = "";
                            string FeildName = "";
                            string DfltValues = "";

                            for (int j = 1; j <= No; j++)
                            {
                                if (j == 1)
                                {
                                    layerName = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                                }
                                else if (j == 2)
                                {
                                    FeildName = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                                }
                                else if (j <= colCount)
                                {
                                    // Columns beyond the sheet's used width are skipped, so a
                                    // narrower sheet produces shorter value lists. Empty cells
                                    // inside the width become "" because Convert.ToString maps a
                                    // null cell value to an empty string.
                                    DfltValues = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                                    alDefltVal.Add(DfltValues);
                                }
                            }

                            // The first row seen for a layer creates its field dictionary; later
                            // rows for the same layer reuse it.
                            if (!DicDataType.ContainsKey(layerName))
                            {
                                Dictionary<string, List<string>> DicData = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                                DicData.Add(FeildName, alDefltVal);
                                DicDataType.Add(layerName, DicData);
                            }
                            else
                            {
                                Dictionary<string, List<string>> DicData = DicDataType[layerName];
                                if (!DicData.ContainsKey(FeildName))
                                {
                                    DicData.Add(FeildName, alDefltVal);
                                }
                                else
                                {
                                    // A repeated layer and field pair does not replace the
                                    // existing list. Only the last cell value read from the new
                                    // row is appended, so the list grows by exactly one entry per
                                    // duplicate row.
                                    DicData[FeildName].Add(DfltValues);
                                }
                                DicDataType[layerName] = DicData;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return DicDataType;
        }

        /// <summary>
        /// create a dictionary which is having Layername fieldname domainvalues as input
        /// </summary>
        /// <param name="DicDataType"></param>
        /// <param name="DicOfDoms"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, List<string>>> DicForDomians(Dictionary<string, Dictionary<string, List<string>>> DicDataType,
            Dictionary<string, List<string>> DicOfDoms)
        {
            Dictionary<string, Dictionary<string, List<string>>> DicDoms = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                // For every layer and field from DataTypeVal, the entry at index 2 of the value
                // list, which is sheet column 5, names the coded domain whose values apply to that
                // field.
                foreach (string Ke1 in DicDataType.Keys)
                {
                    Dictionary<string, List<string>> DicData = DicDataType[Ke1];

                    foreach (string Ke2 in DicData.Keys)
                    {
                        List<string> alStrVal = new List<string>();
                        List<string> ALms = DicData[Ke2];
                        // Fields with no domain name are skipped. A value list with fewer than
                        // three entries throws here instead, and the catch ends the whole pass,
                        // returning what was built up to that point.
                        if (ALms[2] == string.Empty || ALms[2] == "")
                        {
                            continue;
                        }
                        else
                        {
                            // DicDomins stores domain names upper-cased, so the lookup upper-cases
                            // too. A domain name that is not in DicOfDoms is skipped silently, and
                            // the field gets no entry.
                            if (DicOfDoms.ContainsKey(ALms[2].ToUpper()))
                            {
                                // alStrVal refers to the same List object held in DicOfDoms, not a
                                // copy. Anything later added through the result therefore also
                                // shows up in the domain dictionary.
                                alStrVal = DicOfDoms[ALms[2].ToUpper()];
                                if (!DicDoms.ContainsKey(Ke1))
                                {
                                    Dictionary<string, List<string>> DicData1 = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                                    DicData1.Add(Ke2, alStrVal);
                                    DicDoms.Add(Ke1, DicData1);
                                }
                                else
                                {
                                    Dictionary<string, List<string>> DicData2 = DicDoms[Ke1];
                                    if (!DicData2.ContainsKey(Ke2))
                                    {
                                        DicData2.Add(Ke2, alStrVal);
                                    }
                                    else
                                    {
                                        // If the field already has a list under this layer, the
                                        // domain entries are appended to it one by one instead of
                                        // replacing it.
                                        for (int i = 0; i < alStrVal.Count; i++)
                                        {
                                            DicData2[Ke2].Add(alStrVal[i]);
                                        }
                                    }
                                    DicDoms[Ke1] = DicData2;
                                }
                            }


                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return DicDoms;
        }

        /// <summary>
        /// Builds an empty four-column schema for point rows: integer OID, string LayerName, and
        /// double X and Y. It returns null only if creating a column throws.
        /// </summary>
        internal static DataTable GreatePointTable()
        {
            DataTable dtGraph = new DataTable();

            try
            {

                DataColumn Col1 = new DataColumn();
                Col1.DataType = System.Type.GetType("System.Int32");
                Col1.ColumnName = "OID";
                Col1.Caption = "OID";
                dtGraph.Columns.Add(Col1);

                DataColumn Col21 = new DataColumn();
                Col21.DataType = System.Type.GetType("System.String");
                Col21.ColumnName = "LayerName";
                Col21.Caption = "LayerName";
                dtGraph.Columns.Add(Col21);

                DataColumn Col2 = new DataColumn();
                Col2.DataType = System.Type.GetType("System.Double");
                Col2.ColumnName = "X";
                Col2.Caption = "X";
                dtGraph.Columns.Add(Col2);

                DataColumn Col3 = new DataColumn();
                Col3.DataType = System.Type.GetType("System.Double");
                Col3.ColumnName = "Y";
                Col3.Caption = "Y";
                dtGraph.Columns.Add(Col3);
            }
            catch (System.Exception)
            {
                return null;
            }

            return dtGraph;
        }

        public static Dictionary<string, string> GetChecks(string layName)
        {
            // ExcelPath is a static value shared from User_SyroRios.
            DicLayerInfo(ExcelPath);
            Dictionary<string, string> dicCheck = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                // A null or empty shared path yields an empty check dictionary, so callers get no
                // validations rather than an error.
                if (!string.IsNullOrEmpty(ExcelPath))
                {
                    FileInfo fl = new FileInfo(ExcelPath);
                    using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                    {
                        ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["Validations"];
                        int rowCount = xlWorksheet.Dimension.End.Row;
                        int colCount = xlWorksheet.Dimension.End.Column;
                        for (int i = 2; i <= rowCount; i++)
                        {
                            // Rows with an empty first cell are skipped. The layer name match is
                            // case-insensitive because both sides are upper-cased.
                            if (xlWorksheet.Cells[i, 1].Value != null)
                            {
                                string Name_Ld = (xlWorksheet.Cells[i, 1].Value).ToString();
                                if (Name_Ld.ToUpper() == layName.ToUpper())
                                {
                                    string value_Check = Convert.ToString(xlWorksheet.Cells[i, 2].Value);
                                    // A row for the layer with an empty check expression is
                                    // ignored. Column 3 holds the message shown for that check.
                                    if (!string.IsNullOrEmpty(value_Check))
                                    {
                                        string value_Msg = Convert.ToString(xlWorksheet.Cells[i, 3].Value);
                                        // A blank message falls back to "Invalid features". The
                                        // same check text appearing twice for one layer makes Add
                                        // throw, which ends the read in the catch and returns only
                                        // the checks gathered before it.
                                        dicCheck.Add(value_Check, string.IsNullOrEmpty(value_Msg) ? "Invalid features" : value_Msg);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return dicCheck;
        }

        /// <summary>
        /// Create Dictionary of DWgLayers
        /// </summary>
        /// <param name="ExcelPath"></param>
        /// <returns></returns>
        public static Dictionary<string, List<string>> DicLayerInfo(string ExcelPath)
        {
            // Maps each layer name in the DWG_Layers sheet to the rest of its row, using
            // case-insensitive keys; UpdateRotate iterates these names to find the layers it
            // processes.
            Dictionary<string, List<string>> DicLayer = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                FileInfo fl = new FileInfo(ExcelPath);
                using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                {
                    ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["DWG_Layers"];

                    int rowCount = xlWorksheet.Dimension.End.Row;
                    int colCount = xlWorksheet.Dimension.End.Column;
                    for (int i = 2; i <= rowCount; i++)
                    {
                        string strLayerName = "";
                        List<string> alValues = new List<string>();
                        for (int j = 1; j <= colCount; j++)
                        {
                            if (j == 1)
                            {
                                strLayerName = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else
                            {
                                // Every column from 2 to the last used column adds one string, and
                                // empty cells become "". Each list therefore has exactly colCount
                                // - 1 entries, keeping positions aligned across rows.
                                string strVal = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                                alValues.Add(strVal);
                            }
                        }
                        // The first row for a layer name wins, and rows with a blank name are
                        // dropped.
                        if (!DicLayer.ContainsKey(strLayerName) && strLayerName != "" && strLayerName != string.Empty && strLayerName != null)
                            DicLayer.Add(strLayerName, alValues);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return DicLayer;
        }

        /// <summary>
        /// Get Dictionary of Datatype
        /// </summary>
        /// <param name="InputPath"></param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, List<string>>> DataTypeValForValidation(string InputPath)
        {
            // Builds the same layer to field to values shape as DataTypeVal, but with upper-cased
            // layer and field keys and a fixed width. Columns 3 to 9 always give seven values per
            // field, whatever the domain count or sheet width.
            Dictionary<string, Dictionary<string, List<string>>> DicDataType = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                if (InputPath != string.Empty)
                {
                    FileInfo fl = new FileInfo(InputPath);
                    using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                    {
                        ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["Mapping"];

                        int rowCount = xlWorksheet.Dimension.End.Row;
                        int colCount = xlWorksheet.Dimension.End.Column;

                        for (int i = 2; i <= rowCount; i++)
                        {
                            List<string> alDefltVal = new List<string>();
                            string layerName = "";
                            string FeildName = "";
                            string DfltValues = "";

                            for (int j = 1; j <= 9; j++)
                            {
                                if (j == 1)
                                {
                                    // Cells past the used range read as null and become "", so a
                                    // trailing blank row produces an entry under the empty layer
                                    // name with an empty field name.
                                    layerName = Convert.ToString(xlWorksheet.Cells[i, j].Value).ToUpper();
                                }
                                else if (j == 2)
                                {
                                    FeildName = Convert.ToString(xlWorksheet.Cells[i, j].Value).ToUpper();
                                }
                                else if (j > 9)
                                {
                                    break;
                                }
                                else
                                {
                                    DfltValues = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                                    alDefltVal.Add(DfltValues);
                                }
                            }

                            if (!DicDataType.ContainsKey(layerName))
                            {
                                Dictionary<string, List<string>> DicData = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                                DicData.Add(FeildName, alDefltVal);
                                DicDataType.Add(layerName, DicData);
                            }
                            else
                            {
                                Dictionary<string, List<string>> DicData = DicDataType[layerName];
                                if (!DicData.ContainsKey(FeildName))
                                {
                                    DicData.Add(FeildName, alDefltVal);
                                }
                                else
                                {
                                    // A repeated layer and field pair appends only the row's last
                                    // value, the column 9 cell, to the existing list.
                                    DicData[FeildName].Add(DfltValues);
                                }
                                DicDataType[layerName] = DicData;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return DicDataType;
        }

        public static DataTable GreateTable(Dictionary<string, string> lstXrec)
        {
            DataTable dtGraph = new DataTable();

            try
            {

                DataColumn Col1 = new DataColumn();
                Col1.DataType = System.Type.GetType("System.String");
                Col1.ColumnName = "OID";
                Col1.Caption = "OID";
                dtGraph.Columns.Add(Col1);

                // Each dictionary entry becomes one column: the key is the column name and the
                // value is a type name, matched case-insensitively. Example:
                // {"DIAMETER":"Double","NAME":"Text"} gives OID string, DIAMETER double and NAME
                // string.
                foreach (KeyValuePair<string, string> ky in lstXrec)
                {
                    DataColumn Col2 = new DataColumn();

                    switch (ky.Value.ToUpper())
                    {
                        case "STRING":
                            Col2.DataType = System.Type.GetType("System.String");
                            break;

                        case "INTEGER":
                            Col2.DataType = System.Type.GetType("System.Int32");
                            break;

                        case "DATE":
                            Col2.DataType = System.Type.GetType("System.DateTime");
                            break;

                        case "DOUBLE":
                            Col2.DataType = System.Type.GetType("System.Double");
                            break;

                        default:
                            // Any type name other than the four listed, including an empty one,
                            // falls back to a string column.
                            Col2.DataType = System.Type.GetType("System.String");
                            break;

                    }
                    Col2.ColumnName = ky.Key.ToString();
                    Col2.Caption = ky.Key.ToString();
                    dtGraph.Columns.Add(Col2);
                }
            }

            catch (System.Exception)
            {
                // Adding a column whose name is already used, such as a key equal to "OID",
                // throws. The caller then gets null instead of a partial table.
                return null;
            }

            return dtGraph;
        }

        /// <summary>
        /// Update Xrecord For each field DataType
        /// </summary>
        /// <param name="enty"></param>
        /// <param name="doct"></param>
        /// <param name="LayName"></param>
        /// <param name="Dicdtype"></param>
        public static void SetOldXrecord(Entity enty, Document doct, string LayName, Dictionary<string, Dictionary<string, List<string>>> Dicdtype)
        {
            try
            {
                if (enty != null)
                {
                    // Starts as an empty mapping, so a layer missing from Dicdtype leads
                    // SetNetXrecord to skip every field and write nothing.
                    Dictionary<string, List<string>> DicdataType = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                    if (Dicdtype.ContainsKey(LayName))
                    {
                        DicdataType = Dicdtype[LayName];
                    }
                    // The entity is reopened by its ObjectId. If that lookup returns null,
                    // GetXrecord throws and the catch shows the message.
                    DBObject DObj = ObjectIdToDbObject(doct, enty.ObjectId);
                    // Reads the list stored under the layer name. Each entry is expected in the
                    // form "field|value".
                    IList<string> Xrec = GetXrecord(DObj, LayName);
                    // When the entity has no such list, or the list is empty, no typed per-field
                    // records are written.
                    if (Xrec.Count > 0)
                    {
                        SetNetXrecord(DObj, LayName, Xrec, DicdataType);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Write Xrecord for each fields
        /// </summary>
        /// <param name="Dobj"></param>
        /// <param name="Laynam"></param>
        /// <param name="Lstoldrec"></param>
        /// <param name="DicDtypInfo"></param>
        public static void SetNetXrecord(DBObject Dobj, string Laynam, IList<string> Lstoldrec, Dictionary<string, List<string>> DicDtypInfo)
        {
            DBDictionary dbdictionary = new DBDictionary();
            // A new dictionary is prepared in advance so it can be attached when the entity has no
            // attribute sub-dictionary yet. When one already exists, it is replaced by the opened
            // existing one.
            DBDictionary xlist = new DBDictionary();
            try
            {
                // The write always targets the active document's database, whichever document Dobj
                // came from. The document lock is held for the whole transaction.
                Database db = acApp.DocumentManager.MdiActiveDocument.Database;
                Document doc = acApp.DocumentManager.GetDocument(db);
                using (DocumentLock docloc = doc.LockDocument())
                {

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // Dobj must already have an extension dictionary. If it has none, the id
                        // is null and GetObject throws into the outer catch, and nothing is
                        // written.
                        ObjectId dicid = Dobj.ExtensionDictionary;
                        DBDictionary DbDic = tr.GetObject(dicid, OpenMode.ForWrite) as DBDictionary;
                        try
                        {
                            // The attribute sub-dictionary is created or opened under a fixed key.
                            // Any exception in this block is swallowed, which leaves xlist as the
                            // unattached new dictionary for the loop below.
                            if (!DbDic.Contains("ESRI_Attributes"))
                            {
                                DbDic.SetAt("ESRI_Attributes", xlist);
                                tr.AddNewlyCreatedDBObject(xlist, true);
                            }
                            else
                            {
                                ObjectId xlistId = DbDic.GetAt("ESRI_Attributes");
                                xlist = tr.GetObject(xlistId, OpenMode.ForWrite) as DBDictionary;
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        // Each stored string is split on '|': part 0 is the field name and part 1
                        // its value. An entry without a '|' throws at FldArr[1], and the
                        // transaction is then abandoned without commit.
                        foreach (string fldInfo in Lstoldrec)
                        {
                            string[] FldArr = fldInfo.Split(new char[] { '|' });
                            List<string> strLis = new List<string>();
                            // The field's data type is the first entry of its mapping list. A
                            // field missing from the mapping, or with an empty list, is skipped.
                            if (DicDtypInfo.ContainsKey(FldArr[0]))
                            {
                                strLis = DicDtypInfo[FldArr[0]];
                            }
                            if (strLis.Count > 0)
                            {
                                Xrecord xrec = new Xrecord();
                                // String and date fields are both stored as text, exactly as
                                // written in the list. Type names are compared upper-cased, so
                                // "Date" and "DATE" are treated alike.
                                if (strLis[0].ToUpper() == "STRING" || strLis[0].ToUpper() == "DATE")
                                {
                                    xrec = new Xrecord();
                                    xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, FldArr[1]));
                                    xlist.SetAt(FldArr[0], xrec);
                                    tr.AddNewlyCreatedDBObject(xrec, true);
                                }
                                else if (strLis[0].ToUpper() == "INTEGER")
                                {
                                    xrec = new Xrecord();
                                    // An empty integer value is stored as 0. A non-numeric value
                                    // makes Convert.ToInt32 throw; the transaction is then
                                    // disposed uncommitted, so none of this call's writes are
                                    // kept.
                                    if (FldArr[1] == "")
                                    {
                                        xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, 0));
                                    }
                                    else
                                    {
                                        // SetAt under an existing field name replaces that field's
                                        // entry, so running this again rewrites the values instead
                                        // of duplicating them.
                                        xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, Convert.ToInt32(FldArr[1])));
                                    }
                                    xlist.SetAt(FldArr[0], xrec);
                                    tr.AddNewlyCreatedDBObject(xrec, true);
                                }
                                else if (strLis[0].ToUpper() == "DOUBLE")
                                {
                                    xrec = new Xrecord();

                                    // An empty double value is stored as 0. A value that cannot be
                                    // parsed under the current culture throws, and the whole batch
                                    // of writes is discarded.
                                    if (FldArr[1] == "")
                                    {
                                        xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Real, 0));
                                    }
                                    else
                                    {
                                        xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.Real, Convert.ToDouble(FldArr[1])));
                                    }
                                    xlist.SetAt(FldArr[0], xrec);
                                    tr.AddNewlyCreatedDBObject(xrec, true);
                                }
                            }
                        }
                        // The commit comes only after every field is processed, so the per-field
                        // records are written as a single unit.
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Chage linestyle
        /// </summary>
        /// <param name="LineStId"></param>
        /// <param name="enty"></param>
        /// <param name="Adoc"></param>
        public static void ChangeLineStyle(ObjectId LineStId, Entity enty, Document Adoc)
        {
            try
            {
                if (enty != null)
                {
                    // A new transaction is started on the document's manager, but the document is
                    // not locked here. Callers such as ChangeContinuesLines use it as is.
                    using (Transaction tStatus = Adoc.TransactionManager.StartTransaction())
                    {
                        // The entity is reopened for write by its id, so the caller may pass an
                        // object that was opened read-only or whose transaction has already ended.
                        Entity entity = tStatus.GetObject(enty.ObjectId, OpenMode.ForWrite) as Entity;
                        entity.LinetypeId = LineStId;
                        tStatus.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Scans the linetype table for a case-insensitive name match. It returns ObjectId.Null
        /// when no linetype matches or when any step throws. Example: "continuous" finds
        /// "Continuous".
        /// </summary>
        public static ObjectId LineTypeObjId(string lineTypeName, Database db)
        {
            ObjectId rId = ObjectId.Null;
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LinetypeTable acLinTbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;

                    foreach (ObjectId linetypeId in acLinTbl)
                    {
                        using (LinetypeTableRecord acLinTblRec = tr.GetObject(linetypeId, OpenMode.ForRead) as LinetypeTableRecord)
                        {
                            if (acLinTblRec.Name.ToUpper() == lineTypeName.ToUpper())
                            {
                                rId = acLinTblRec.ObjectId;
                                break;
                            }
                        }
                    }
                }
                return rId;
            }
            catch
            {
                return rId;
            }
        }

        /// <summary>
        /// Change Layer Linetype to Continues
        /// </summary>
        /// <param name="blkpt"></param>
        /// <param name="DicDtypInfo"></param>
        /// <param name="Buffdist"></param>
        /// <param name="DDoc"></param>
        public static Dictionary<ObjectId, ObjectId> ChangeContinuesLines(Point3d blkpt, Dictionary<string, List<string>> DicDtypInfo, double Buffdist, Document DDoc)
        {
            // Maps each changed entity's id to the linetype it had before. ChangeOrginalLinType
            // later uses this map to put the original linetypes back.
            Dictionary<ObjectId, ObjectId> DicLnTypIds = new Dictionary<ObjectId, ObjectId>();

            try
            {
                bool AronLine = true;
                // Builds a ring of points of radius Buffdist around blkpt, which serves as the
                // crossing polygon for the selection.
                Point3dCollection PntLst = GetCirBuffer(blkpt, Buffdist);
                // Editor crossing selections only find objects inside the current view, so the
                // view is first zoomed to the ring plus one extra drawing unit.
                ZoomToPoint(DDoc.Editor, blkpt, Buffdist + 1);
                // The "*line" type wildcard matches entity type names ending in LINE, such as LINE
                // and LWPOLYLINE, on any layer. A null return would throw at Count and land in the
                // catch.
                List<ObjectId> AlEntitis = GetDrawingSelCrossPolygon("*", "*line", PntLst);//get all lines in buffer

                if (AlEntitis.Count > 0)
                {
                    foreach (ObjectId Id in AlEntitis)
                    {
                        Entity entity = ObjectIdToDbObject(DDoc, Id) as Entity;
                        // Only entities whose layer is a key in DicDtypInfo are changed; lines on
                        // every other layer are left untouched.
                        if (!DicDtypInfo.ContainsKey(entity.Layer))
                        {

                        }
                        else
                        {
                            // The Continuous linetype is looked up again for each matching entity.
                            // If it is not in the drawing, the id is Null and that Null is what
                            // gets assigned.
                            ObjectId LineStyle = LineTypeObjId("Continuous", DDoc.Database);
                            bool chk = false;
                            // The original linetype is recorded before the change so it can be
                            // restored. If an id were added twice, Add would throw and stop the
                            // loop through the catch.
                            DicLnTypIds.Add(entity.ObjectId, entity.LinetypeId);

                            // Each entity is changed in its own committed transaction, so changes
                            // made before a later failure stay in place, and the returned map
                            // still lists them.
                            ChangeLineStyle(LineStyle, entity, DDoc);



                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return DicLnTypIds;
        }

        /// <summary>
        /// Change Original Lin future
        /// </summary>
        /// <param name="DicLnTypIds"></param>
        /// <param name="Ddoc"></param>
        public static void ChangeOrginalLinType(Dictionary<ObjectId, ObjectId> DicLnTypIds, Document Ddoc)
        {
            try
            {
                if (DicLnTypIds.Count > 0)
                {
                    // Each entity is reopened from its stored id and given back the linetype
                    // recorded by ChangeContinuesLines. This is again one transaction per entity.
                    foreach (ObjectId oD in DicLnTypIds.Keys)
                    {
                        Entity entity = ObjectIdToDbObject(Ddoc, oD) as Entity;
                        ChangeLineStyle(DicLnTypIds[oD], entity, Ddoc);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// display column name on grid view header
        /// </summary>
        /// <returns></returns>
        public static List<string> ReadHeaderForLfCyclr()
        {
            List<string> lsHdr = new List<string>();
            try
            {
                // Always reads a fixed workbook in the Configuration folder next to path_dll, not
                // the shared ExcelPath used by the other readers.
                string sTemp = path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx";
                if (sTemp != string.Empty)
                {
                    FileInfo fl = new FileInfo(sTemp);
                    using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                    {
                        ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["Mapping"];

                        int rowCount = xlWorksheet.Dimension.End.Row;
                        int colCount = xlWorksheet.Dimension.End.Column;
                        // Relies on the shared DicDominInfo having been loaded beforehand. If it
                        // lacks the submission-stage domain, the indexer throws and an empty
                        // header list is returned after the message box.
                        int AsBltColCnt = DicDominInfo["ASBUILTSUBMISSIONSTAGEDOMAIN"].Count;
                        for (int j = 1; j <= colCount; j++)
                        {
                            // Takes the row-1 header text of columns 6 through 5 + n, where n is
                            // the domain's entry count. Example: n = 3 gives the headers of
                            // columns 6, 7 and 8.
                            if (j > 5 && j <= 5 + AsBltColCnt)
                            {
                                lsHdr.Add(Convert.ToString(xlWorksheet.Cells[1, j].Value));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return lsHdr;
        }

        /// <summary>
        /// change rotation angle of selected feature
        /// </summary>
        /// <param name="Doc"></param>
        public static void UpdateRotate(Document Doc)
        {
            try
            {
                // Every layer named in the DWG_Layers sheet is processed, and each one is searched
                // across the whole drawing for block references.
                Dictionary<string, List<string>> DicLayerInf = DicLayerInfo(ExcelPath);
                foreach (string st in DicLayerInf.Keys)
                {
                    // GetDrawingSel returns null when selection throws. That makes Count throw
                    // here, and the catch stops the update for all remaining layers.
                    List<ObjectId> AlEntitis = GetDrawingSel(st, "Insert");
                    if (AlEntitis.Count > 0)
                    {
                        foreach (ObjectId Id in AlEntitis)
                        {
                            Entity entity = ObjectIdToDbObject(Doc, Id) as Entity;
                            // The selection is filtered to Insert entities, so the cast to
                            // BlockReference holds. Rotation is in radians.
                            double Ren = (entity as BlockReference).Rotation;
                            List<string> AlUpRecrd = new List<string>();
                            IList<string> AlRoltin = GetXrecord(entity, entity.Layer);
                            if (AlRoltin.Count > 0)
                            {
                                foreach (string ft in AlRoltin)
                                {
                                    string Upstr = ft;
                                    string Flnm = ft.Split(new char[] { '|' })[0];
                                    // Only the field named ANGLE, in any casing, is rewritten, as
                                    // the rotation in degrees rounded to 4 places. Example: a
                                    // rotation of 0.5 rad becomes "ANGLE|28.6479". Any text after
                                    // a second '|' in that entry is dropped.
                                    if (Flnm.ToUpper() == "ANGLE")
                                    {
                                        Upstr = Flnm + "|" + Math.Round((Ren * 180) / Math.PI, 4);
                                    }
                                    AlUpRecrd.Add(Upstr);
                                }
                                // The layer-keyed text list is overwritten first, and then the
                                // typed per-field records are rebuilt from it using the shared
                                // DicDataType mapping. That order is why the new angle reaches
                                // both.
                                AddXRecord(entity, entity.Layer, AlUpRecrd, true, DxfCode.Text);
                                SetOldXrecord(entity, Doc, entity.Layer, DicDataType);
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Create Dictionary of Connection rules of Split Feature
        /// </summary>
        /// <param name="ExcelPath"></param>
        public static Dictionary<string, List<string>> DicForConnRules(string ExcelPath)
        {
            // Maps each layer in the SplitRule sheet to one "layer|field|value" string per row,
            // built from columns 2 to 4. Unlike the other readers, repeated layer rows are all
            // kept.
            Dictionary<string, List<string>> DicConneRules = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                FileInfo fl = new FileInfo(ExcelPath);
                using (ExcelPackage xlPackage = new ExcelPackage(fl, Configuration.Instance().Password))
                {
                    ExcelWorksheet xlWorksheet = xlPackage.Workbook.Worksheets["SplitRule"];


                    int rowCount = xlWorksheet.Dimension.End.Row;
                    int colCount = xlWorksheet.Dimension.End.Column;

                    for (int i = 2; i <= rowCount; i++)
                    {
                        string LayName = "";
                        string ConLay1 = string.Empty;
                        string ConFld1 = string.Empty;
                        string ConValu1 = string.Empty;
                        List<string> alStrVal = new List<string>();

                        for (int j = 1; j <= colCount; j++)
                        {
                            if (j == 1)
                            {
                                LayName = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else if (j == 2)
                            {
                                ConLay1 = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else if (j == 3)
                            {
                                ConFld1 = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                            else if (j == 4)
                            {
                                ConValu1 = Convert.ToString(xlWorksheet.Cells[i, j].Value);
                            }
                        }
                        // Empty cells become empty parts. Example: a row with only column 1 filled
                        // adds "||" under that layer.
                        string str = ConLay1 + "|" + ConFld1 + "|" + ConValu1;
                        // A blank layer name is not filtered out here; such rows collect under the
                        // key "".
                        if (!DicConneRules.ContainsKey(LayName))
                        {
                            DicConneRules.Add(LayName, new List<string>() { str });
                        }
                        else
                        {
                            DicConneRules[LayName].Add(str);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return DicConneRules;
        }

        #endregion

        #region Drawing Functions
        /// <summary>
        /// get all enties or as per std for fuctions
        /// </summary>
        /// <param name="Lay"></param>
        /// <param name="ShapeType"></param>
        /// <returns></returns>
        public static List<ObjectId> GetDrawingSel(string Lay, string ShapeType)
        {
            try
            {
                Document acDoc = acApp.DocumentManager.MdiActiveDocument;
                Editor ed = acDoc.Editor;
                List<ObjectId> lstEnt = new List<ObjectId>();
                TypedValue[] acTypValAr = null;
                // With an empty type, only the layer filter is applied. Both filter values accept
                // AutoCAD wildcards such as "*".
                if (ShapeType != string.Empty)
                {
                    acTypValAr = new TypedValue[2];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, Lay), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, ShapeType), 1);
                }
                else
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, Lay), 0);
                }
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                // SelectAll searches the whole drawing database without prompting the user,
                // regardless of what the current view shows.
                PromptSelectionResult acSSPrompt = ed.SelectAll(acSelFtr);
                // Any status other than OK, including "no matching objects", returns an empty
                // list. Only an exception returns null.
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        lstEnt.Add(acSSObj.ObjectId);
                    }
                }
                return lstEnt;

            }
            catch (System.Exception ex)
            {
                string str = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// select features in a rectangle
        /// </summary>
        /// <param name="Lay"></param>
        /// <param name="ShapeType"></param>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <returns></returns>
        public static List<ObjectId> GetDrawingSelCross(string Lay, string ShapeType, Point3d P1, Point3d P2)
        {
            try
            {
                Document acDoc = acApp.DocumentManager.MdiActiveDocument;
                Editor ed = acDoc.Editor;
                List<ObjectId> lstEnt = new List<ObjectId>();
                TypedValue[] acTypValAr = null;
                if (ShapeType != "")
                {
                    acTypValAr = new TypedValue[2];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, Lay), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, ShapeType), 1);
                }
                else
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, Lay), 0);
                }
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                // Finds objects inside or crossing the window between P1 and P2. Like other editor
                // crossing selections, it only sees what lies in the current view.
                PromptSelectionResult acSSPrompt = ed.SelectCrossingWindow(P1, P2, acSelFtr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        lstEnt.Add(acSSObj.ObjectId);
                    }
                }
                return lstEnt;
            }
            catch (System.Exception ex)
            {
                string str = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// convert handle to dbObject
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cObjectID"></param>
        /// <returns></returns>
        public static DBObject ObjectIdToDbObject(Document doc, ObjectId cObjectID)
        {
            DBObject dbO = null;
            try
            {
                // A null id returns null immediately, without starting a transaction.
                if (cObjectID == ObjectId.Null) return null;
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // The object is opened read-only. An erased or invalid id throws, and the
                    // empty catch below turns that into a null return.
                    dbO = tr.GetObject(cObjectID, OpenMode.ForRead);
                    tr.Commit();
                }
            }
            catch
            {
            }
            return dbO;
        }

        /// <summary>
        /// get all coordinates of a feature
        /// </summary>
        /// <param name="acEntity"></param>
        /// <returns></returns>
        public static Point3dCollection GetCoordinates(Entity acEntity)
        {
            Point3dCollection PseudoNodePnts = new Point3dCollection();
            try
            {
                if (acEntity != null)
                {
                    // The runtime class name decides how points are gathered. Types not listed
                    // below return an empty collection.
                    string Type = acEntity.ObjectId.ObjectClass.Name.ToString();
                    if (Type == "AcDbPolyline")
                    {
                        Polyline PlLine = (Polyline)acEntity;
                        // Lightweight polyline vertices keep their elevation as their Z value,
                        // unlike lines and points below, which are flattened to Z = 0.
                        for (int i = 0; i < PlLine.NumberOfVertices; i++)
                        {
                            PseudoNodePnts.Add(PlLine.GetPoint3dAt(i));
                        }
                        // A closed polyline gets its first vertex added again to close the ring,
                        // but only when its last vertex is more than 0.01 from the first, so a
                        // ring that already repeats its first vertex is not doubled.
                        if (PlLine.Closed && PlLine.GetPoint3dAt(PlLine.NumberOfVertices - 1).DistanceTo(PlLine.StartPoint) > 0.01d)
                        {
                            PseudoNodePnts.Add(PseudoNodePnts[0]);
                        }
                    }
                    else if (Type == "AcDb3dPolyline")
                    {
                        Polyline3d PlLine = (Polyline3d)acEntity;
                        // A 3D polyline is sampled at whole parameters from 0 through EndParam,
                        // which gives one point per vertex parameter, including the last one.
                        for (int i = 0; i <= PlLine.EndParam; i++)
                        {
                            PseudoNodePnts.Add(PlLine.GetPointAtParameter(i));
                        }
                    }
                    else if (Type == "AcDbLine")
                    {
                        Line line = (Line)acEntity;
                        if (line != null)
                        {
                            Point3d p1 = line.StartPoint;
                            Point3d p2 = line.EndPoint;
                            // Both endpoints are flattened to Z = 0, so the returned points lie in
                            // the XY plane.
                            PseudoNodePnts.Add(new Point3d(p1.X, p1.Y, 0));
                            PseudoNodePnts.Add(new Point3d(p2.X, p2.Y, 0));
                        }
                    }
                    else if (Type == "AcDbPoint")
                    {
                        DBPoint dpt = (DBPoint)acEntity;
                        if (dpt != null)
                        {
                            Point3d P1 = new Point3d(dpt.Position.X, dpt.Position.Y, 0);
                            PseudoNodePnts.Add(P1);
                        }
                    }
                    else if (Type == "AcDbText")
                    {
                        DBText txt = (DBText)acEntity;
                        if (txt != null)
                        {
                            // For left-baseline text AutoCAD does not use the alignment point, so
                            // Position is taken there, and AlignmentPoint is taken for every other
                            // justification. Both cases are flattened to Z = 0.
                            if (txt.Justify.ToString() != "BottomLeft" && txt.Justify.ToString() != "BaseLeft")
                            {
                                Point3d P3 = new Point3d(txt.AlignmentPoint.X, txt.AlignmentPoint.Y, 0);
                                PseudoNodePnts.Add(P3);
                            }
                            else
                            {
                                Point3d P2 = new Point3d(txt.Position.X, txt.Position.Y, 0);
                                PseudoNodePnts.Add(P2);
                            }
                        }
                    }
                    else if (Type == "AcDbMText")
                    {
                        MText txt = (MText)acEntity;
                        if (txt != null)
                        {
                            // Multiline text contributes only its insertion location, flattened to
                            // Z = 0.
                            Point3d P4 = new Point3d(txt.Location.X, txt.Location.Y, 0);
                            PseudoNodePnts.Add(P4);
                        }
                    }
                    return PseudoNodePnts;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\nError in fucntion GetCoordinates", "VALVANIX Toolbar");
            }
            return PseudoNodePnts;
        }

        /// <summary>
        /// create new layer
        /// </summary>
        /// <param name="layerName"></param>
        public static void CreateLayer(string layerName)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = acApp.DocumentManager.MdiActiveDocument.Database;
            Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (acApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        // If the layer already exists, nothing changes and its settings are kept.
                        // The commit below runs in either case.
                        if (!lt.Has(layerName))
                        {
                            LayerTableRecord newLay = new LayerTableRecord();
                            newLay.Name = layerName;
                            // A new layer gets a fixed colour index, the 0.09 mm lineweight and
                            // the default linetype.
                            newLay.Color = Color.FromColorIndex(ColorMethod.ByColor, (Int16)6);
                            newLay.LineWeight = LineWeight.LineWeight009;
                            lt.Add(newLay);
                            tr.AddNewlyCreatedDBObject(newLay, true);
                        }
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors go to the command line, with the stack trace, instead of a message box.
                ed.WriteMessage(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// get Xrecord Data as per field name as list
        /// </summary>
        /// <param name="cDBObject"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public static IList<string> GetXrecord(DBObject cDBObject, string KeyName)
        {
            IList<string> list = new List<string>();
            // Objects that are not yet in a database have a null id, and an empty list is returned
            // for them.
            if (cDBObject.ObjectId == ObjectId.Null || cDBObject.ObjectId.ToString() == "0") return list;
            bool flag = false;
            // When a transaction is already running, the read joins it. Otherwise one is started,
            // and only that self-started transaction is committed here, as the flag records.
            Transaction acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
            if (acTrans == null)
            {
                acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                flag = true;
            }
            try
            {
                ObjectId extensionDictionary = cDBObject.ExtensionDictionary;
                if (extensionDictionary != ObjectId.Null)
                {
                    // The object is cast to Entity. Passing a non-entity makes the cast throw, and
                    // the catch then returns the still-empty list.
                    Entity entity = (Entity)cDBObject;
                    using (DBDictionary dictionary = (DBDictionary)acTrans.GetObject(extensionDictionary, OpenMode.ForRead))
                    {
                        if (dictionary.Contains(KeyName))
                        {
                            Xrecord xrecord = (Xrecord)acTrans.GetObject(dictionary.GetAt(KeyName), OpenMode.ForRead);
                            ResultBuffer resultBuffer = xrecord.Data;
                            ResultBufferEnumerator tvm = resultBuffer.GetEnumerator();
                            while (tvm.MoveNext())
                            {
                                TypedValue item = tvm.Current;
                                // Every typed value is turned into its string form whatever its
                                // type, so numbers written by SetNetXrecord come back as text, in
                                // the stored order.
                                list.Add(item.Value.ToString());
                            }
                            resultBuffer.Dispose();
                        }
                    }
                }
                if (flag) acTrans.Commit();
                return list;
            }
            catch
            {
                if (flag) acTrans.Commit();
                return list;
            }
        }


        /// <summary>
        /// get Xrecord Data from given dbobject as dictionary with field name as key and field value as value
        /// </summary>
        /// <param name="cDBObject"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetXrecord(DBObject cDBObject)
        {
            Dictionary<string, object> DicAttributes = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            if (cDBObject.ObjectId == ObjectId.Null || cDBObject.ObjectId.ToString() == "0") return DicAttributes;
            bool flag = false;
            Transaction acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
            if (acTrans == null)
            {
                acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                flag = true;
            }
            try
            {
                ObjectId extensionDictionary = cDBObject.ExtensionDictionary;
                if (extensionDictionary != ObjectId.Null)
                {
                    Entity entity = (Entity)cDBObject;
                    using (DBDictionary dictionary = (DBDictionary)acTrans.GetObject(extensionDictionary, OpenMode.ForRead))
                    {
                        // Every entry of the extension dictionary is visited. Each one is expected
                        // to be an Xrecord whose values are "field|value" strings.
                        foreach (DBDictionaryEntry entry in dictionary)
                        {
                            try
                            {
                                // An entry that is not an Xrecord, such as a nested dictionary,
                                // fails this cast. The inner catch skips that entry and keeps
                                // going.
                                Xrecord xrecord = (Xrecord)acTrans.GetObject(dictionary.GetAt(entry.Key.ToString()), OpenMode.ForRead);
                                ResultBuffer resultBuffer = xrecord.Data;
                                ResultBufferEnumerator tvm = resultBuffer.GetEnumerator();
                                while (tvm.MoveNext())
                                {
                                    TypedValue item = tvm.Current;
                                    List<string> attribtue = item.Value.ToString().Split(new char[] { '|' }).ToList();
                                    // Only parts 0 and 1 are used, so "A|B|C" gives A: "B". A
                                    // value without '|' throws, as does a field name already added
                                    // from another Xrecord, and in both cases the rest of that
                                    // Xrecord is skipped.
                                    if (!string.IsNullOrEmpty(attribtue[0].ToString()) && !string.IsNullOrEmpty(attribtue[1].ToString()))
                                    {
                                        DicAttributes.Add(attribtue[0], attribtue[1]);
                                    }
                                }
                                resultBuffer.Dispose();
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                    }
                }
                if (flag) acTrans.Commit();
                return DicAttributes;
            }
            catch
            {
                if (flag) acTrans.Commit();
                return DicAttributes;
            }
        }

        /// <summary>
        /// update or create new Xrecord for given field name and value list 
        /// </summary>
        /// <param name="cDBObject"></param>
        /// <param name="KeyName"></param>
        /// <param name="Values"></param>
        /// <param name="OverWrite"></param>
        /// <param name="cDoce"></param>
        public static void AddXRecord(DBObject cDBObject, string KeyName, IList<string> Values, bool OverWrite, DxfCode cDoce)
        {
            try
            {
                Transaction acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                // A new transaction is started every time. If an outer transaction is active, this
                // one is nested inside it, and its commit only lasts once the outer transaction
                // commits.
                acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                using (acTrans)
                {
                    ObjectId extensionDictionary = cDBObject.ExtensionDictionary;
                    // The object is reopened through this transaction so that UpgradeOpen and
                    // CreateExtensionDictionary can run against it.
                    cDBObject = acTrans.GetObject(cDBObject.ObjectId, OpenMode.ForRead);
                    // An object without an extension dictionary gets one created, and the new id
                    // is read back before the dictionary is opened.
                    if (extensionDictionary.IsNull)
                    {
                        cDBObject.UpgradeOpen();
                        cDBObject.CreateExtensionDictionary();
                        extensionDictionary = cDBObject.ExtensionDictionary;
                    }
                    using (DBDictionary dictionary = (DBDictionary)acTrans.GetObject(extensionDictionary, OpenMode.ForWrite, false))
                    {
                        ResultBuffer datalist = new ResultBuffer();
                        string strline = "";
                        // For ordinary keys, each list item becomes its own typed value with the
                        // given DXF code, so the Xrecord keeps the list's order and length.
                        if (KeyName != null && KeyName != "ADCS_Childs")
                        {
                            foreach (string item in Values)
                            {
                                TypedValue typedValue = new TypedValue((int)cDoce, item);
                                datalist.Add(typedValue);
                            }
                        }
                        else if (KeyName != null && KeyName == "ADCS_Childs")
                        {

                            // The ADCS_Childs key stores the whole list as one comma-joined value.
                            // Example: ["A","B","C"] becomes the single value "A,B,C".
                            foreach (string item in Values)
                            {
                                if (strline != null && strline.Length == 0)
                                    strline = item;
                                else
                                    strline = strline + "," + item;
                            }
                            TypedValue typedValue = new TypedValue((int)cDoce, strline);
                            datalist.Add(typedValue);
                        }
                        Xrecord xrecord = new Xrecord();
                        // If the key exists and OverWrite is false, the existing Xrecord is left
                        // as it was.
                        if (dictionary.Contains(KeyName))
                        {
                            if (OverWrite)
                            {
                                xrecord = (Xrecord)acTrans.GetObject(dictionary.GetAt(KeyName), OpenMode.ForWrite);
                                // When overwriting, the data of the existing Xrecord is replaced
                                // in place, so its id stays the same.
                                xrecord.Data = datalist;
                                xrecord.Close();
                                datalist.Dispose();
                            }
                        }
                        else
                        {
                            // A missing key gets a new Xrecord, which is added to the dictionary
                            // and registered with the transaction.
                            xrecord = new Xrecord();
                            xrecord.Data = datalist;
                            dictionary.SetAt(KeyName, xrecord);
                            acTrans.AddNewlyCreatedDBObject(xrecord, true);
                            datalist.Dispose();
                        }
                    }
                    acTrans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " AddXRecord", "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Set Layer as current layer
        /// </summary>
        /// <param name="layerName"></param>
        public static void SetLayerCurrent(string layerName)
        {
            try
            {
                Document doc = acApp.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable tbl = (tr.GetObject(db.LayerTableId, OpenMode.ForRead)) as LayerTable;
                        string str = layerName;
                        // If the layer does not exist, nothing changes and the transaction ends
                        // without commit. Any error in this method is swallowed.
                        if (tbl.Has(str))
                        {
                            db.Clayer = tbl[str];
                            tr.Commit();
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// delete entity from drawing
        /// </summary>
        /// <param name="objID"></param>
        /// <param name="Doc"></param>
        public static void DelEnt(ObjectId objID, Document Doc)
        {
            try
            {
                using (DocumentLock DocLo = Doc.LockDocument())
                {
                    // An already-erased id returns early, since opening it for write would throw.
                    if (objID.IsErased)
                    {
                        return;
                    }
                    using (Transaction tr = Doc.TransactionManager.StartTransaction())
                    {
                        DBObject DObj = tr.GetObject(objID, OpenMode.ForWrite);
                        DObj.Erase();
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " - DelEnt", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Get Features Which is in Current Exent
        /// </summary>
        /// <param name="Lay"></param>
        /// <param name="ShapeType"></param>
        /// <returns></returns>
        public static List<ObjectId> GetEntsOnScreen(string Lay, string ShapeType)
        {
            List<ObjectId> lstEnt = new List<ObjectId>();
            try
            {
                Document acDoc = acApp.DocumentManager.MdiActiveDocument;
                Editor ed = acDoc.Editor;
                TypedValue[] acTypValAr = null;
                // The filter is built from whichever of layer and type is non-empty. When both are
                // empty, acTypValAr stays null and is passed as it is.
                if (ShapeType != "" && Lay != "")
                {
                    acTypValAr = new TypedValue[2];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.LayerName, Lay), 0);
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.Start, ShapeType), 1);
                }
                else if (ShapeType == "" && Lay != "")
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.LayerName, Lay), 0);
                }
                else if (ShapeType != "" && Lay == "")
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.Start, ShapeType), 0);
                }

                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                // The user is prompted to select interactively. Cancelling gives an empty list,
                // while an exception gives null.
                PromptSelectionResult acSSPrompt = ed.GetSelection(acSelFtr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        lstEnt.Add(acSSObj.ObjectId);
                    }
                }
            }
            catch
            {
                return null;
            }
            return lstEnt;
        }

        /// <summary>
        /// get all features selected by a crossing polygon
        /// </summary>
        /// <param name="Lay"></param>
        /// <param name="ShapeType"></param>
        /// <param name="Pntlist"></param>
        /// <returns></returns>
        public static List<ObjectId> GetDrawingSelCrossPolygon(string Lay, string ShapeType, Point3dCollection Pntlist)
        {
            try
            {
                // Points that coincide after rounding to 4 decimals are removed first, which drops
                // the closing point that GetCirBuffer repeats.
                Pntlist = DelDupPoints(Pntlist);
                Document acDoc = acApp.DocumentManager.MdiActiveDocument;
                Editor ed = acDoc.Editor;
                List<ObjectId> lstEnt = new List<ObjectId>();
                // Both the layer and the type filter are always applied. Callers pass "*" to leave
                // either one open.
                TypedValue[] acTypValAr = new TypedValue[2];
                acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, Lay), 0);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, ShapeType), 1);
                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                // The polygon works in the current view, which is why ChangeContinuesLines zooms
                // to the ring before calling this method.
                PromptSelectionResult acSSPrompt = ed.SelectCrossingPolygon(Pntlist, acSelFtr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        lstEnt.Add(acSSObj.ObjectId);

                    }
                }

                return lstEnt;
            }
            catch (System.Exception ex)
            {
                string str = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// remove duplicate pinlist
        /// </summary>
        /// <param name="Pnts"></param>
        /// <returns></returns>
        public static Point3dCollection DelDupPoints(Point3dCollection Pnts)
        {
            Point3dCollection pt3d = new Point3dCollection();
            try
            {
                List<string> str = new List<string>();
                foreach (Point3d pnt in Pnts)
                {
                    // The key is X and Y rounded to 4 decimals, and Z is ignored. Example:
                    // (1.00001, 2, 5) and (1.00004, 2, 0) share the key "1.0000-2.0000-0.0000", so
                    // only the first is kept, in its original order.
                    string s = pnt.X.ToString("0.0000") + "-" + pnt.Y.ToString("0.0000") + "-" + "0.0000";
                    if (!str.Contains(s))
                    {
                        str.Add(s);
                        pt3d.Add(pnt);
                    }
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " DelDupPoints", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return pt3d;
        }

        /// <summary>
        /// convert polylin to pointlist
        /// </summary>
        /// <param name="Pln"></param>
        /// <returns></returns>
        public static Point3dCollection GetPoints(Polyline Pln)
        {
            try
            {
                Point3dCollection pt3c = new Point3dCollection();
                // Returns vertices 0 through n-1 in order, with elevation as Z. A closed polyline
                // does not get its first vertex repeated at the end.
                for (int i = 0; i <= Pln.NumberOfVertices - 1; i++)
                {
                    pt3c.Add(Pln.GetPoint3dAt(i));
                }
                return pt3c;
            }
            catch (System.Exception ex)
            {
                string St = ex.Message;
                // Any failure, such as a null polyline, returns null instead of an empty
                // collection.
                return null;
            }
        }

        /// <summary>
        /// create a polygon buffer
        /// </summary>
        /// <param name="BasePnt"></param>
        /// <param name="BufVal"></param>
        /// <returns></returns>
        public static Point3dCollection GetCirBuffer(Point3d BasePnt, double BufVal)
        {
            int ang = 1;
            Point3dCollection Pntlist = new Point3dCollection();
            // The loop adds 19 points at 20, 40, ..., 380 degrees. DtoR turns 380 into 20, so the
            // last point repeats the first and closes an 18-sided ring of radius BufVal.
            for (short i = 0; i <= 18; i++)
            {
                Point3d P1 = PolarPoints(BasePnt, DtoR(ang * 20), BufVal);
                Pntlist.Add(P1);
                ang++;
            }
            return Pntlist;
        }

        /// <summary>
        /// return polar points
        /// </summary>
        /// <param name="pPt"></param>
        /// <param name="dAng"></param>
        /// <param name="dDist"></param>
        /// <returns></returns>

        public static Point3d PolarPoints(Point3d pPt, double dAng, double dDist)
        {
            // The angle is in radians, measured counter-clockwise from +X, and Z is copied
            // unchanged. Example: (0,0,0) at π/2 with distance 10 gives roughly (0,10,0).
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }

        /// <summary>
        /// convert degree to rediants
        /// </summary>
        /// <param name="ang"></param>
        /// <returns></returns>
        public static double DtoR(double ang)
        {
            // Subtracts 360 only once, so 380 becomes 20 and 720 becomes 360; negative angles pass
            // through unchanged. Example: 380 gives 20°, which is about 0.349 rad.
            double dAng = ang >= 360 ? ang - 360 : ang;
            return dAng != 0 ? dAng * Math.PI / 180 : 0;
        }

        /// <summary>
        /// update layer color, linetype, linewidth
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="ColorIndx"></param>
        /// <param name="lineWeight"></param>
        /// <param name="lineTypeObjID"></param>
        public static void ChangeLayerColor(string layerName, Int16 ColorIndx, LineWeight lineWeight, ObjectId lineTypeObjID)
        {
            try
            {
                Document doc = acApp.DocumentManager.MdiActiveDocument;
                Database db = acApp.DocumentManager.MdiActiveDocument.Database;
                Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
                using (acApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        SymbolTableEnumerator enumerator = lt.GetEnumerator();

                        while (enumerator.MoveNext())
                        {
                            ObjectId layerid = enumerator.Current;
                            LayerTableRecord ltr = tr.GetObject(layerid, OpenMode.ForRead) as LayerTableRecord;
                            // The first case-insensitive name match is updated. If no layer
                            // matches, nothing changes, but the regen and the commit still run.
                            if (ltr.Name.ToUpper() == layerName.ToUpper())
                            {
                                ltr.UpgradeOpen();
                                // The colour is set by index, and the lineweight and linetype id
                                // are replaced. The linetype id must belong to this drawing's
                                // linetype table.
                                ltr.Color = Color.FromColorIndex(ColorMethod.ByColor, ColorIndx);

                                ltr.LineWeight = lineWeight;
                                ltr.LinetypeObjectId = lineTypeObjID;
                                ltr.DowngradeOpen();
                                break;
                            }
                        }
                        // Regen redraws the drawing so the new layer look shows at once.
                        ed.Regen();
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// get all layer list
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<string> getAllLayerList(Document doc)
        {
            List<string> list = new List<string>();
            try
            {
                Database db = doc.Database;
                Editor ed = doc.Editor;
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        SymbolTableEnumerator enumerator = lt.GetEnumerator();

                        while (enumerator.MoveNext())
                        {
                            ObjectId layerid = enumerator.Current;
                            LayerTableRecord ltr = tr.GetObject(layerid, OpenMode.ForWrite) as LayerTableRecord;
                            // Names are returned upper-cased, one per layer in table order,
                            // including built-in layers such as "0".
                            list.Add(ltr.Name.ToUpper());
                        }
                        tr.Commit();
                        System.GC.Collect();
                    }
                }
                System.GC.Collect();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return list;
        }

        /// <summary>
        /// delete xrecord
        /// </summary>
        /// <param name="cDBObject"></param>
        /// <param name="KeyName"></param>
        public static void DelXRecord(DBObject cDBObject, string KeyName)
        {
            // The document is not locked here, and any failure is swallowed, in which case the
            // transaction ends without commit.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectId extensionDictionary = cDBObject.ExtensionDictionary;
                    if (extensionDictionary != ObjectId.Null)
                    {
                        Entity entity = (Entity)cDBObject;
                        using (DBDictionary dictionary = (DBDictionary)tr.GetObject(extensionDictionary, OpenMode.ForRead))
                        {
                            if (dictionary.Contains(KeyName))
                            {
                                // Only the Xrecord under KeyName is erased; the other records and
                                // the extension dictionary itself stay.
                                Xrecord xrecord = (Xrecord)tr.GetObject(dictionary.GetAt(KeyName), OpenMode.ForWrite);
                                xrecord.Erase();
                            }
                        }
                    }

                    tr.Commit();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// do split polyline
        /// </summary>
        /// <param name="LinearEntity"></param>
        /// <param name="cPoint"></param>
        /// <param name="srcObject"></param>
        /// <param name="newObject"></param>
        /// <param name="Doc"></param>
        public static void BreakLinear(DBObject LinearEntity, Point3d cPoint, out DBObject srcObject, out DBObject newObject, Document Doc)
        {
            newObject = null;
            srcObject = null;
            try
            {
                using (Transaction tr = Doc.TransactionManager.StartTransaction())
                {
                    // New pieces are appended to the current space, model or paper, not always to
                    // model space.
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(Doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                    Curve curve = LinearEntity as Curve;
                    if (curve == null) return;
                    // The split point is the nearest point on the curve itself, not on its
                    // extension, so points off the curve still split it at their projection.
                    var clpt = curve.GetClosestPointTo(cPoint, false);

                    Point3dCollection scPt = new Point3dCollection();
                    scPt.Add(clpt);
                    DBObjectCollection col = curve.GetSplitCurves(scPt);
                    bool chkOrigin = false;
                    // The split only goes ahead when it yields exactly two pieces. A point at an
                    // end returns fewer pieces, and then nothing is added or erased.
                    if (col.Count == 2)
                    {
                        foreach (DBObject obj in col)
                        {
                            Curve cObj = obj as Curve;
                            cObj.Visible = true;
                            btr.AppendEntity(cObj);
                            tr.AddNewlyCreatedDBObject(obj, true);

                            if (!chkOrigin)
                            {
                                // The first piece takes over the original's ObjectId and handle
                                // along with its XData and extension dictionary. References to the
                                // original therefore now point at that piece, and the original
                                // object is left holding the spare id.
                                cObj.SwapIdWith(curve.ObjectId, true, true);
                                chkOrigin = true;
                                srcObject = obj;
                            }
                            else
                                newObject = obj;
                        }
                        // The original object, now under the spare id, is erased, so the drawing
                        // keeps only the two pieces.
                        LinearEntity.Erase();
                    }
                    tr.Commit();
                }
                // The second piece has no XData of its own, so it is copied from the first, which
                // inherited it in the swap. The extension dictionary, and with it the Xrecords,
                // stays only on the first piece.
                if (newObject != null && srcObject != null)
                {
                    using (Transaction tr = Doc.TransactionManager.StartTransaction())
                    {
                        Entity nwEnt = newObject as Entity;
                        {
                            TransferXdata(srcObject as Entity, nwEnt, Doc);
                            tr.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " BreakLinear", "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Get Features Which is in Current Exent
        /// </summary>
        /// <param name="Lay"></param>
        /// <param name="ShapeType"></param>
        /// <returns></returns>
        public static List<ObjectId> GetEntsOnScreen(string Lay, string ShapeType, bool SingleSelection = false)
        {
            List<ObjectId> lstEnt = new List<ObjectId>();
            try
            {
                Document acDoc = acApp.DocumentManager.MdiActiveDocument;
                Editor ed = acDoc.Editor;
                TypedValue[] acTypValAr = null;
                if (ShapeType != "" && Lay != "")
                {
                    acTypValAr = new TypedValue[2];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.LayerName, Lay), 0);
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.Start, ShapeType), 1);
                }
                else if (ShapeType == "" && Lay != "")
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.LayerName, Lay), 0);
                }
                else if (ShapeType != "" && Lay == "")
                {
                    acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((Int32)DxfCode.Start, ShapeType), 0);
                }

                SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                PromptSelectionOptions opts = new PromptSelectionOptions();
                // With SingleOnly set, selection ends after the first pick. Calls passing only two
                // arguments bind to the earlier two-parameter overload, because C# prefers a
                // candidate that needs no default arguments.
                opts.SingleOnly = SingleSelection;
                PromptSelectionResult acSSPrompt = ed.GetSelection(opts, acSelFtr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;
                    foreach (SelectedObject acSSObj in acSSet)
                    {
                        lstEnt.Add(acSSObj.ObjectId);
                    }
                }
            }
            catch
            {
                return null;
            }
            return lstEnt;
        }

        /// <summary>
        /// zoom window based on two points
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static void ZoomWin(Editor ed, Point3d min, Point3d max)
        {
            Point2d minP = new Point2d(min.X, min.Y);
            Point2d maxP = new Point2d(max.X, max.Y);

            ViewTableRecord view = new ViewTableRecord();

            // The view is centred midway between the two corners and sized to their spans, so min
            // must be the lower-left corner. Example: (0,0) and (100,50) give centre (50,25),
            // width 100 and height 50.
            view.CenterPoint = minP + ((maxP - minP) / 2.0);
            view.Height = maxP.Y - minP.Y;
            view.Width = maxP.X - minP.X;

            ed.SetCurrentView(view);
        }

        /// <summary>
        /// Insert vertex on polyline by a given point
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="pline"></param>
        /// <param name="TR"></param>
        public static void InsertVertex(Point3d pnt, Polyline pline, Transaction TR)
        {
            try
            {
                // The closest point is taken on the extended polyline. The tolerance check below
                // then rejects any point not actually on it.
                Point3d ptOnPl = pline.GetClosestPointTo(pnt, true);

                // Only points within 0.000001 of the polyline are inserted; other points are
                // ignored.
                if (pnt.DistanceTo(ptOnPl) <= 0.000001)
                {
                    double indx = pline.GetParameterAtPoint(ptOnPl);

                    // Truncating the parameter gives the index of the segment's start vertex, and
                    // the new vertex goes right after it. Example: parameter 2.4 inserts at index
                    // 3.
                    indx = Math.Truncate(indx);
                    Point3d st = pline.GetPointAtParameter(indx);
                    Point3d en = pline.GetPointAtParameter(indx + 1);

                    Polyline Pln = (Polyline)TR.GetObject(pline.ObjectId, OpenMode.ForWrite);
                    bool Chk = false;
                    for (int i = 0; i <= Pln.NumberOfVertices - 1; i++)
                    {
                        // A vertex already at the same X and Y, compared as 6-decimal strings,
                        // blocks the insert, so repeated calls do not create duplicates.
                        if (Pln.GetPoint2dAt(i).X.ToString("0.000000") == pnt.X.ToString("0.000000") && Pln.GetPoint2dAt(i).Y.ToString("0.000000") == pnt.Y.ToString("0.000000"))
                        {
                            Chk = true;
                        }
                    }
                    if (!Chk)
                    {
                        // The vertex is added with zero bulge and zero widths through the caller's
                        // transaction, which the caller must commit.
                        Pln.AddVertexAt((int)indx + 1, new Point2d(pnt.X, pnt.Y), 0, 0, 0);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// reurn feature from given handle of feature
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static DBObject HandleToDbObject(Document doc, string handle)
        {
            try
            {
                // Obtain a Handle object from the supplied string.
                Int64 num = Convert.ToInt64(handle, 16);
                // Handles are hexadecimal strings. Example: "1A" parses to 26. Text that is not
                // valid hex throws and the method returns null.
                Handle han = new Handle(num);
                // false means the id is only looked up, never created. An unknown handle throws
                // and null is returned.
                ObjectId id = doc.Database.GetObjectId(false, han, 0);
                Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                Transaction started = null;
                if (trans == null)
                {
                    trans = started = doc.Database.TransactionManager.StartTransaction();
                }
                DBObject dbObject = null;
                // started is null when an outer transaction exists, and using(null) is allowed. So
                // only a transaction started here is disposed, and the outer one stays open.
                using (started)
                {
                    // The object is opened read-only, and erased objects are returned too, because
                    // the openErased argument is true.
                    dbObject = trans.GetObject(id, OpenMode.ForRead, true);
                    if (dbObject == null) return null;
                }
                return dbObject;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// zoom to given mid point and buffer
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="Pnt"></param>
        /// <param name="Buf"></param>
        public static void ZoomToPoint(Editor ed, Point3d Pnt, double Buf)
        {
            // 0.785398 and 3.92699 are about 45° and 225° in radians, so P1 lies up-right and P2
            // down-left of Pnt, each at distance Buf. Example: Pnt (100,100) with Buf 10 gives
            // about a 14.14-unit square centred on Pnt.
            Point3d P1 = PolarPoints(Pnt, 0.785398, Buf);
            Point3d P2 = PolarPoints(Pnt, 3.92699, Buf);
            Point2d min = new Point2d(P2.X, P2.Y);
            Point2d max = new Point2d(P1.X, P1.Y);

            ViewTableRecord view = new ViewTableRecord();

            view.CenterPoint = min + ((max - min) / 2.0);
            view.Height = max.Y - min.Y;
            view.Width = max.X - min.X;

            ed.SetCurrentView(view);
        }

        /// <summary>
        /// zoom to entity
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="Doc"></param>
        public static void ZoomToEntity(DBObject obj, Document Doc)
        {
            if (obj != null)
            {
                Editor ed = Doc.Editor;
                Entity ent = (Entity)obj;
                Extents3d ext = ent.GeometricExtents;
                // The extents are moved into the current UCS before the zoom window is built from
                // them.
                ext.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                Point3d p1 = ext.MinPoint;
                Point3d p2 = ext.MaxPoint;
                Line l1 = new Line(p1, p2);
                // Each corner is pushed 25 units outward along the box diagonal. Example: extents
                // (0,0)-(30,40) give P3 = (45,60) and P4 = (-15,-20).
                Point3d P3 = commandFunctions.PolarPoints(p2, l1.Angle, 25);
                l1 = null;
                l1 = new Line(p2, p1);
                Point3d P4 = commandFunctions.PolarPoints(p1, l1.Angle, 25);
                commandFunctions.ZoomWin(ed, P4, P3);
            }
        }

        /// <summary>
        /// transfer datatypes from one feature to other feature
        /// </summary>
        /// <param name="sourceObjId"></param>
        /// <param name="targetObjId"></param>
        public static void Transfer_ObjectData(ObjectId sourceObjId, ObjectId targetObjId)
        {
            try
            {
                // Null, zero, identical or erased ids return at once without touching any table.
                if (sourceObjId == ObjectId.Null || targetObjId == ObjectId.Null ||
                    sourceObjId.ToString() == "0" || targetObjId.ToString() == "0"
                    || sourceObjId == targetObjId || sourceObjId.IsErased || targetObjId.IsErased) return;
                Database db = HostApplicationServices.WorkingDatabase;
                Document dwg = acApp.DocumentManager.GetDocument(db);
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Autodesk.Gis.Map.MapApplication mapApp = HostMapApplicationServices.Application;
                    Autodesk.Gis.Map.ObjectData.Tables tables = mapApp.ActiveProject.ODTables;
                    // If the project has no object data tables, nothing is copied, though the
                    // transaction still commits.
                    if (tables.TablesCount > 0)
                    {
                        try
                        {
                            using (Records recs = tables.GetObjectRecords(0U, sourceObjId, Constants.OpenMode.OpenForRead, false))
                                // 0 is the current active data source
                                if (recs.Count > 0)
                                {
                                    // Each record attached to the source is added to the target
                                    // through its own table, so the target gets a copy of every
                                    // record. Any failure is swallowed by the inner catch.
                                    foreach (Record rec in recs)
                                    {
                                        // Get the name of the table for the current record:
                                        String tName = rec.TableName;

                                        // Get the table object for the object's table:
                                        Autodesk.Gis.Map.ObjectData.Table t = tables[tName];

                                        t.AddRecord(rec, targetObjId);
                                    }
                                }
                        }
                        catch
                        {
                        }
                    }
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Errors outside the record copy, such as a failure getting the Map application,
                // are rethrown to the caller instead of being shown.
                throw ex;
            }
        }

        /// <summary>
        /// transfer XData from oene feature to New feature which form split feature
        /// </summary>
        /// <param name="BaseEntity"></param>
        /// <param name="TargetEntity"></param>
        /// <param name="Doc"></param>
        public static void TransferXdata(Entity BaseEntity, Entity TargetEntity, Document Doc)
        {
            try
            {
                if (BaseEntity.ObjectId == ObjectId.Null || TargetEntity.ObjectId == ObjectId.Null ||
                    BaseEntity.ObjectId.ToString() == "0" || TargetEntity.ObjectId.ToString() == "0") return;
                using (Transaction tr = Doc.TransactionManager.StartTransaction())
                {
                    if (BaseEntity != null && TargetEntity != null)
                    {
                        DBObject Dbt = tr.GetObject(TargetEntity.ObjectId, OpenMode.ForWrite);
                        // The XData is read from BaseEntity as passed in, without reopening it in
                        // this transaction.
                        ResultBuffer rTarget = BaseEntity.XData;
                        if (rTarget != null)
                        {
                            // Setting XData replaces the target's data only for the registered
                            // applications present in the buffer. Applications missing from the
                            // buffer keep their data on the target.
                            Dbt.XData = rTarget;
                            rTarget.Dispose();
                        }
                    }
                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " - TransferXdata", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Get last entity in drawing
        /// </summary>
        /// <returns></returns>
        public static DBObject GetLastEntity()
        {
            try
            {
                // SelectLast picks the most recently added visible entity. If there is none,
                // reading Value or index 0 throws, and the error is shown in a message box.
                PromptSelectionResult acSSPrompt = acApp.DocumentManager.MdiActiveDocument.Editor.SelectLast();
                ObjectId[] Objids = acSSPrompt.Value.GetObjectIds();
                ObjectId item = Objids[0];
                Autodesk.AutoCAD.DatabaseServices.Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                // An object is returned only when the caller already has a transaction open;
                // without one the result is null.
                if (trans != null)
                {
                    DBObject cEnty = trans.GetObject(item, OpenMode.ForRead);
                    return cEnty;
                }
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message + " GetlastEntity", "VALVANIX Toolbar"); }
            return null;
        }

        /// <summary>
        /// Change layer and color of given Entity
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="objID"></param>
        /// <param name="LayerName"></param>
        /// <param name="colIndx"></param>
        public static void ChangeEntityLayerColor(Document doc, ObjectId objID, string LayerName, int colIndx = 256)
        {
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        Entity ent = tr.GetObject(objID, OpenMode.ForRead) as Entity;
                        ent.UpgradeOpen();
                        // The layer is changed only when it exists in the drawing, but the colour
                        // index is always applied.
                        if (IsLayerExists(LayerName)) ent.Layer = LayerName;
                        ent.ColorIndex = colIndx;
                        var className = ent.ObjectId.ObjectClass.Name.ToString();
                        // For a block reference, every entity in its block definition is
                        // recoloured, which changes all inserts of that block. For a point, the
                        // cast gives null, and the swallowed exception leaves only the entity's
                        // own colour changed.
                        if (className == "AcDbBlockReference" || className == "AcDbPoint")
                        {
                            try
                            {
                                BlockReference blk = ent as BlockReference;
                                BlockTableRecord blktblRec = tr.GetObject(blk.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                foreach (ObjectId item in blktblRec)
                                {
                                    Entity item1 = (Entity)tr.GetObject(item, OpenMode.ForWrite);
                                    // short.Parse turns the int index into the short the colour
                                    // call needs; values outside the short range throw and are
                                    // swallowed.
                                    item1.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, short.Parse(colIndx.ToString()));
                                }
                            }
                            catch (System.Exception) { }
                        }
                        ent.DowngradeOpen();
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// returns true or false  based on a layer existence in drawing
        /// </summary>
        /// <param name="LayerName"></param>
        /// <returns></returns>
        public static bool IsLayerExists(string LayerName)
        {
            bool res = false;
            Database db = acApp.DocumentManager.MdiActiveDocument.Database;
            Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (acApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        SymbolTableEnumerator enumerator = lt.GetEnumerator();

                        while (enumerator.MoveNext())
                        {
                            ObjectId layerid = enumerator.Current;
                            LayerTableRecord ltr = tr.GetObject(layerid, OpenMode.ForWrite) as LayerTableRecord;
                            // The whole layer table is scanned for a case-insensitive match,
                            // without stopping early, and the result is true if any layer matches.
                            if (ltr.Name.ToUpper() == LayerName.ToUpper())
                            {
                                res = true;
                            }
                        }
                        tr.Commit();
                        System.GC.Collect();
                    }
                }
                System.GC.Collect();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return res;
        }

        /// <summary>
        /// get features as per style
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="featureType"></param>
        /// <param name="isSingleOnly"></param>
        /// <returns></returns>
        public static ObjectIdCollection GetSelection(string msg, string featureType, bool isSingleOnly)
        {
            ObjectIdCollection oids = new ObjectIdCollection();
            Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                PromptSelectionOptions pso = new PromptSelectionOptions();

                pso.SingleOnly = isSingleOnly;
                pso.MessageForAdding = msg;


                TypedValue[] fType = new TypedValue[1];
                // The filter uses only the entity type, which accepts wildcards, so objects on any
                // layer can be picked. msg is the prompt shown while adding.
                fType[0] = new TypedValue((int)DxfCode.Start, featureType);

                SelectionFilter sf = new SelectionFilter(fType);
                PromptSelectionResult psr = ed.GetSelection(pso, sf);

                // Cancellation or an empty selection returns an empty collection, never null.
                if (psr.Status == PromptStatus.OK)
                {
                    ObjectId[] objIds = psr.Value.GetObjectIds();
                    oids = new ObjectIdCollection(objIds);

                }


            }
            catch (System.Exception)
            {
                return oids;
            }
            return oids;
        }

        /// <summary>
        /// change Width of polyline and Color
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ColIndx"></param>
        /// <param name="linWght"></param>
        public static void ChangeWidthColor(ObjectId id, int ColIndx, LineWeight linWght)
        {
            try
            {
                Document doc = acApp.DocumentManager.MdiActiveDocument;
                Database db = acApp.DocumentManager.MdiActiveDocument.Database;
                using (acApp.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        ent.UpgradeOpen();
                        // The colour index and lineweight are set on the entity itself. Errors are
                        // swallowed, so an invalid id leaves the drawing unchanged.
                        ent.ColorIndex = ColIndx;
                        ent.LineWeight = linWght;
                        ent.DowngradeOpen();
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// create polylin as per given start point and end point
        /// </summary>
        /// <param name="Stpt"></param>
        /// <param name="Enpt"></param>
        /// <returns></returns>
        public static Polyline CreatePoly(Point3d Stpt, Point3d Enpt)
        {
            Polyline pl = null;
            try
            {
                Document DDoc = acApp.DocumentManager.MdiActiveDocument;
                using (DocumentLock docLc = DDoc.LockDocument())
                {
                    using (Transaction tr = DDoc.TransactionManager.StartTransaction())
                    {
                        // A two-vertex polyline is built from the X and Y of the given points,
                        // with zero bulge and widths; Z values are ignored.
                        pl = new Polyline(2);
                        pl.AddVertexAt(0, new Point2d(Stpt.X, Stpt.Y), 0, 0, 0);
                        pl.AddVertexAt(1, new Point2d(Enpt.X, Enpt.Y), 0, 0, 0);
                        BlockTable bT = tr.GetObject(DDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (bT != null)
                        {
                            // The polyline always goes into model space, whatever space is
                            // current.
                            BlockTableRecord bTR = tr.GetObject(bT[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            bTR.AppendEntity(pl);
                            tr.AddNewlyCreatedDBObject(pl, true);
                        }
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " - CreatePoly", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // The polyline is returned even if the append failed, so callers should check its
            // ObjectId before using it as part of the drawing.
            return pl;
        }

        #endregion Drawing Functions
    }
}
