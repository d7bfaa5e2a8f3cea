/*
 * Lets a user edit a drawing's revision history and title fields and writes them into the active
 * AutoCAD drawing. Load picks the first layout whose name contains "Key", reads per-layout
 * positions from the "Layout" sheet of an Excel workbook, and fills the boxes and the grid from
 * text found near those positions on layer DrgRevisionHistory. Update validates the grid, makes
 * sure that layer exists, and deletes what the layer selection returns. It then rewrites each row
 * as text, followed by a DBPoint with an Xrecord, the drawing number, and the project, car and
 * sheet texts. The static isChk flag carries validation results between the Update click, text
 * placement and the cell-edit handler, and decides whether the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using GlobalFunction.HC;
using GlobalFunction.SS;
using System.IO;
using OfficeOpenXml;
using System.Globalization;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace SyroRio
{
    /// <summary>
    /// The form's handlers share drawing state through fields. DnameEnt and the grid are filled
    /// during Load and read during Update. isChk is static, so it is shared by every instance of
    /// the form, and it is reset to true at the start of each Update click.
    /// </summary>
    public class UpdateDatainGrid : System.Windows.Forms.Form
    {
        /// <summary>
        /// Validation result. It is set true when Update is clicked and cleared by any blank field,
        /// bad date or duplicate revision found afterwards. While it is false, btnUpdate_Click
        /// keeps the form open and dataGridView1_CellEndEdit re-checks all rows after each edit.
        /// </summary>
        private static bool isChk;
        /// <summary>
        /// Folder of the running assembly, computed once when the type is initialised; the
        /// configuration workbook path is built from it.
        /// </summary>
        public static string path_dll = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Workbook that GetAttributesPosition opens, expected in a Configuration folder beside the
        /// assembly. The field is public and static, so assigning it redirects every later position
        /// lookup in every instance.
        /// </summary>
        public static string ExcelPath = path_dll + @"\Configuration\VALVANIX_CADTemplate_Configuration.xlsx";
        /// <summary>
        /// Drawing number read from the title text during Load, kept alongside the value copied
        /// into txtDwgName.
        /// </summary>
        private string ExitDwgname = string.Empty;
        private string ExitProjNO = string.Empty;
        /// <summary>
        /// Entity whose text chkExtDwgName last returned during Load. Each successful lookup
        /// overwrites it, so after FillA0OtherAttributes it holds the last of the drawing, project,
        /// car or sheet texts that was found. The confirmation branches of updateDwgName and
        /// updateProjectNo edit this entity.
        /// </summary>
        private Entity DnameEnt = null;
        /// <summary>
        /// The date picker laid over a DATE cell. At most one exists, because each cell click
        /// removes and disposes the previous picker before a new one is made.
        /// </summary>
        private DateTimePicker _dtp = null;
        public UpdateDatainGrid()
        {
            // Creates the grid with its three columns and the four text boxes, and wires the Load,
            // Update, Cancel and grid handlers; every other method relies on these controls
            // existing.
            InitializeComponent();
        }

        // Method to create polygon using points
        public void CreatePoly(Point3dCollection pnt, string Lay)
        {
            // Adds one lightweight polyline to the paper-space block in its own transaction, with
            // one vertex per point in the given order. The Closed flag is never set, so a closed
            // outline needs its first point repeated at the end, as place2ndTable does.
            Polyline acPoly = null;
            try
            {
                // Always works on the document that is active at call time and locks it for the
                // duration, so the database can be modified from this form's event handlers.
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                using (doc.LockDocument())
                {
                    using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                    {
                        acPoly = new Polyline();
                        acPoly.SetDatabaseDefaults();
                        acPoly.Layer = Lay;
                        acPoly.LineWeight = LineWeight.ByLayer;
                        // Colour index 256 with ColorMethod.ByLayer, together with the ByLayer
                        // lineweight, makes the polyline take its look from layer Lay.
                        acPoly.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                        // The Continuous linetype id is fetched before the entity exists in the
                        // database; it is applied only at the changeLineStyle call, after the
                        // polyline has been appended.
                        Autodesk.AutoCAD.DatabaseServices.ObjectId lt = FN_Globle.LineTypeObjId("Continuous", doc.Database);

                        // Vertex i comes from point i with Z dropped, zero bulge and zero start
                        // and end widths. Example: the five points place2ndTable passes for its
                        // first cell give (x1,y1), (x2,y1), (x2,y2), (x1,y2), (x1,y1), a rectangle
                        // whose last edge returns to the start.
                        for (int i = 0; i <= pnt.Count - 1; i++)
                        {
                            acPoly.AddVertexAt(i, new Autodesk.AutoCAD.Geometry.Point2d(pnt[i].X, pnt[i].Y), 0, 0, 0);
                        }

                        // Open the Block table for read
                        BlockTable acBlkTbl;
                        // The block table is read only to find the paper-space record; if the cast
                        // gives null, the polyline is not appended to any block.
                        acBlkTbl = acTrans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                        // Open the Block table record Paper space for write
                        if (acBlkTbl != null)
                        {
                            BlockTableRecord acBlkTblRec;
                            // BlockTableRecord.PaperSpace names the *Paper_Space record, which is
                            // opened for write so it can take the new entity.
                            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;

                            acBlkTblRec.AppendEntity(acPoly);
                            acTrans.AddNewlyCreatedDBObject(acPoly, true);
                        }

                        // Runs after AppendEntity and AddNewlyCreatedDBObject, so the polyline
                        // already belongs to the database and to this transaction when its
                        // linetype changes.
                        FN_Globle.changeLineStyle(lt, acPoly, doc);

                        //Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                }
                // Regenerates after the commit so the new outline shows. place2ndTable calls this
                // method four times, so the drawing regenerates once per cell.
                doc.Editor.Regen();
            }
            catch (System.Exception ex)
            {
                // Errors are shown with the method name appended and then swallowed, so a caller
                // drawing several polylines carries on with the next one.
                MessageBox.Show(ex.Message + " - CreatePoly", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Place 2nd Table Data for KeyPlan
        private void place2ndTable(Document doc, double x1, double x2, double x3, double x4, double x5, double y1, double y2, string layname)
        {
            // Draws a row of four adjacent rectangles spanning y1 to y2, split at x1, x2, x3, x4
            // and x5. For example, x values 0, 10, 20, 30, 40 give cells 0–10, 10–20, 20–30 and
            // 30–40. Each rectangle goes through CreatePoly in its own transaction, so each shared
            // edge is drawn twice, once by each neighbour.
            try
            {
                Database acCurDb = doc.Database;
                Editor acEd = doc.Editor;

                using (doc.LockDocument())
                {
                    Point3dCollection pnt1 = new Point3dCollection();

                    Point3d pnt11 = new Point3d(x1, y1, 0);
                    Point3d pnt12 = new Point3d(x2, y1, 0);
                    Point3d pnt13 = new Point3d(x2, y2, 0);
                    Point3d pnt14 = new Point3d(x1, y2, 0);


                    pnt1.Add(pnt11);
                    pnt1.Add(pnt12);
                    pnt1.Add(pnt13);
                    pnt1.Add(pnt14);
                    // The starting corner is added again so the outline returns to it; CreatePoly
                    // builds an open polyline and would otherwise leave the fourth side undrawn.
                    pnt1.Add(pnt11);

                    // Create Polyline using given points
                    CreatePoly(pnt1, layname);

                    Point3dCollection pnt2 = new Point3dCollection();

                    Point3d pnt15 = new Point3d(x2, y1, 0);
                    Point3d pnt16 = new Point3d(x3, y1, 0);
                    Point3d pnt17 = new Point3d(x3, y2, 0);
                    Point3d pnt18 = new Point3d(x2, y2, 0);


                    pnt2.Add(pnt15);
                    pnt2.Add(pnt16);
                    pnt2.Add(pnt17);
                    pnt2.Add(pnt18);
                    pnt2.Add(pnt15);

                    // Create Polyline using given points
                    CreatePoly(pnt2, layname);

                    // The third and fourth cells follow the same five-point pattern, from x3 to x4
                    // here and from x4 to x5 below.
                    Point3dCollection pnt3 = new Point3dCollection();

                    Point3d pnt19 = new Point3d(x3, y1, 0);
                    Point3d pnt20 = new Point3d(x4, y1, 0);
                    Point3d pnt21 = new Point3d(x4, y2, 0);
                    Point3d pnt22 = new Point3d(x3, y2, 0);


                    pnt3.Add(pnt19);
                    pnt3.Add(pnt20);
                    pnt3.Add(pnt21);
                    pnt3.Add(pnt22);
                    pnt3.Add(pnt19);

                    // Create Polyline using given points
                    CreatePoly(pnt3, layname);

                    Point3dCollection pnt4 = new Point3dCollection();

                    Point3d pnt23 = new Point3d(x4, y1, 0);
                    Point3d pnt24 = new Point3d(x5, y1, 0);
                    Point3d pnt25 = new Point3d(x5, y2, 0);
                    Point3d pnt26 = new Point3d(x4, y2, 0);


                    pnt4.Add(pnt23);
                    pnt4.Add(pnt24);
                    pnt4.Add(pnt25);
                    pnt4.Add(pnt26);
                    pnt4.Add(pnt23);

                    // Create Polyline using given points
                    CreatePoly(pnt4, layname);
                }
            }
            catch (System.Exception ex)
            {
                // A failure is shown with the title only. Cells already drawn by earlier
                // CreatePoly calls stay in the drawing, because each was committed on its own.
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Handles the Update button. It checks the drawing number and the grid, then writes the
        /// revision history to the Key layout through UpdateForKeyPlanA0. The form closes only if
        /// isChk is still true after writing, so errors found while placing text keep the dialog
        /// open with the cells marked.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            //Check the dgn Name is not empty
            isChk = true;

            // Stops before any grid check or drawing change. isChk stays true on this path, but
            // nothing here closes the form.
            if (txtDwgName.Text == "" || txtDwgName.Text == string.Empty)
            {
                MessageBox.Show("Drawing name should not empty", "VALVANIX Toolbar");
            }
            else
            {
                // The first pass validates without touching the drawing. Every row that has at
                // least one value must have all three, and each missing cell gets its own error
                // mark.
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    string RevNo = Convert.ToString(dataGridView1.Rows[i].Cells[0].Value);
                    string RvDate = Convert.ToString(dataGridView1.Rows[i].Cells[1].Value);
                    string Description = Convert.ToString(dataGridView1.Rows[i].Cells[2].Value);

                    // Convert.ToString turns a null cell into an empty string, so untouched rows,
                    // including the grid's blank entry row, count as empty and are skipped.
                    if (RevNo == "" && RvDate == "" && Description == "")
                    {
                        continue;
                    }
                    else
                    {
                        if (RevNo == "" || RevNo == string.Empty)
                        {
                            // This handler sets error text but never clears it;
                            // dataGridView1_CellEndEdit clears row 0 on every edit and re-checks
                            // all rows while isChk is false.
                            dataGridView1.Rows[i].Cells[0].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                        if (RvDate == "" || RvDate == string.Empty)
                        {
                            dataGridView1.Rows[i].Cells[1].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                        if (Description == "" || Description == string.Empty)
                        {
                            dataGridView1.Rows[i].Cells[2].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                    }
                }
                // One message covers all the marked cells, and the drawing is left untouched.
                if (!isChk)
                {
                    MessageBox.Show("Please Enter mandatory fields.", "VALVANIX Toolbar");
                }
                else
                {
                    if (isChk)
                    {
                        //Getting current document and starting a transaction
                        Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                        //read layer value
                        string LyrName = "DrgRevisionHistory";

                        // Locks the active document and opens an open-close transaction.
                        // UpdateForKeyPlanA0 commits and disposes this transaction itself once the
                        // layer is in place, and the using block then ends it again.
                        using (acDoc.LockDocument())
                        {
                            using (Transaction acTrans = acDoc.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                // Get the block table for the current database
                                BlockTable acBlkTbl = acTrans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;

                                // TILEMODE 0 together with SwitchToPaperSpace puts the editor in a
                                // layout with paper space active, matching the paper-space record
                                // opened just above.
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TILEMODE", 0);

                                acDoc.Editor.SwitchToPaperSpace();

                                // Find Valvanix layout name
                                DBDictionary layoutDictionary = acTrans.GetObject(acDoc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                                string layoutName = "";
                                // Takes the first layout, in the dictionary's enumeration order,
                                // whose name contains "Key". The test is case-sensitive, so a
                                // layout named "KEYPLAN" does not match. Load applies the same
                                // rule, so both handlers see the same layout.
                                foreach (DBDictionaryEntry item in layoutDictionary)
                                {
                                    string layname = item.Key;
                                    if (layname.Contains("Key"))
                                    {
                                        layoutName = item.Key;
                                        break;
                                    }
                                }
                                if (!string.IsNullOrEmpty(layoutName))
                                {
                                    // Every sheet size goes through the A0 routine; its positions
                                    // come from the workbook rows whose column A equals this
                                    // layout name.
                                    UpdateForKeyPlanA0(acDoc, acTrans, LyrName, layoutName);
                                }
                                else
                                {
                                    // With no matching layout nothing is written. isChk is still
                                    // true, so the form closes below after this message.
                                    MessageBox.Show("Valvanix Template not found", "VALVANIX Toolbar");
                                }
                            }
                        }
                    }
                    // isChk can have been cleared during text placement by a badly formatted date
                    // or a duplicate revision number. The texts are committed even then, and the
                    // form stays open so the marked cells can be corrected.
                    if (isChk)
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Fixed-coordinate variant for an A4 sheet. It ensures the layer exists, clears the layer
        /// and writes the grid rows upward from Y 85.4336 in steps of 2.5 with text height 0.8. The
        /// recX values are the X positions of the row texts.
        /// </summary>
        private void UpdateForKeyPlanA4(Document doc, Transaction trans, string LyrName, string layoutName)
        {
            try
            {
                // Old Format  
                //A4 size values
                double recX1 = 241.564; //illust
                double recX2 = 246.3592; //LHM
                double recX3 = 252.9526; //DE
                double recX4 = 276.2437; //DATE
                double recY = 85.4336;
                double txtX1 = 240.7453;
                double txtX2 = 245.7265;
                double txtX3 = 252.131;
                double txtX4 = 275.4057;
                double txtX5 = 291; //291
                double txtY = 87.4522;
                double txtY2 = 89.9522;//Attribute text first line and population will start from this point

                Autodesk.AutoCAD.DatabaseServices.DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                // Layer work happens only when the layout exists. Otherwise the caller's
                // transaction is neither committed nor disposed here, and the clearing and placing
                // below still run.
                if (newDict.Contains(layoutName))
                {
                    // Getting layout name to place Data
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl2 = trans.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;

                    // Layer checking and creation if not found
                    if (!acLyrTbl2.Has(LyrName))
                    {
                        // The new layer gets only a name, so its colour, linetype and lineweight
                        // are the LayerTableRecord defaults; the texts placed later are ByLayer
                        // and take these.
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord())
                        {
                            // Assign the layer a name
                            acLyrTblRec.Name = LyrName;

                            // Upgrade the Layer table for write
                            acLyrTbl2.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            acLyrTbl2.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    // Committing the caller's transaction here writes the layer before the later
                    // steps, which open their own transactions and place text on it. After this
                    // call the caller must not use that transaction again.
                    trans.Commit();
                    trans.Dispose();
                }

                //step 2 - third
                // Delete existing data for revision history
                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel("DrgRevisionHistory", "*");

                // Deletes each object the layer selection returns, so running Update again
                // replaces the previous rows instead of adding new text on top of them.
                if (lstObjId.Count > 0)
                {
                    foreach (ObjectId item in lstObjId)
                    {
                        FN_Globle.DelEnt(item, doc);
                    }
                }


                // Worked example for A4: row 0 goes at Y 85.4336, row 1 at 87.9336, row 2 at
                // 90.4336, each 2.5 apart with height 0.8. The name "KeyPlanA4" selects the
                // workbook rows used for the drawing number and the revision point.
                PlaceTextAsperDataGrid(doc, recX1, recX2, recX3, recX4, ref recY, txtX1, txtX2, txtX3, txtX4, txtX5, ref txtY, ref txtY2, LyrName, 0.8, 2.5, "KeyPlanA4");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Fixed-coordinate A2 variant of the same sequence: layer check, clearing, then placement
        /// from Y 171.144 with a 4.5 step and text height 1.73.
        /// </summary>
        private void UpdateForKeyPlanA2(Document doc, Transaction trans, string LyrName, string layoutName)
        {
            try
            {
                // Old Format  
                //A2 size values
                double recX1 = 485.5517; //illust
                double recX2 = 495.2776; //LHM
                double recX3 = 507.6711; //DE
                double recX4 = 557.6714; //DATE
                double recY = 171.144;
                double txtX1 = 484.0873;
                double txtX2 = 493.7702;
                double txtX3 = 506.2197;
                double txtX4 = 556.322;
                double txtX5 = 574; //291
                double txtY = 174.6865;
                double txtY2 = 179.1865;//Attribute text first line and population will start from this point

                Autodesk.AutoCAD.DatabaseServices.DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    // Getting layout name to place Data
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl2 = trans.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;

                    // Layer checking and creation if not found
                    if (!acLyrTbl2.Has(LyrName))
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord())
                        {
                            // Assign the layer a name
                            acLyrTblRec.Name = LyrName;

                            // Upgrade the Layer table for write
                            acLyrTbl2.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            acLyrTbl2.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    trans.Commit();
                    trans.Dispose();
                }

                //step 2 - third
                // Delete existing data for revision history
                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel("DrgRevisionHistory", "*");

                if (lstObjId.Count > 0)
                {
                    foreach (ObjectId item in lstObjId)
                    {
                        FN_Globle.DelEnt(item, doc);
                    }
                }


                // Rows land at 171.144, 175.644, 180.144 and so on. loadA2Info reads them back
                // with bands that start at 170.1909 and step by the same 4.5.
                PlaceTextAsperDataGrid(doc, recX1, recX2, recX3, recX4, ref recY, txtX1, txtX2, txtX3, txtX4, txtX5, ref txtY, ref txtY2, LyrName, 1.73, 4.5, "KeyPlanA2");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// A1 variant whose column X values come from the workbook rows REVGRID, DATE, DESCRIPTION
        /// and APPRD for this layout.
        /// </summary>
        private void UpdateForKeyPlanA1(Document doc, Transaction trans, string LyrName, string layoutName)
        {
            try
            {
                //Excel Attribut asignment
                Dictionary<string, List<double>> attributesPosition = GetAttributesPosition(layoutName);
                List<double> list = new List<double>();

                // TryGetValue sets list to null when the key is absent, so a missing row throws on
                // the indexer. The catch reports it before any drawing change, and isChk stays
                // true. Each entry holds the C, D and E cells, and index 0 is used as X.
                attributesPosition.TryGetValue("REVGRID", out list);
                double recX1 = list[0]; //illust
                attributesPosition.TryGetValue("DATE", out list);
                double recX2 = list[0]; //LHM
                attributesPosition.TryGetValue("DESCRIPTION", out list);
                double recX3 = list[0]; //DE
                attributesPosition.TryGetValue("APPRD", out list);
                double recX4 = list[0]; //DATE
                // The start Y is index 1 of the APPRD entry, which is the last list fetched, not
                // of REVGRID.
                double recY = list[1]; //291
                //------------
                double txtX1 = 691;
                double txtX2 = 705;
                double txtX3 = 723;
                double txtX4 = 795.4403;
                double txtX5 = 821; //291
                double txtY = 246;
                double txtY2 = 252.5;//Attribute text first line and population will start from this point

                Autodesk.AutoCAD.DatabaseServices.DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    // Getting layout name to place Data
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl2 = trans.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;

                    // Layer checking and creation if not found
                    if (!acLyrTbl2.Has(LyrName))
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord())
                        {
                            // Assign the layer a name
                            acLyrTblRec.Name = LyrName;

                            // Upgrade the Layer table for write
                            acLyrTbl2.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            acLyrTbl2.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    trans.Commit();
                    trans.Dispose();
                }

                //step 2 - third
                // Delete existing data for revision history
                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel("DrgRevisionHistory", "*");

                if (lstObjId.Count > 0)
                {
                    foreach (ObjectId item in lstObjId)
                    {
                        FN_Globle.DelEnt(item, doc);
                    }
                }

                // Uses height 2.5 and step 6.5. PlaceTextAsperDataGrid looks up DRAWING NO and
                // REVGRID under the name "KeyPlanA1" rather than under layoutName.
                PlaceTextAsperDataGrid(doc, recX1, recX2, recX3, recX4, ref recY, txtX1, txtX2, txtX3, txtX4, txtX5, ref txtY, ref txtY2, LyrName, 2.5, 6.5, "KeyPlanA1");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// The routine that btnUpdate_Click calls for every Key layout. Positions come from the
        /// workbook rows whose column A equals layoutName. Rows are written with height 1.5 and
        /// step 8, and UpdateProjectandCar then writes the project, car and sheet texts.
        /// </summary>
        private void UpdateForKeyPlanA0(Document doc, Transaction trans, string LyrName, string layoutName)
        {
            try
            {
                //Excel Attribut asignment
                Dictionary<string, List<double>> attributesPosition = GetAttributesPosition(layoutName);
                List<double> list = new List<double>();

                // REVGRID, DATE and DESCRIPTION give the X of the revision, date and description
                // columns. If any of them is missing, the indexer on a null list throws and the
                // method stops with a message before changing the drawing. isChk is untouched, so
                // the form still closes afterwards.
                attributesPosition.TryGetValue("REVGRID", out list);
                double recX1 = list[0]; //illust
                attributesPosition.TryGetValue("DATE", out list);
                double recX2 = list[0]; //LHM
                attributesPosition.TryGetValue("DESCRIPTION", out list);
                double recX3 = list[0]; //DE
                double recX4 = 0.0; //DATE
                // At this point list holds the DESCRIPTION entry, so the first row's base line is
                // the Y stored for DESCRIPTION.
                double recY = list[1]; //291

                //A0 size values
                double txtX1 = 983.87141074;
                double txtX2 = 1004.0237;
                double txtX3 = 1029.9338;
                double txtX4 = 1134.2081;
                double txtX5 = 1171; //291
                double txtY = 343.3158;
                double txtY2 = 352.3158;//Attribute text first line and population will start from this point


                Autodesk.AutoCAD.DatabaseServices.DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                // Same layer step as the fixed-size variants; the commit inside ends the
                // transaction that btnUpdate_Click opened.
                if (newDict.Contains(layoutName))
                {
                    // Getting layout name to place Data
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl2 = trans.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;

                    // Layer checking and creation if not found
                    if (!acLyrTbl2.Has(LyrName))
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord())
                        {
                            // Assign the layer a name
                            acLyrTblRec.Name = LyrName;

                            // Upgrade the Layer table for write
                            acLyrTbl2.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            acLyrTbl2.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    trans.Commit();
                    trans.Dispose();
                }

                //step 2 - third
                // Delete existing data for revision history
                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel("DrgRevisionHistory", "*");

                // Every id that GetDrawingSel returns for DrgRevisionHistory is deleted before
                // placement, so the texts written below replace the earlier ones.
                if (lstObjId.Count > 0)
                {
                    foreach (ObjectId item in lstObjId)
                    {
                        FN_Globle.DelEnt(item, doc);
                    }
                }

                // Worked example: if the DESCRIPTION row holds Y 300, grid rows are placed at 300,
                // 308, 316 and so on with height 1.5. loadA0Info later reads bands of the same 8
                // units starting at 297.
                PlaceTextAsperDataGrid(doc, recX1, recX2, recX3, recX4, ref recY, txtX1, txtX2, txtX3, txtX4, txtX5, ref txtY, ref txtY2, LyrName, 1.5, 8, layoutName);

                // Project, car and sheet positions are optional. A missing Excel entry gives NaN
                // and setData skips that field only.
                try
                {
                    //project no.
                    attributesPosition.TryGetValue("PROJECTNO", out list);
                    // These lookups run after PlaceTextAsperDataGrid has committed. A failure
                    // here, silenced by the empty catch, therefore leaves the revision rows in the
                    // drawing.
                    double txtX6 = list?[0] ?? double.NaN;
                    double txtY6 = list?[1] ?? double.NaN;

                    //car no.
                    attributesPosition.TryGetValue("CARNO", out list);
                    double txtX7 = list?[0] ?? double.NaN;
                    double txtY7 = list?[1] ?? double.NaN;

                    //sheet no.
                    attributesPosition.TryGetValue("SheetNO", out list);
                    // The key must match the workbook name exactly, mixed case included, because
                    // the dictionary keys are case-sensitive.
                    double txtX8 = list?[0] ?? double.NaN;
                    double txtY8 = list?[1] ?? double.NaN;

                    //project title, car no  and sheet no update
                    UpdateProjectandCar(doc, txtX6, txtY6, txtX7, txtY7, txtX8, txtY8);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Writes the project, car and sheet texts through one transaction on the paper-space
        /// record. A point may carry NaN coordinates, which tells setData to skip that field.
        /// </summary>
        private void UpdateProjectandCar(Document acDoc, double txtX6, double txtY6, double txtX7, double txtY7, double txtX8, double txtY8)
        {
            try
            {
                Database database = acDoc.Database;

                using (acDoc.LockDocument())
                {
                    using (Transaction acTrans = database.TransactionManager.StartTransaction())
                    {
                        Dictionary<string, string> revDic = new Dictionary<string, string>();
                        BlockTable acBlkTbl = acTrans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;
                        string Val = string.Empty;

                        //Point 3d where Table Ended RevHis containinted the vaues(project no., car no., sheet no)
                        Point3d projNOpt = new Point3d(txtX6, txtY6, 0);
                        Point3d carNo = new Point3d(txtX7, txtY7, 0);
                        Point3d sheetNo = new Point3d(txtX8, txtY8, 0);

                        // 6.5 is both the search radius and the height of new project and car
                        // text. setData starts its own transaction, which nests inside this one
                        // and is kept only when this one commits.
                        setData(acDoc, revDic, acBlkTblRec, projNOpt, carNo, sheetNo, 6.5);

                        //Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                    // Regeneration runs after the commit and while the document lock is still
                    // held.
                    acDoc.Editor.Regen();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Searches around each of the three points and then edits or creates a text, all inside
        /// one transaction committed at the end. ProjectNoTxt, CartextBox and SheetNotextBox supply
        /// the strings.
        /// </summary>
        private void setData(Document doc, Dictionary<string, string> revDic, BlockTableRecord acBlkTblRec, Point3d projNOpt, Point3d carNo, Point3d sheetNo, double txtHt)
        {
            // For each non-empty box, if exactly one text on DrgRevisionHistory crosses the buffer
            // around its point, that text is rewritten. With none or several, a new text is
            // created at the point. An empty box, or a point of NaN, writes nothing for its field.
            try
            {
                using (Transaction trans = doc.TransactionManager.StartTransaction())
                {
                    //
                    //update project number
                    //
                    if (!string.IsNullOrEmpty(ProjectNoTxt.Text) && !double.IsNaN(projNOpt.X))
                    {
                        Point3dCollection crossPts = FN_Globle.GetCirBuffer(projNOpt, txtHt);
                        List<ObjectId> objId = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossPts);
                        string ProjNoVal = string.Empty;

                        // Exactly one hit counts as the field's existing text. Two or more hits
                        // are ambiguous and fall through to creating a new text at the point.
                        if (objId.Count == 1)
                        {
                            DBText NameTxt = FN_Globle.ObjectIdToDbObject(doc, objId[0]) as DBText;
                            if (NameTxt != null)
                            {
                                // The hit is reopened for write in this transaction.
                                // SetDatabaseDefaults applies the database's current defaults to
                                // it before the string, lineweight and ByLayer colour are set.
                                DBText TxtString = trans.GetObject(NameTxt.ObjectId, OpenMode.ForWrite) as DBText;
                                TxtString.SetDatabaseDefaults();
                                TxtString.TextString = ProjectNoTxt.Text;
                                TxtString.LineWeight = LineWeight.ByLayer;
                                TxtString.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                            }
                        }
                        else
                        {
                            // A new text goes exactly at the point on DrgRevisionHistory and is
                            // appended to the paper-space record that UpdateProjectandCar opened
                            // for write.
                            DBText txtProjNo = new DBText();
                            txtProjNo.SetDatabaseDefaults();
                            txtProjNo.Position = projNOpt;
                            // Height equals the search radius txtHt, which is 6.5 from
                            // UpdateProjectandCar.
                            txtProjNo.Height = txtHt;
                            txtProjNo.Layer = "DrgRevisionHistory";
                            txtProjNo.TextString = ProjectNoTxt.Text;
                            txtProjNo.LineWeight = LineWeight.ByLayer;
                            txtProjNo.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                            acBlkTblRec.AppendEntity(txtProjNo);
                            trans.AddNewlyCreatedDBObject(txtProjNo, true);

                            // If the drawing has a text style named ARIAL1, the new text uses it
                            // and ARIAL1 also becomes the drawing's current text style; otherwise
                            // the text keeps its default style.
                            TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                            if (TStyleTbl.Has("ARIAL1"))
                            {
                                TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                                TStyleTbl.UpgradeOpen();
                                TStyle.Name = "ARIAL1";
                                doc.Database.Textstyle = TStyle.ObjectId;
                                txtProjNo.TextStyleId = TStyle.ObjectId;
                            }
                        }
                    }
                    //
                    //update car number
                    //
                    if (!string.IsNullOrEmpty(CartextBox.Text) && !double.IsNaN(carNo.X))
                    {
                        // The car number follows the same steps as the project number, with the
                        // same 6.5 radius and height.
                        Point3dCollection crossCarPts = FN_Globle.GetCirBuffer(carNo, txtHt);
                        List<ObjectId> objIdCar = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossCarPts);
                        string CarNoVal = string.Empty;

                        if (objIdCar.Count == 1)
                        {
                            DBText NameTxt = FN_Globle.ObjectIdToDbObject(doc, objIdCar[0]) as DBText;
                            if (NameTxt != null)
                            {
                                DBText TxtString = trans.GetObject(NameTxt.ObjectId, OpenMode.ForWrite) as DBText;
                                TxtString.SetDatabaseDefaults();
                                TxtString.TextString = CartextBox.Text;
                                TxtString.LineWeight = LineWeight.ByLayer;
                                TxtString.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                            }
                        }
                        else
                        {
                            DBText txtCarNo = new DBText();
                            txtCarNo.SetDatabaseDefaults();
                            txtCarNo.Position = carNo;
                            txtCarNo.Height = txtHt;
                            txtCarNo.Layer = "DrgRevisionHistory";
                            txtCarNo.TextString = CartextBox.Text;
                            txtCarNo.LineWeight = LineWeight.ByLayer;
                            txtCarNo.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                            acBlkTblRec.AppendEntity(txtCarNo);
                            trans.AddNewlyCreatedDBObject(txtCarNo, true);

                            TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                            if (TStyleTbl.Has("ARIAL1"))
                            {
                                TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                                TStyleTbl.UpgradeOpen();
                                TStyle.Name = "ARIAL1";
                                doc.Database.Textstyle = TStyle.ObjectId;
                                txtCarNo.TextStyleId = TStyle.ObjectId;
                            }
                        }
                    }
                    //
                    // update sheet number
                    //
                    if (!string.IsNullOrEmpty(SheetNotextBox.Text) && !double.IsNaN(sheetNo.X))
                    {
                        // The sheet number always uses 2.5 for both search and height, whatever txtHt is,
                        // matching the 2.5 that FillA0OtherAttributes reads with.
                        Point3dCollection crossPts = FN_Globle.GetCirBuffer(sheetNo, 2.5);
                        List<ObjectId> objIdsheet = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossPts);
                        string sheetVal = string.Empty;

                        // With a single hit, the existing sheet text takes the box's string;
                        // otherwise a new text of height 2.5 is created.
                        if (objIdsheet.Count == 1)
                        {
                            DBText NameTxt = FN_Globle.ObjectIdToDbObject(doc, objIdsheet[0]) as DBText;
                            if (NameTxt != null)
                            {
                                DBText TxtString = trans.GetObject(NameTxt.ObjectId, OpenMode.ForWrite) as DBText;
                                TxtString.SetDatabaseDefaults();
                                TxtString.TextString = SheetNotextBox.Text;
                                TxtString.LineWeight = LineWeight.ByLayer;
                                TxtString.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                            }
                        }
                        else
                        {
                            DBText txtSheetNo = new DBText();
                            txtSheetNo.SetDatabaseDefaults();
                            txtSheetNo.Position = sheetNo;
                            txtSheetNo.Height = 2.5;
                            txtSheetNo.Layer = "DrgRevisionHistory";
                            txtSheetNo.TextString = SheetNotextBox.Text;
                            txtSheetNo.LineWeight = LineWeight.ByLayer;
                            txtSheetNo.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                            acBlkTblRec.AppendEntity(txtSheetNo);
                            trans.AddNewlyCreatedDBObject(txtSheetNo, true);

                            TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                            if (TStyleTbl.Has("ARIAL1"))
                            {
                                TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                                TStyleTbl.UpgradeOpen();
                                TStyle.Name = "ARIAL1";
                                doc.Database.Textstyle = TStyle.ObjectId;
                                txtSheetNo.TextStyleId = TStyle.ObjectId;
                            }
                        }
                    }
                    // One commit covers all three fields. An exception in any field skips it, so
                    // none of the three changes is kept.
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Fixed-coordinate A3 variant. Rows start at Y 114.4927 with step 3 and height 1.5, and
        /// loadA3Info reads them back with bands starting at 113.824.
        /// </summary>
        private void UpdateForKeyPlanA3(Document doc, Transaction trans, string LyrName, string layoutName)
        {
            try
            {
                // Old Format  
                //A3 size values
                double recX1 = 348.7497; //illust
                double recX2 = 355.0918; //LHM
                double recX3 = 365.0581; //DE
                double recX4 = 401.425; //DATE
                double recY = 114.4927;
                double txtX1 = 347.7828;
                double txtX2 = 354.9139;
                double txtX3 = 364.0824;
                double txtX4 = 400.9809;
                double txtX5 = 414; //291
                double txtY = 116.824;
                double txtY2 = 119.824;//Attribute text first line and population will start from this point


                Autodesk.AutoCAD.DatabaseServices.DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    // Getting layout name to place Data
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl2 = trans.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;

                    // Layer checking and creation if not found
                    if (!acLyrTbl2.Has(LyrName))
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new LayerTableRecord())
                        {
                            // Assign the layer a name
                            acLyrTblRec.Name = LyrName;

                            // Upgrade the Layer table for write
                            acLyrTbl2.UpgradeOpen();

                            // Append the new layer to the Layer table and the transaction
                            acLyrTbl2.Add(acLyrTblRec);
                            trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        }
                    }
                    trans.Commit();
                    trans.Dispose();
                }

                //step 2 - third
                // Delete existing data for revision history
                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel("DrgRevisionHistory", "*");

                if (lstObjId.Count > 0)
                {
                    foreach (ObjectId item in lstObjId)
                    {
                        FN_Globle.DelEnt(item, doc);
                    }
                }

                // Rows land at 114.4927, 117.4927, 120.4927 and so on, one slot per grid row,
                // blank ones included.
                PlaceTextAsperDataGrid(doc, recX1, recX2, recX3, recX4, ref recY, txtX1, txtX2, txtX3, txtX4, txtX5, ref txtY, ref txtY2, LyrName, 1.5, 3, "KeyPlanA3");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Writes the grid into the drawing in one transaction, one text per filled cell, then adds
        /// the revision point and drawing number through setRevAndDate. Rows start at txtY and each
        /// later row is Offval higher. txtX1, txtX2 and txtX3 are the X of the revision, date and
        /// description texts, and txtht is their height. layOutName selects the workbook rows for
        /// the drawing number and revision point. Problems found here mark cells and clear isChk,
        /// but they do not stop the commit.
        /// </summary>
        private void PlaceTextAsperDataGrid(Document acDoc, double txtX1, double txtX2, double txtX3, double txtX4, ref double txtY, double x11, double x2, double x3, double x4, double x5, ref double y1, ref double y2, string layname, double txtht, double Offval, string layOutName)
        {
            try
            {
                Database database = acDoc.Database;
                
                using (acDoc.LockDocument())
                {
                    using (Transaction acTrans = database.TransactionManager.StartTransaction())
                    {
                        // Maps revision number to date, both for the duplicate check below and for
                        // setRevAndDate, which reads its last entry.
                        Dictionary<string, string> revDic = new Dictionary<string, string>();
                        BlockTable acBlkTbl = acTrans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;
                        string Val = string.Empty;

                        // Every grid row is visited, including empty ones, and each one moves txtY
                        // on, so an empty row between filled ones leaves a gap of one step in the
                        // drawing.
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            string revNo = string.Empty;
                            string revDate = string.Empty;
                            string lastVal = string.Empty;

                            // Only the first three cells are read: revision, date and description.
                            for (int j = 0; j < 3; j++)
                            {

                                // Text is created only for cells whose Value is not null.
                                if (dataGridView1.Rows[i].Cells[j].Value != null)
                                {
                                    Val = dataGridView1.Rows[i].Cells[j].Value.ToString();

                                    // lastVal keeps the latest non-null cell of this row, so that
                                    // a null cell after a filled one can be flagged below.
                                    lastVal = Val;

                                    DBText acText = new DBText();
                                    acText.SetDatabaseDefaults();

                                    if (j == 0)
                                    {
                                        acText.Position = new Point3d(txtX1, txtY, 0);
                                        revNo = Val;
                                    }

                                    if (j == 1)
                                    {
                                        DateTime dt;
                                        string[] formatStrings = { "MM/dd/yyyy" };

                                        // The date must match MM/dd/yyyy exactly, with two-digit
                                        // month and day and a four-digit year; a single-digit
                                        // month without its leading zero fails. A failing date is
                                        // marked and clears isChk, but its text is still placed
                                        // and committed.
                                        if (!DateTime.TryParseExact(Val, formatStrings, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                                        {
                                            dataGridView1.Rows[i].Cells[j].ErrorText = "    Enter Date value(MM/DD/YYYY)";
                                            isChk = false;
                                        }

                                        acText.Position = new Point3d(txtX2, txtY, 0);
                                        revDate = Val;
                                    }

                                    if (j == 2)
                                    {
                                        acText.Position = new Point3d(txtX3, txtY, 0);
                                    }

                                    // Height, layer, ByLayer lineweight and ByLayer colour are the
                                    // same for all three columns.
                                    acText.Height = txtht;
                                    acText.Layer = layname;
                                    acText.TextString = Val;
                                    acText.LineWeight = LineWeight.ByLayer;
                                    acText.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                                    acBlkTblRec.AppendEntity(acText);
                                    acTrans.AddNewlyCreatedDBObject(acText, true);

                                    // The text style table is read for each cell. When ARIAL1
                                    // exists, it becomes both this text's style and the drawing's
                                    // current style.
                                    TextStyleTable TStyleTbl = acTrans.GetObject(acDoc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                                    if (TStyleTbl.Has("ARIAL1"))
                                    {
                                        TextStyleTableRecord TStyle = acTrans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                                        TStyleTbl.UpgradeOpen();
                                        TStyle.Name = "ARIAL1";
                                        acDoc.Database.Textstyle = TStyle.ObjectId;
                                        acText.TextStyleId = TStyle.ObjectId;
                                    }
                                }
                                else
                                {
                                    // A null cell is an error only when an earlier cell in the
                                    // same row had a value. Example: revision "B", date null and a
                                    // description flags the date. A null revision followed by a
                                    // filled date and description flags nothing, because lastVal
                                    // is still empty at j 0.
                                    if (lastVal != "" && j < 3)
                                    {
                                        dataGridView1.Rows[i].Cells[j].ErrorText = "   Field Should not blank";
                                        isChk = false;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(revNo))
                            {
                                // The new number is checked as typed, in upper case and in lower
                                // case against stored keys, which keep their original spelling.
                                // Example: after "A", a later "a" is caught through ToUpper. After
                                // "Ab", a later "AB" is not caught, since none of "AB", "AB" and
                                // "ab" is stored.
                                if (!revDic.ContainsKey(revNo) && !revDic.ContainsKey(revNo.ToUpper()) && !revDic.ContainsKey(revNo.ToLower()))
                                    revDic.Add(revNo, revDate);
                                else
                                {
                                    // After an earlier error the duplicate message is not shown;
                                    // the row still takes its line.
                                    if (isChk)
                                    {
                                        MessageBox.Show("Revision Number already existed", "VALVANIX Toolbar");
                                    }
                                    isChk = false;
                                }
                            }
                            // The step is applied after every row, even one that wrote nothing.
                            // Example with Offval 8 from 300: row 0 at 300, row 1 at 308, row 2 at
                            // 316.
                            txtY = txtY + Offval;
                        }

                        //Excel Attribut asignment
                        Dictionary<string, List<double>> attributesPosition = GetAttributesPosition(layOutName);
                        List<double> list = new List<double>();

                        attributesPosition.TryGetValue("DRAWING NO", out list);
                        // Without an entry, the fallback position that Load reads from.
                        Point3d dwgNamept = list != null ? new Point3d(list[0], list[1], 0) : new Point3d(1104.3703, 47.9257, 0); //illust

                        // The DRAWING NO list is cleared after its values have been copied into
                        // dwgNamept; the dictionary is local, so nothing else sees the change.
                        list?.Clear();
                        attributesPosition.TryGetValue("REVGRID", out list);
                        // REVGRID has no fallback. When it is missing, list is null and the
                        // indexer throws. The catch below then reports it without committing, so
                        // none of the row texts from this call are kept.
                        Point3d revPt = new Point3d(list[0], list[1], 0); //illust

                        // Fixed positions handed to setRevAndDate together with the drawing-number
                        // and revision points.
                        Point3d projNamePt = new Point3d(1115.9417, 23.205, 0);//Project Name Position, Which is Fixed

                        Point3d curDatePt = new Point3d(777.34, 54.48, 0); //Current Date Point

                        // setRevAndDate runs while this transaction is still open. Its own
                        // transactions nest here, so its point and drawing number are kept only by
                        // the commit below.
                        setRevAndDate(acDoc, revDic, acBlkTblRec, dwgNamept, curDatePt, revPt, projNamePt, 1.5);
                        acTrans.Commit();
                    }
                    // Regenerating after the commit makes the new texts visible.
                    acDoc.Editor.Regen();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Runs when the form opens. It switches to paper space, finds the Key layout and reads its
        /// workbook positions, then fills the drawing number, project, car and sheet boxes and the
        /// grid from the drawing. If no layout name contains "Key", every box and the grid stay
        /// empty.
        /// </summary>
        private void UpdateDatainGrid_Load(object sender, EventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (acDoc.LockDocument())
            {
                using (Transaction trans = acDoc.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = trans.GetObject(acDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // Same TILEMODE 0 and paper-space switch as btnUpdate_Click.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TILEMODE", 0);

                    acDoc.Editor.SwitchToPaperSpace();

                    DBDictionary layoutDictionary = trans.GetObject(acDoc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                    string layoutName = "";

                    // Zoom extents is called through the late-bound COM application object before
                    // any of the position-based searches below. As in btnUpdate_Click, the first
                    // layout name containing "Key" is taken.
                    foreach (DBDictionaryEntry item in layoutDictionary)
                    {
                        string layname = item.Key;
                        if (layname.Contains("Key"))
                        {
                            ((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).ZoomExtents();
                            layoutName = item.Key;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(layoutName))
                    {
                        //used to get attribute position from excel
                        Dictionary<string, List<double>> attributesPosition = GetAttributesPosition(layoutName);
                        List<double> list = new List<double>();
                        attributesPosition.TryGetValue("DRAWING NO", out list);
                        // Fallback position, used when the Excel sheet has no entry or it gives
                        // fewer than two numbers.
                        Point3d Dwgpt = new Point3d(1104.3703, 47.9257, 0); //Attribute point

                        if (list != null && list.Count >= 2)
                        {
                            Dwgpt = new Point3d(list[0], list[1], 0); //Attribute point
                        }

                        //Fetching Existing Drawing Number from Title block
                        Dictionary<Entity, string> data = chkExtDwgName(Dwgpt, 1.5, acDoc);

                        // chkExtDwgName returns at most one entry, so this loop runs at most once.
                        // With no single text at the point, the box stays empty and DnameEnt stays
                        // null.
                        if (data.Count > 0)
                        {
                            foreach (Entity Ename in data.Keys)
                            {
                                DnameEnt = Ename;
                                string dnVal = data[Ename];
                                // True only when dnVal is non-empty, since string.Empty and "" are
                                // equal.
                                if (dnVal != string.Empty || dnVal != "")
                                {
                                    txtDwgName.Text = dnVal;
                                    ExitDwgname = dnVal;
                                }
                            }
                        }

                        // Runs after the drawing-number lookup and overwrites DnameEnt with each
                        // further text it finds.
                        FillA0OtherAttributes(attributesPosition, acDoc);

                        // load the existing revision history into the grid
                        loadA0Info(layoutName, acDoc, trans);
                    }
                    // Commits the load transaction after the grid is filled; the searches in
                    // chkExtDwgName used transactions of their own.
                    trans.Commit();
                }
            }
        }

        private void FillA0OtherAttributes(Dictionary<string, List<double>> attributesPosition, Document Ndoc)
        {
            // Fills the project, car and sheet boxes from text near their Excel positions, using
            // radii 6.5, 6.5 and 2.5 as in setData. A position absent from Excel or with fewer
            // than two numbers makes the search run around the origin.
            try
            {
                //attributes position
                List<double> list = new List<double>();

                //project no.
                attributesPosition.TryGetValue("PROJECTNO", out list);
                Point3d Pnopt = new Point3d();
                if (list != null && list.Count >= 2)
                {
                    Pnopt = new Point3d(list[0], list[1], 0);
                }
                Dictionary<Entity, string> data = chkExtDwgName(Pnopt, 6.5, Ndoc);
                if (data.Count > 0)
                {
                    foreach (Entity Ename in data.Keys)
                    {
                        // Each text found replaces DnameEnt, so the last field found here decides
                        // which entity the confirmation branches of updateDwgName and
                        // updateProjectNo would edit.
                        DnameEnt = Ename;
                        string dnVal = data[Ename];
                        if (dnVal != string.Empty || dnVal != "")
                        {
                            ProjectNoTxt.Text = dnVal;
                        }
                    }
                }

                //car no.
                attributesPosition.TryGetValue("CARNO", out list);
                // Pnopt is reset to the origin before each field, so a missing entry does not
                // reuse the previous field's position.
                Pnopt = new Point3d();
                if (list != null && list.Count >= 2)
                {
                    Pnopt = new Point3d(list[0], list[1], 0);
                }
                data = chkExtDwgName(Pnopt, 6.5, Ndoc);
                if (data.Count > 0)
                {
                    foreach (Entity Ename in data.Keys)
                    {
                        DnameEnt = Ename;
                        string dnVal = data[Ename];
                        if (dnVal != string.Empty || dnVal != "")
                        {
                            CartextBox.Text = dnVal;
                        }
                    }
                }

                //sheet no.
                attributesPosition.TryGetValue("SheetNO", out list);
                Pnopt = new Point3d();
                if (list != null && list.Count >= 2)
                {
                    Pnopt = new Point3d(list[0], list[1], 0);
                }
                data = chkExtDwgName(Pnopt, 2.5, Ndoc);
                if (data.Count > 0)
                {
                    foreach (Entity Ename in data.Keys)
                    {
                        DnameEnt = Ename;
                        string dnVal = data[Ename];
                        if (dnVal != string.Empty || dnVal != "")
                        {
                            SheetNotextBox.Text = dnVal;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads an A3 revision table at fixed coordinates into the grid. It counts the texts in a
        /// range over the revision-number column and creates that many rows. For row i it then
        /// searches a band 3 units high in each column's X span and copies the first text found.
        /// </summary>
        private void loadA3Info(string layoutName, Document doc, Transaction trans)
        {
            try
            {

            DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

            if (newDict.Contains(layoutName))
            {
                var layoutId = newDict.GetAt(layoutName);
                Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Layout;
                BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                // Old Format  
                //A3 size values
                double recX1 = 347.7828; //illust
                double recX2 = 355.0918; //LHM
                double recX3 = 364.0824; //DE
                double recX4 = 400.9809; //DATE
                // Band k runs from 113.824 + 3k to 116.824 + 3k. UpdateForKeyPlanA3 places row k
                // at 114.4927 + 3k with height 1.5, so row k's text lies inside band k.
                double recY = 113.824;
                double txtX1 = 347.7828;
                double txtX2 = 354.9139;
                double txtX3 = 364.0824;
                double txtX4 = 400.9809;
                double txtX5 = 414; //291
                double txtY = 116.824;
                double txtY2 = 116.824;//Attribute text first line and population will start from this point

                // Rows already in the grid are discarded before reading.
                dataGridView1.Rows.Clear();

                //step 2
                // Retrieve existing data for revision history

                Point3dCollection revHistryRange = new Point3dCollection();

                // The counting range spans X from recX1 (347.7828) to txtX2 (354.9139) and Y from
                // recY to 239. The number of texts returned sets the number of grid rows.
                Point3d pnt11 = new Point3d(txtX2, recY, 0);
                Point3d pnt12 = new Point3d(recX1, recY, 0);
                Point3d pnt13 = new Point3d(recX1, 239, 0);
                Point3d pnt14 = new Point3d(txtX2, 239, 0);


                revHistryRange.Add(pnt11);
                revHistryRange.Add(pnt12);
                revHistryRange.Add(pnt13);
                revHistryRange.Add(pnt14);
                revHistryRange.Add(pnt11);

                //Fetching data based on given layer
                List<ObjectId> lstObjId = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", revHistryRange);

                //Create new rows to add existing information
                for (int i = 0; i < lstObjId.Count; i++)
                {
                    dataGridView1.Rows.Add();
                }

                for (int i = 0; i < lstObjId.Count; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        
                            if (j == 0)
                            {
                                string Val = "";
                                Point3dCollection colPoints1 = new Point3dCollection();

                                // Revision window: X from recX1 to recX2, Y from recY to txtY,
                                // which is the current band.
                                Point3d Q11 = new Point3d(recX1, recY, 0);
                                Point3d Q12 = new Point3d(recX2, recY, 0);
                                Point3d Q13 = new Point3d(recX2, txtY, 0);
                                Point3d Q14 = new Point3d(recX1, txtY, 0);


                                colPoints1.Add(Q11);
                                colPoints1.Add(Q12);
                                colPoints1.Add(Q13);
                                colPoints1.Add(Q14);
                                colPoints1.Add(Q11);

                                List<ObjectId> lstObjIdRev = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints1);

                                // Only the first id is read. Further texts in the same window are
                                // ignored, and a band with none leaves the cell empty.
                                if (lstObjIdRev.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdRev[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;

                                        //this is for revision number
                                        dataGridView1.Update();
                                        // Update and Refresh repaint the grid after each cell, so
                                        // the form redraws while rows are loading.
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            // Date window from recX2 to recX3 in the same band, written to cell 1.
                            if (j == 1)
                            {
                                string Val = "";
                                Point3dCollection colPoints2 = new Point3dCollection();

                                Point3d Q21 = new Point3d(recX2, recY, 0);
                                Point3d Q22 = new Point3d(recX3, recY, 0);
                                Point3d Q23 = new Point3d(recX3, txtY, 0);
                                Point3d Q24 = new Point3d(recX2, txtY, 0);


                                colPoints2.Add(Q21);
                                colPoints2.Add(Q22);
                                colPoints2.Add(Q23);
                                colPoints2.Add(Q24);
                                colPoints2.Add(Q21);

                                List<ObjectId> lstObjIdLHM = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints2);

                                if (lstObjIdLHM.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdLHM[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;

                                        //this is for Date number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            // Description window from recX3 to recX4 in the same band, written to
                            // cell 2.
                            if (j == 2)
                            {
                                string Val = "";

                                Point3dCollection colPoints3 = new Point3dCollection();

                                Point3d Q31 = new Point3d(recX3, recY, 0);
                                Point3d Q32 = new Point3d(recX4, recY, 0);
                                Point3d Q33 = new Point3d(recX4, txtY, 0);
                                Point3d Q34 = new Point3d(recX3, txtY, 0);


                                colPoints3.Add(Q31);
                                colPoints3.Add(Q32);
                                colPoints3.Add(Q33);
                                colPoints3.Add(Q34);
                                colPoints3.Add(Q31);

                                List<ObjectId> lstObjIdDE = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints3);

                                if (lstObjIdDE.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdDE[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;
                                        //this is for description number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                            if (j == 3)
                            {
                                string Val = "";

                                Point3dCollection colPoints4 = new Point3dCollection();

                                Point3d Q41 = new Point3d(recX4, recY, 0);
                                // txtX5 serves as the right-hand X edge of the fourth window.
                                Point3d Q42 = new Point3d(txtX5, recY, 0);
                                Point3d Q43 = new Point3d(txtX5, txtY, 0);
                                Point3d Q44 = new Point3d(recX4, txtY, 0);


                                colPoints4.Add(Q41);
                                colPoints4.Add(Q42);
                                colPoints4.Add(Q43);
                                colPoints4.Add(Q44);
                                colPoints4.Add(Q41);

                                List<ObjectId> lstObjIdAppRd = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints4);

                                if (lstObjIdAppRd.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdAppRd[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;
                                        //this is for apprd number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                        }
                        //move to next line.
                        recY = txtY;
                        // Moves to the next band: its bottom is the old top, and its top is 3
                        // higher.
                        txtY = txtY + 3;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Reads the A0 revision table back into the grid using workbook positions for the layout
        /// instead of fixed numbers. The revision, description and date windows are built from the
        /// REVGRID, DATE and DESCRIPTION entries, and band i covers the Y at which
        /// UpdateForKeyPlanA0 wrote row i.
        /// </summary>
        private void loadA0Info(string layoutName, Document doc, Transaction trans)
        {
            try
            {
                DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    var layoutId = newDict.GetAt(layoutName);
                    Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Layout;
                    BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                    //Excel Attribut asignment
                    Dictionary<string, List<double>> attributesPosition = GetAttributesPosition(layoutName);
                    List<double> list = new List<double>();

                    attributesPosition.TryGetValue("REVGRID", out list);
                    // Each column edge sits 2 units left of the workbook X at which the text was
                    // placed, so a text starting exactly at that X lies inside its window.
                    // Example: REVGRID X 1000 and DATE X 1020 make the revision window span 998 to
                    // 1018.
                    double recX1 = list[0] - 2; //illust
                    attributesPosition.TryGetValue("DATE", out list);
                    double recX2 = list[0] - 2; //LHM
                    attributesPosition.TryGetValue("DESCRIPTION", out list);
                    double recX3 = list[0] - 2; //DE
                    // The description window is 25 wide, from 2 left of the DESCRIPTION X to 23
                    // right of it.
                    double recX4 = recX3 + 25; //DATE
                    double recX5 = list[0] + 22; //DATE
                    // list now holds the DESCRIPTION entry, so the first band starts 3 below its Y
                    // and ends 6 above it. With Y 300 the band is 297 to 306, which holds the row
                    // written at 300.
                    double recY = list[1]-3; //291

                    double txtX1 = 691;
                    double txtX2 = 705;
                    double txtX3 = 723;
                    double txtX4 = 795.4403;
                    double txtX5 = 821; //291
                    double txtY = list[1] + 6;
                    double txtY2 = txtY + 8;//Attribute text first line and population will start from this point


                    dataGridView1.Rows.Clear();

                    //step 2
                    // Retrieve existing data for revision history

                    Point3dCollection revHistryRange = new Point3dCollection();

                    // Counting range over the revision column, from recY up to DESCRIPTION Y + 47.
                    // With rows 8 apart from that Y, the top lies between the sixth base line,
                    // Y+40, and the seventh, Y+48.
                    Point3d pnt11 = new Point3d(recX2, recY, 0);
                    Point3d pnt12 = new Point3d(recX1, recY, 0);
                    Point3d pnt13 = new Point3d(recX1, list[1] + 47, 0);
                    Point3d pnt14 = new Point3d(recX2, list[1] + 47, 0);


                    revHistryRange.Add(pnt11);
                    revHistryRange.Add(pnt12);
                    revHistryRange.Add(pnt13);
                    revHistryRange.Add(pnt14);
                    revHistryRange.Add(pnt11);

                    //Fetching data based on given layer
                    List<ObjectId> lstObjId = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", revHistryRange);

                    //Create new rows to add existing information
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        // One empty row is added per text the range returned; the band loop below
                        // fills them in order from the lowest band upward.
                        dataGridView1.Rows.Add();
                    }

                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            if (j == 0)
                            {
                                string Val = "";
                                Point3dCollection colPoints1 = new Point3dCollection();

                                // Revision window for the current band, from recX1 to recX2.
                                Point3d Q11 = new Point3d(recX1, recY, 0);
                                Point3d Q12 = new Point3d(recX2, recY, 0);
                                Point3d Q13 = new Point3d(recX2, txtY, 0);
                                Point3d Q14 = new Point3d(recX1, txtY, 0);


                                colPoints1.Add(Q11);
                                colPoints1.Add(Q12);
                                colPoints1.Add(Q13);
                                colPoints1.Add(Q14);
                                colPoints1.Add(Q11);

                                List<ObjectId> lstObjIdRev = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints1);

                                if (lstObjIdRev.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdRev[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;

                                        //this is for revision number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                            if (j == 1)
                            {
                                string Val = "";
                                Point3dCollection colPoints2 = new Point3dCollection();

                                // This window covers the description column, so its text goes
                                // to cell 2 rather than cell j. It is a crossing window, so a
                                // description running past its right edge is still read.
                                Point3d Q21 = new Point3d(recX3, recY, 0);
                                Point3d Q22 = new Point3d(recX4, recY, 0);
                                Point3d Q23 = new Point3d(recX4, txtY, 0);
                                Point3d Q24 = new Point3d(recX3, txtY, 0);


                                colPoints2.Add(Q21);
                                colPoints2.Add(Q22);
                                colPoints2.Add(Q23);
                                colPoints2.Add(Q24);
                                colPoints2.Add(Q21);

                                List<ObjectId> lstObjIdLHM = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", colPoints2);

                                if (lstObjIdLHM.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdLHM[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j + 1].Value = Val;

                                        //this is for description
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                            if (j == 2)
                            {
                                string Val = "";

                                Point3dCollection colPoints3 = new Point3dCollection();

                                // Date window between recX2 and recX3. Its text goes to cell 1,
                                // the grid's DATE column, hence j - 1.
                                Point3d Q31 = new Point3d(recX2, recY, 0);
                                Point3d Q32 = new Point3d(recX3, recY, 0);
                                Point3d Q33 = new Point3d(recX3, txtY, 0);
                                Point3d Q34 = new Point3d(recX2, txtY, 0);


                                colPoints3.Add(Q31);
                                colPoints3.Add(Q32);
                                colPoints3.Add(Q33);
                                colPoints3.Add(Q34);
                                colPoints3.Add(Q31);

                                List<ObjectId> lstObjIdDE = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints3);

                                if (lstObjIdDE.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdDE[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j - 1].Value = Val;
                                        //this is for date
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                        }
                        //move to next line.
                        recY = txtY;
                        // Next band: the bottom moves to the old top and the top rises 8, the same
                        // step UpdateForKeyPlanA0 uses, so in the example above band 1 is 306 to
                        // 314.
                        txtY = txtY + 8;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Reads an A1 revision table at fixed coordinates. The counting range is X 691 to 705 and
        /// Y 239.5 to 492, and the bands are 6.5 high starting at 239.5, each searched in four
        /// column spans.
        /// </summary>
        private void loadA1Info(string layoutName, Document doc, Transaction trans)
        {
            try
            {
                //documents colection process.
                DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    //setting all values in A1 size.
                    double recX1 = 691; //illust
                    double recX2 = 705; //LHM
                    double recX3 = 723; //DE
                    double recX4 = 795.4403; //DATE
                    // The first band runs from 239.5 to 246, which is 6.5 high, the same as the
                    // step applied after each row.
                    double recY = 239.5;
                    double txtX1 = 691;
                    double txtX2 = 705;
                    double txtX3 = 723;
                    double txtX4 = 795.4403;
                    double txtX5 = 821; //291
                    double txtY = 246;
                    double txtY2 = 252.5;//Attribute text first line and population will start from this point

                    dataGridView1.Rows.Clear();

                    //step 2
                    // Retrieve existing data for revision history
                    //Creating point collection to pass into, getting poly line data.
                    Point3dCollection revHistryRange = new Point3dCollection();


                    //Assigning 4 points to collections.
                    Point3d pnt11 = new Point3d(txtX2, recY, 0);
                    Point3d pnt12 = new Point3d(recX1, recY, 0);
                    Point3d pnt13 = new Point3d(recX1, 492, 0);
                    Point3d pnt14 = new Point3d(txtX2, 492, 0);


                    revHistryRange.Add(pnt11);
                    revHistryRange.Add(pnt12);
                    revHistryRange.Add(pnt13);
                    revHistryRange.Add(pnt14);
                    revHistryRange.Add(pnt11);

                    //Fetching data based on given layer
                    List<ObjectId> lstObjId = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", revHistryRange);



                    //Create new rows to add existing information
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        //adding each row for data revision
                        dataGridView1.Rows.Add();
                    }


                    // Same per-band reading as loadA3Info; only the coordinates and the 6.5 step
                    // differ.
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (j == 0)
                            {
                                string Val2 = "";
                                Point3dCollection colPoints1 = new Point3dCollection();

                                Point3d Q11 = new Point3d(recX1, recY, 0);
                                Point3d Q12 = new Point3d(recX2, recY, 0);
                                Point3d Q13 = new Point3d(recX2, txtY, 0);
                                Point3d Q14 = new Point3d(recX1, txtY, 0);


                                colPoints1.Add(Q11);
                                colPoints1.Add(Q12);
                                colPoints1.Add(Q13);
                                colPoints1.Add(Q14);
                                colPoints1.Add(Q11);

                                List<ObjectId> lstObjIdRev = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints1);

                                if (lstObjIdRev.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdRev[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val2 = acText.TextString;

                                        dataGridView1.Rows[i].Cells[j].Value = Val2;

                                        //this is for revision number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 1)
                            {
                                string Val3 = "";
                                Point3dCollection colPoints2 = new Point3dCollection();

                                Point3d Q21 = new Point3d(recX2, recY, 0);
                                Point3d Q22 = new Point3d(recX3, recY, 0);
                                Point3d Q23 = new Point3d(recX3, txtY, 0);
                                Point3d Q24 = new Point3d(recX2, txtY, 0);


                                colPoints2.Add(Q21);
                                colPoints2.Add(Q22);
                                colPoints2.Add(Q23);
                                colPoints2.Add(Q24);
                                colPoints2.Add(Q21);

                                List<ObjectId> lstObjIdLHM = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints2);

                                if (lstObjIdLHM.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdLHM[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val3 = acText.TextString;

                                        dataGridView1.Rows[i].Cells[j].Value = Val3;

                                        //this is for Date number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 2)
                            {
                                string Val4 = "";

                                Point3dCollection colPoints3 = new Point3dCollection();

                                Point3d Q31 = new Point3d(recX3, recY, 0);
                                Point3d Q32 = new Point3d(recX4, recY, 0);
                                Point3d Q33 = new Point3d(recX4, txtY, 0);
                                Point3d Q34 = new Point3d(recX3, txtY, 0);


                                colPoints3.Add(Q31);
                                colPoints3.Add(Q32);
                                colPoints3.Add(Q33);
                                colPoints3.Add(Q34);
                                colPoints3.Add(Q31);

                                List<ObjectId> lstObjIdDE = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints3);

                                if (lstObjIdDE.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdDE[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val4 = acText.TextString;

                                        dataGridView1.Rows[i].Cells[j].Value = Val4;

                                        //this is for description number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 3)
                            {
                                string Val5 = "";

                                Point3dCollection colPoints4 = new Point3dCollection();

                                Point3d Q41 = new Point3d(recX4, recY, 0);
                                Point3d Q42 = new Point3d(txtX5, recY, 0);
                                Point3d Q43 = new Point3d(txtX5, txtY, 0);
                                Point3d Q44 = new Point3d(recX4, txtY, 0);


                                colPoints4.Add(Q41);
                                colPoints4.Add(Q42);
                                colPoints4.Add(Q43);
                                colPoints4.Add(Q44);
                                colPoints4.Add(Q41);

                                List<ObjectId> lstObjIdAppRd = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints4);

                                if (lstObjIdAppRd.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdAppRd[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val5 = acText.TextString;

                                        dataGridView1.Rows[i].Cells[j].Value = Val5;

                                        //this is for apprd number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                        }
                        //move to next line.
                        recY = txtY;
                        // Bands rise by 6.5, the same step UpdateForKeyPlanA1 passes as Offval.
                        txtY = txtY + (6.5);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Reads an A2 revision table at fixed coordinates after zooming to the rectangle
        /// (0,0)–(420,297). Bands start at 170.1909 and step by 4.5.
        /// </summary>
        private void loadA2Info(string layoutName, Document doc, Transaction trans)
        {
            try
            {
                //documents colection process.
                DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

                if (newDict.Contains(layoutName))
                {
                    var layoutId = newDict.GetAt(layoutName);
                    Autodesk.AutoCAD.DatabaseServices.Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    // Zoom the drawing before get attribute
                    Point3d p1 = new Point3d(0, 0, 0);
                    Point3d p2 = new Point3d(420, 297, 0);

                    // GlobelUtility.zoomwindow runs before the selections below. Its rectangle is
                    // fixed and does not depend on the table coordinates.
                    GlobelUtility.zoomwindow(p1, p2);

                    //setting all values in A2 size.
                    double recX1 = 484.0873; //illust
                    double recX2 = 493.7702; //LHM
                    double recX3 = 506.2197; //DE
                    double recX4 = 556.322; //DATE
                    // Band k spans 170.1909 + 4.5k to 174.6865 + 4.5k. UpdateForKeyPlanA2 writes
                    // row k at 171.144 + 4.5k with height 1.73, which lies inside that band.
                    double recY = 170.1909;
                    double txtX1 = 484.0873;
                    double txtX2 = 493.7702;
                    double txtX3 = 506.2197;
                    double txtX4 = 556.322;
                    double txtX5 = 574; //291
                    double txtY = 174.6865;
                    double txtY2 = 174.6865;//Attribute text first line and population will start from this point

                    dataGridView1.Rows.Clear();

                    //step 2
                    // Retrieve existing data for revision history

                    /*
                     * 
                     * Fetching using ponits collection following by code pass to helper class to get Object Collection
                     * 
                     */
                    Point3dCollection revHistryRange = new Point3dCollection();


                    // Counting range over the revision column, from recY up to 344.8288.
                    Point3d pnt11 = new Point3d(recX2, recY, 0);
                    Point3d pnt12 = new Point3d(recX1, recY, 0);
                    Point3d pnt13 = new Point3d(recX1, 344.8288, 0);
                    Point3d pnt14 = new Point3d(recX2, 344.8288, 0);


                    revHistryRange.Add(pnt11);
                    revHistryRange.Add(pnt12);
                    revHistryRange.Add(pnt13);
                    revHistryRange.Add(pnt14);
                    revHistryRange.Add(pnt11);
                    //Fetching data based on given layer
                    List<ObjectId> lstObjId = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", revHistryRange);



                    //Create new rows to add existing information
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        dataGridView1.Rows.Add();
                    }

                    //Revision History Information
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (j == 0)
                            {
                                string Val2 = "";
                                Point3dCollection colPoints1 = new Point3dCollection();

                                Point3d Q11 = new Point3d(recX1, recY, 0);
                                Point3d Q12 = new Point3d(recX2, recY, 0);
                                Point3d Q13 = new Point3d(recX2, txtY, 0);
                                Point3d Q14 = new Point3d(recX1, txtY, 0);


                                colPoints1.Add(Q11);
                                colPoints1.Add(Q12);
                                colPoints1.Add(Q13);
                                colPoints1.Add(Q14);
                                colPoints1.Add(Q11);

                                List<ObjectId> lstObjIdRev = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints1);

                                if (lstObjIdRev.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdRev[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val2 = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val2;

                                        //this is for revision number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 1)
                            {
                                string Val3 = "";
                                Point3dCollection colPoints2 = new Point3dCollection();

                                Point3d Q21 = new Point3d(recX2, recY, 0);
                                Point3d Q22 = new Point3d(recX3, recY, 0);
                                Point3d Q23 = new Point3d(recX3, txtY, 0);
                                Point3d Q24 = new Point3d(recX2, txtY, 0);


                                colPoints2.Add(Q21);
                                colPoints2.Add(Q22);
                                colPoints2.Add(Q23);
                                colPoints2.Add(Q24);
                                colPoints2.Add(Q21);

                                List<ObjectId> lstObjIdLHM = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints2);

                                if (lstObjIdLHM.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdLHM[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val3 = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val3;

                                        //this is for Date number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 2)
                            {
                                string Val4 = "";

                                Point3dCollection colPoints3 = new Point3dCollection();

                                Point3d Q31 = new Point3d(recX3, recY, 0);
                                Point3d Q32 = new Point3d(recX4, recY, 0);
                                Point3d Q33 = new Point3d(recX4, txtY, 0);
                                Point3d Q34 = new Point3d(recX3, txtY, 0);


                                colPoints3.Add(Q31);
                                colPoints3.Add(Q32);
                                colPoints3.Add(Q33);
                                colPoints3.Add(Q34);
                                colPoints3.Add(Q31);

                                List<ObjectId> lstObjIdDE = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints3);

                                if (lstObjIdDE.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdDE[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val4 = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val4;
                                        //this is for description number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 3)
                            {
                                string Val5 = "";

                                Point3dCollection colPoints4 = new Point3dCollection();

                                Point3d Q41 = new Point3d(recX4, recY, 0);
                                Point3d Q42 = new Point3d(txtX5, recY, 0);
                                Point3d Q43 = new Point3d(txtX5, txtY, 0);
                                Point3d Q44 = new Point3d(recX4, txtY, 0);


                                colPoints4.Add(Q41);
                                colPoints4.Add(Q42);
                                colPoints4.Add(Q43);
                                colPoints4.Add(Q44);
                                colPoints4.Add(Q41);

                                List<ObjectId> lstObjIdAppRd = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints4);

                                if (lstObjIdAppRd.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdAppRd[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val5 = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val5;
                                        //this is for apprd number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                        }
                        //move to next line.
                        recY = txtY;
                        // The 4.5 step matches the Offval that UpdateForKeyPlanA2 uses.
                        txtY = txtY + (4.5);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Reads an A4 revision table at fixed coordinates. The counting range reaches Y 187.4036,
        /// and the bands are 2.5 high starting at 84.9522.
        /// </summary>
        private void loadA4Info(string layoutName, Document doc, Transaction trans)
        {
            try
            {
                DBDictionary newDict = trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;


                if (newDict.Contains(layoutName))
                {
                    //Retreiving Title Block name by name or by if any title Block Found
                    var layoutId = newDict.GetAt(layoutName);
                    Layout acLayout = trans.GetObject(layoutId, OpenMode.ForRead) as Layout;
                    BlockTableRecord acBlkTblRec = trans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                    // Old Format  
                    //A4 size values
                    double recX1 = 240.7453; //illust
                    double recX2 = 245.7265; //LHM
                    double recX3 = 252.131; //DE
                    double recX4 = 275.4057; //DATE
                    // Band k spans 84.9522 + 2.5k to 87.4522 + 2.5k. UpdateForKeyPlanA4 writes row
                    // k at 85.4336 + 2.5k with height 0.8, so each row fits its band.
                    double recY = 84.9522;
                    double txtX1 = 240.7453;
                    double txtX2 = 245.7265;
                    double txtX3 = 252.131;
                    double txtX4 = 275.4057;
                    double txtX5 = 291; //291
                    double txtY = 87.4522;
                    double txtY2 = 87.4522;//Attribute text first line and population will start from this point

                    dataGridView1.Rows.Clear();

                    //step 2
                    // Retrieve existing data for revision history

                    Point3dCollection revHistryRange = new Point3dCollection();

                    Point3d pnt11 = new Point3d(recX2, recY, 0);
                    Point3d pnt12 = new Point3d(recX1, recY, 0);
                    Point3d pnt13 = new Point3d(recX1, 187.4036, 0);
                    Point3d pnt14 = new Point3d(recX2, 187.4036, 0);


                    revHistryRange.Add(pnt11);
                    revHistryRange.Add(pnt12);
                    revHistryRange.Add(pnt13);
                    revHistryRange.Add(pnt14);
                    revHistryRange.Add(pnt11);

                    //Fetching data based on given layer
                    List<ObjectId> lstObjId = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", revHistryRange);

                    // Revision Data

                    //Create new rows to add existing information
                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        dataGridView1.Rows.Add();
                    }

                    for (int i = 0; i < lstObjId.Count; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (j == 0)
                            {
                                string Val = "";
                                Point3dCollection colPoints1 = new Point3dCollection();

                                Point3d Q11 = new Point3d(recX1, recY, 0);
                                Point3d Q12 = new Point3d(recX2, recY, 0);
                                Point3d Q13 = new Point3d(recX2, txtY, 0);
                                Point3d Q14 = new Point3d(recX1, txtY, 0);


                                colPoints1.Add(Q11);
                                colPoints1.Add(Q12);
                                colPoints1.Add(Q13);
                                colPoints1.Add(Q14);
                                colPoints1.Add(Q11);

                                List<ObjectId> lstObjIdRev = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints1);

                                if (lstObjIdRev.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdRev[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;

                                        //this is for revision number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 1)
                            {
                                string Val = "";
                                Point3dCollection colPoints2 = new Point3dCollection();

                                Point3d Q21 = new Point3d(recX2, recY, 0);
                                Point3d Q22 = new Point3d(recX3, recY, 0);
                                Point3d Q23 = new Point3d(recX3, txtY, 0);
                                Point3d Q24 = new Point3d(recX2, txtY, 0);


                                colPoints2.Add(Q21);
                                colPoints2.Add(Q22);
                                colPoints2.Add(Q23);
                                colPoints2.Add(Q24);
                                colPoints2.Add(Q21);

                                List<ObjectId> lstObjIdLHM = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints2);

                                if (lstObjIdLHM.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdLHM[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;

                                        //this is for Date number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 2)
                            {
                                string Val = "";

                                Point3dCollection colPoints3 = new Point3dCollection();

                                Point3d Q31 = new Point3d(recX3, recY, 0);
                                Point3d Q32 = new Point3d(recX4, recY, 0);
                                Point3d Q33 = new Point3d(recX4, txtY, 0);
                                Point3d Q34 = new Point3d(recX3, txtY, 0);


                                colPoints3.Add(Q31);
                                colPoints3.Add(Q32);
                                colPoints3.Add(Q33);
                                colPoints3.Add(Q34);
                                colPoints3.Add(Q31);

                                List<ObjectId> lstObjIdDE = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints3);

                                if (lstObjIdDE.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdDE[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;
                                        //this is for description number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }

                            if (j == 3)
                            {
                                string Val = "";

                                Point3dCollection colPoints4 = new Point3dCollection();

                                Point3d Q41 = new Point3d(recX4, recY, 0);
                                Point3d Q42 = new Point3d(txtX5, recY, 0);
                                Point3d Q43 = new Point3d(txtX5, txtY, 0);
                                Point3d Q44 = new Point3d(recX4, txtY, 0);


                                colPoints4.Add(Q41);
                                colPoints4.Add(Q42);
                                colPoints4.Add(Q43);
                                colPoints4.Add(Q44);
                                colPoints4.Add(Q41);

                                List<ObjectId> lstObjIdAppRd = ClsSelection.GetDrawingSel_WP("DrgRevisionHistory", "Text", colPoints4);

                                if (lstObjIdAppRd.Count > 0)
                                {
                                    Entity ent = trans.GetObject(lstObjIdAppRd[0], OpenMode.ForWrite) as Entity;
                                    if (ent is DBText)
                                    {
                                        DBText acText = ent as DBText;

                                        Val = acText.TextString;
                                        dataGridView1.Rows[i].Cells[j].Value = Val;
                                        //this is for apprd number
                                        dataGridView1.Update();
                                        dataGridView1.Refresh();
                                    }
                                }
                            }
                        }
                        //move to next line.
                        recY = txtY;
                        // The 2.5 step is the Offval used by UpdateForKeyPlanA4.
                        txtY = txtY + (2.5);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Builds a map from attribute name (column B) to the numbers in columns C, D and E, for
        /// every row of the "Layout" sheet whose column A matches LayoutName, ignoring case.
        /// Callers treat index 0 as X and index 1 as Y. Any error is shown in a message box, and
        /// the entries read before it are returned, so callers can get a partial or empty map.
        /// </summary>
        public static Dictionary<string, List<double>> GetAttributesPosition(string LayoutName)
        {
            Dictionary<string, List<double>> attributesPosition = new Dictionary<string, List<double>>();

            try
            {
                if (!String.IsNullOrEmpty(ExcelPath))
                {
                    FileInfo excelFile = new FileInfo(ExcelPath);
                    // The workbook is opened with the password from Config.Instance(). The package
                    // is disposed when the block ends, after all values have been copied into the
                    // dictionary.
                    using (ExcelPackage package = new ExcelPackage(excelFile, Config.Instance().Password))
                    {
                        // A workbook without a "Layout" sheet gives null here, and the next line
                        // throws, which ends in the catch with an empty map.
                        ExcelWorksheet worksheet = package.Workbook.Worksheets["Layout"];
                        int totalRows = worksheet.Dimension.End.Row;
                        int totalCols = worksheet.Dimension.End.Column;

                        // Data starts on row 3 and runs to the last used row reported by
                        // Dimension.End; rows 1 and 2 are never read.
                        for (int i = 3; i <= totalRows; i++)
                        {
                            // A blank cell reads as an empty string: a blank A or B skips the row,
                            // a blank C, D or E counts as 0.
                            if (Convert.ToString(worksheet.Cells[i, 1].Value).ToUpper() == LayoutName.ToUpper())
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(worksheet.Cells[i, 2].Value)))
                                {
                                    List<double> positions = new List<double>();
                                    // double.Parse uses the current culture. A cell holding text
                                    // in another number format throws and stops the read at that
                                    // row.
                                    positions.Add(double.Parse(string.IsNullOrEmpty(Convert.ToString(worksheet.Cells[i, 3].Value)) ? "0" : Convert.ToString(worksheet.Cells[i, 3].Value)));
                                    positions.Add(double.Parse(string.IsNullOrEmpty(Convert.ToString(worksheet.Cells[i, 4].Value)) ? "0" : Convert.ToString(worksheet.Cells[i, 4].Value)));
                                    positions.Add(double.Parse(string.IsNullOrEmpty(Convert.ToString(worksheet.Cells[i, 5].Value)) ? "0" : Convert.ToString(worksheet.Cells[i, 5].Value)));
                                    // Names are matched case-sensitively by the dictionary, so
                                    // callers must use the exact spelling, such as "SheetNO". A
                                    // second row with the same name for the same layout throws on
                                    // Add, and the read stops there.
                                    attributesPosition.Add(Convert.ToString(worksheet.Cells[i, 2].Value), positions);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports the error and falls through to return what was collected. Callers that
                // index a missing entry then fail in their own code.
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return attributesPosition;
        }

        /// <summary>
        /// Looks for the single text on DrgRevisionHistory that crosses the buffer GetCirBuffer
        /// builds from point3d and Buffer, and returns it with its string. The map has one entry
        /// when exactly one text is found and is empty otherwise, including when two texts meet the
        /// buffer.
        /// </summary>
        private Dictionary<Entity, string> chkExtDwgName(Point3d point3d, double Buffer, Document Doc)
        {
            Dictionary<Entity, string> DicEnt = new Dictionary<Entity, string>();
            try
            {
                using (Doc.LockDocument())
                {
                    // Nothing is changed here, so the transaction ends without a commit.
                    using (Transaction trans = Doc.Database.TransactionManager.StartTransaction())
                    {
                        Point3dCollection crossPts = FN_Globle.GetCirBuffer(point3d, Buffer);
                        List<ObjectId> objId = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossPts);
                        if (objId.Count == 1)
                        {
                            DBText NameTxt = FN_Globle.ObjectIdToDbObject(Doc, objId[0]) as DBText;
                            // The result of ObjectIdToDbObject is cast with as. A null result
                            // makes ContainsKey throw; the catch reports that, and an empty map is
                            // returned.
                            if (!DicEnt.ContainsKey(NameTxt))
                            {
                                DicEnt.Add(NameTxt, NameTxt.TextString);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return DicEnt;
        }

        //Method to set Revision and date details in the block
        private void setRevAndDate(Document doc, Dictionary<string, string> DicRevInfo, BlockTableRecord BlkTRec,
            Point3d DwgNamept, Point3d DatePt, Point3d RevPt, Point3d ProjNamePt, double txtht)
        {
            // Records the last revision as a DBPoint at RevPt carrying an Xrecord, then writes the
            // drawing number at DwgNamept. The drawing number is written even when DicRevInfo is
            // empty, that is, when no row had a revision number.
            try
            {
                if (DicRevInfo.Count > 0)
                {
                    // Keys and Values enumerate in the same order, so key and Val are the number
                    // and date of the same entry, the last one enumerated.
                    string key = DicRevInfo.Keys.Last();
                    string Val = DicRevInfo.Values.Last();

                    if (key != "")
                    {
                        //make modification
                        using (Transaction trans = doc.TransactionManager.StartTransaction())
                        {
                            // The point is placed on DrgRevisionHistory at the REVGRID position
                            // taken from the workbook.
                            DBPoint acPoint = new DBPoint();  //pnt to be placed
                            acPoint.Position = RevPt;
                            acPoint.Layer = "DrgRevisionHistory";

                            BlkTRec.AppendEntity(acPoint);
                            trans.AddNewlyCreatedDBObject(acPoint, true);

                            acPoint.LineWeight = LineWeight.ByLayer;
                            acPoint.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                            // This commit ends the inner transaction. While
                            // PlaceTextAsperDataGrid's transaction is still open, the point
                            // becomes permanent only with that outer commit.
                            trans.Commit();

                        
                            // Create an entry in the point's Xrecord
                            List<string> entvals = new List<string>() { "RevisionNo|" + key, "DrawingName|" + txtDwgName.Text };

                            // The Xrecord gets two name|value strings, the revision number and the
                            // drawing-number box, passed to clsXrecordFuncs.AddXRecord under the
                            // name DrgRevisionHistory.
                            clsXrecordFuncs.AddXRecord(acPoint, "DrgRevisionHistory", entvals, true, DxfCode.Text);
                        }
                    }
                }
                // Runs whether or not a revision point was added, with txtht (1.5 from
                // PlaceTextAsperDataGrid) as the text height.
                updateDwgName(doc, DwgNamept, BlkTRec, txtht);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        //Method to set Temp Title Block
        private void updateDwgName(Document doc, Point3d pnt, BlockTableRecord BlkRec, double txtHt)
        {
            // Writes the drawing-number box as text at pnt on DrgRevisionHistory, in a transaction
            // nested in the caller's. The search before it uses a fixed 1.5 radius regardless of
            // txtHt.
            try
            {
                using (Transaction trans = doc.TransactionManager.StartTransaction())
                {
                    Point3dCollection crossPts = FN_Globle.GetCirBuffer(pnt, 1.5);
                    List<ObjectId> objId = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossPts);
                    string Mval = string.Empty;
                    if (objId.Count == 1)
                    {
                        DBText NameTxt = FN_Globle.ObjectIdToDbObject(doc, objId[0]) as DBText;
                    }

                    if (Mval != string.Empty)
                    {
                        if (Mval != txtDwgName.Text)
                        {
                            DialogResult result1 = MessageBox.Show("Are You sure that you would like Change Drawing Number", "VALVANIX Toolbar", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (result1 == DialogResult.Yes)
                            {
                                if (DnameEnt != null)
                                {
                                    DBText TxtString = trans.GetObject(DnameEnt.ObjectId, OpenMode.ForWrite) as DBText;
                                    TxtString.SetDatabaseDefaults();
                                    TxtString.TextString = txtDwgName.Text;
                                    TxtString.LineWeight = LineWeight.ByLayer;
                                    TxtString.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                                }
                            }
                            else if (result1 == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }

                    if (Mval == string.Empty)
                    {
                        // The new text takes the box's string at pnt with height txtHt, on
                        // DrgRevisionHistory with ByLayer lineweight and colour like the other
                        // title texts.
                        DBText txtDwgNAme = new DBText();
                        txtDwgNAme.SetDatabaseDefaults();
                        txtDwgNAme.Position = pnt;
                        txtDwgNAme.Height = txtHt;
                        txtDwgNAme.Layer = "DrgRevisionHistory";
                        txtDwgNAme.TextString = txtDwgName.Text;
                        txtDwgNAme.LineWeight = LineWeight.ByLayer;
                        txtDwgNAme.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                        BlkRec.AppendEntity(txtDwgNAme);
                        trans.AddNewlyCreatedDBObject(txtDwgNAme, true);

                        //Fetching Text Style and setting to Existing txtStyle
                        TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                        // ARIAL1 is applied to the text and made the current style exactly as in
                        // setData.
                        if (TStyleTbl.Has("ARIAL1"))
                        {
                            TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                            TStyleTbl.UpgradeOpen();
                            TStyle.Name = "ARIAL1";
                            doc.Database.Textstyle = TStyle.ObjectId;
                            txtDwgNAme.TextStyleId = TStyle.ObjectId;
                        }
                    }
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        //Method to Place Date on the Block
        private void placeDownInfo(Document doc, Point3d PlPnt, string Val, BlockTableRecord BlkRec,
            double txtHt)
        {
            // Replaces whatever text or point meets a small buffer of 0.2 around PlPnt, on any
            // layer, with a new text showing Val at that point.
            try
            {
                Transaction trans = doc.TransactionManager.StartTransaction();

                // The layer filter "*" with the type list "Text,Point" makes this search cover
                // every layer, unlike the other searches in this form, which stay on
                // DrgRevisionHistory.
                Point3dCollection crossPts = FN_Globle.GetCirBuffer(PlPnt, 0.2);
                List<ObjectId> objId = ClsSelection.GetDrawingSel_CP("*", "Text,Point", crossPts);

                if (objId.Count > 0)
                {
                    foreach (ObjectId item in objId)
                    {
                        DBText txt = FN_Globle.ObjectIdToDbObject(doc, item) as DBText;
                        // Each hit is deleted through FN_Globle.DelEnt before the new text is
                        // added.
                        FN_Globle.DelEnt(item, doc);
                    }
                }

                // The new text always goes on DrgRevisionHistory with height txtHt, whatever layer
                // the deleted items were on.
                DBText txtDate = new DBText();
                txtDate.SetDatabaseDefaults();
                txtDate.Position = PlPnt;
                txtDate.Height = txtHt;
                txtDate.Layer = "DrgRevisionHistory";
                txtDate.TextString = Val;
                txtDate.LineWeight = LineWeight.ByLayer;
                txtDate.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                BlkRec.AppendEntity(txtDate);
                trans.AddNewlyCreatedDBObject(txtDate, true);

                TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                if (TStyleTbl.Has("ARIAL1"))
                {
                    TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                    TStyleTbl.UpgradeOpen();
                    TStyle.Name = "ARIAL1";
                    doc.Database.Textstyle = TStyle.ObjectId;
                    txtDate.TextStyleId = TStyle.ObjectId;
                }

                trans.Commit();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        // Method to update Proj No
        private void updateProjectNo(Document doc, Point3d pnt, BlockTableRecord BlkRec, double txtHt)
        {
            // Counterpart of updateDwgName for the project number. It searches a 1.5 buffer around
            // pnt on DrgRevisionHistory and adds the project-number box as a new text at pnt with
            // height txtHt.
            try
            {
                Transaction trans = doc.TransactionManager.StartTransaction();
                Point3dCollection crossPts = FN_Globle.GetCirBuffer(pnt, 1.5);
                List<ObjectId> objId = ClsSelection.GetDrawingSel_CP("DrgRevisionHistory", "Text", crossPts);
                string Mval = string.Empty;

                if (objId.Count == 1)
                {
                    DBText NameTxt = FN_Globle.ObjectIdToDbObject(doc, objId[0]) as DBText;
                }

                if (Mval != string.Empty)
                {
                    if (Mval != ProjectNoTxt.Text)
                    {
                        DialogResult result1 = MessageBox.Show("Are You sure that you would like Change Drawing Number", "VALVANIX Toolbar", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result1 == DialogResult.Yes)
                        {
                            if (DnameEnt != null)
                            {
                                DBText TxtString = trans.GetObject(DnameEnt.ObjectId, OpenMode.ForWrite) as DBText;
                                TxtString.SetDatabaseDefaults();
                                TxtString.TextString = txtDwgName.Text;
                                TxtString.LineWeight = LineWeight.ByLayer;
                                TxtString.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                            }
                        }
                        else if (result1 == DialogResult.No)
                        {
                            return;
                        }
                    }
                }

                if (Mval == string.Empty)
                {
                    // The new text uses the string from ProjectNoTxt, on DrgRevisionHistory with
                    // ByLayer lineweight and colour.
                    DBText txtProjNo = new DBText();
                    txtProjNo.SetDatabaseDefaults();
                    txtProjNo.Position = pnt;
                    txtProjNo.Height = txtHt;
                    txtProjNo.Layer = "DrgRevisionHistory";
                    txtProjNo.TextString = ProjectNoTxt.Text;
                    txtProjNo.LineWeight = LineWeight.ByLayer;
                    txtProjNo.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

                    BlkRec.AppendEntity(txtProjNo);
                    trans.AddNewlyCreatedDBObject(txtProjNo, true);

                    //Fetching Text Style and setting to Existing txtStyle
                    TextStyleTable TStyleTbl = trans.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    if (TStyleTbl.Has("ARIAL1"))
                    {
                        TextStyleTableRecord TStyle = trans.GetObject(TStyleTbl["ARIAL1"], OpenMode.ForWrite) as TextStyleTableRecord;
                        TStyleTbl.UpgradeOpen();
                        TStyle.Name = "ARIAL1";
                        doc.Database.Textstyle = TStyle.ObjectId;
                        txtProjNo.TextStyleId = TStyle.ObjectId;
                    }
                }
                trans.Commit();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// After each cell edit, clears the error marks on row 0. While isChk is false from a
        /// failed Update, it also re-runs the completeness check on every row, so the marks follow
        /// the user's corrections.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Row 0's three marks are cleared on every edit, whether or not row 0 was edited; the
            // check below puts them back if row 0 is still incomplete.
            dataGridView1.Rows[0].Cells[0].ErrorText = "";
            dataGridView1.Rows[0].Cells[1].ErrorText = "";
            dataGridView1.Rows[0].Cells[2].ErrorText = "";
            // This handler never sets isChk to true, so once it is false it stays false until the
            // next Update click resets it.
            if (!isChk)
            {
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    string RevNo = Convert.ToString(dataGridView1.Rows[i].Cells[0].Value);
                    string RvDate = Convert.ToString(dataGridView1.Rows[i].Cells[1].Value);
                    string Description = Convert.ToString(dataGridView1.Rows[i].Cells[2].Value);

                    if (RevNo == "" && RvDate == "" && Description == "")
                    {
                        continue;
                    }
                    else
                    {
                        if (RevNo == "" || RevNo == string.Empty)
                        {
                            dataGridView1.Rows[i].Cells[0].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                        if (RvDate == "" || RvDate == string.Empty)
                        {
                            dataGridView1.Rows[i].Cells[1].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                        if (Description == "" || Description == string.Empty)
                        {
                            dataGridView1.Rows[i].Cells[2].ErrorText = "   Field Should not blank";
                            isChk = false;
                        }
                        else
                        {
                            // When the description is filled, its mark is removed. Revision and
                            // date marks on rows after row 0 are not cleared by this handler.
                            dataGridView1.Rows[i].Cells[2].ErrorText = "";
                        }
                    }
                }
            }
        }

        // Managed Open calender before cell edit
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Shows a date picker over a clicked DATE cell. Any earlier picker is removed first.
            // For column 1 on a data row, a new picker is sized to the cell, preset from the
            // cell's text, and its value is written into the cell at once.
            try
            {
                // Errors during removal are ignored, so a stale picker does not block the new
                // click.
                if (_dtp != null)
                {
                    //remove calander
                    try
                    {
                        dataGridView1.Controls.Remove(_dtp);
                        _dtp.Dispose();
                        _dtp = null;
                    }
                    catch { }
                }
                // Column 1 is the DATE column, and RowIndex -1 is the header row, which gets no
                // picker.
                if (e.ColumnIndex == 1 && e.RowIndex != -1)
                {
                    //create 
                    _dtp = new DateTimePicker();
                    // The custom format MM/dd/yyyy is the exact format PlaceTextAsperDataGrid
                    // accepts, so picked dates pass its check.
                    _dtp.CustomFormat = "MM/dd/yyyy";
                    _dtp.Format = DateTimePickerFormat.Custom;
                    // The row index is kept in Tag, while the change handler writes to the grid's
                    // current cell.
                    _dtp.Tag = e.RowIndex;

                    if (dataGridView1[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        string Cdate = dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString();
                        // Splits on '/' and reads part 0 as month, part 1 as day and part 2 as
                        // year. A value that is not three parts, or whose numbers do not form a
                        // valid date, leaves the picker at its initial value, because the
                        // exceptions are swallowed.
                        string[] dateParts = Cdate.Split('/');
                        if (dateParts.Length == 3)
                        {
                            try
                            {
                                int day = int.Parse(dateParts[1]);
                                int month = int.Parse(dateParts[0]);
                                int year = int.Parse(dateParts[2]);
                                _dtp.Value = new DateTime(year, month, day);
                            }
                            catch { }
                        }
                    }
                    // The picker becomes a child of the grid, so the cell rectangle below, which
                    // is in grid coordinates, places it directly over the cell.
                    dataGridView1.Controls.Add(_dtp);

                    //get cell posiotn
                    Rectangle _Rectangle = dataGridView1.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);

                    _dtp.Size = new Size(_Rectangle.Width, _Rectangle.Height);
                    _dtp.Location = new Point(_Rectangle.X, _Rectangle.Y);

                    // Each new picker gets its own handlers: CloseUp hides it, and ValueChanged
                    // copies its text into the current cell.
                    _dtp.CloseUp += new EventHandler(ODateTimePicker_CloseUp);
                    _dtp.ValueChanged += new EventHandler(dateTimePicker_OnTextChange);

                    _dtp.Visible = true;
                    // The cell gets the picker's value at once, with month and day padded to two
                    // digits and the year to four. Even clicking an empty DATE cell therefore
                    // fills it with the picker's initial date and clears its mark.
                    dataGridView1[e.ColumnIndex, e.RowIndex].Value = _dtp.Value.Month.ToString("00") + "/" + _dtp.Value.Day.ToString("00") + "/" + _dtp.Value.Year.ToString("0000");
                    dataGridView1[e.ColumnIndex, e.RowIndex].ErrorText = "";
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        /// <summary>
        /// Copies the picker's text, which follows the MM/dd/yyyy custom format, into the current
        /// cell whenever the value changes.
        /// </summary>
        private void dateTimePicker_OnTextChange(object sender, EventArgs e)
        {
            //when time change then assinig to text box
            this.dataGridView1.CurrentCell.Value = (sender as DateTimePicker).Text.ToString();
        }

        /// <summary>
        /// Hiding keeps the picker in the grid's Controls until the next cell click removes and
        /// disposes it.
        /// </summary>
        private void ODateTimePicker_CloseUp(object sender, EventArgs e)
        {
            (sender as DateTimePicker).Visible = false;
        }

        //Revision Window cancel
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without writing anything. Because the button is the form's CancelButton, Esc
            // takes the same path.
            Close();
        }

        /// <summary>
        /// Disposes the designer container, then the base form disposes its controls, including any
        /// date picker still attached to the grid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer component container, disposed in Dispose when it is set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Label labDwg;
        private System.Windows.Forms.TextBox txtDwgName;
        /// <summary>
        /// The column order REV, DATE, DESCRIPTION gives the cell indices 0, 1 and 2 that the
        /// validation, placement and load code use.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn REV;
        private System.Windows.Forms.DataGridViewTextBoxColumn DATE;
        private System.Windows.Forms.DataGridViewTextBoxColumn DESCRIPTION;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Labelled "Project Title" on the form, but read and written as the field stored under the
        /// PROJECTNO workbook entry.
        /// </summary>
        private System.Windows.Forms.TextBox ProjectNoTxt;
        private System.Windows.Forms.Label ProjectNoLabel;
        private System.Windows.Forms.TextBox CartextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox SheetNotextBox;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Designer layout: a three-column grid, a drawing-number box, and project, car and sheet
        /// boxes. Update is the AcceptButton and Cancel the CancelButton, so Enter in a text box
        /// runs the Update handler. The grid keeps its default of letting users add rows, and the
        /// validation loops see that as a blank last row.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.REV = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DATE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DESCRIPTION = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.labDwg = new System.Windows.Forms.Label();
            this.txtDwgName = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.ProjectNoTxt = new System.Windows.Forms.TextBox();
            this.ProjectNoLabel = new System.Windows.Forms.Label();
            this.CartextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SheetNotextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.REV,
            this.DATE,
            this.DESCRIPTION});
            this.dataGridView1.Location = new System.Drawing.Point(9, 77);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(4);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(521, 126);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // REV
            // 
            this.REV.HeaderText = "REVISION NO";
            this.REV.Name = "REV";
            this.REV.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.REV.Width = 77;
            // 
            // DATE
            // 
            this.DATE.HeaderText = "DATE";
            this.DATE.Name = "DATE";
            this.DATE.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DATE.Width = 150;
            // 
            // DESCRIPTION
            // 
            this.DESCRIPTION.HeaderText = "DESCRIPTION";
            this.DESCRIPTION.Name = "DESCRIPTION";
            this.DESCRIPTION.Width = 250;
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = System.Drawing.Color.FromArgb(242, 101, 34);
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.ForeColor = System.Drawing.Color.White;
            this.btnUpdate.Location = new System.Drawing.Point(423, 211);
            this.btnUpdate.Margin = new System.Windows.Forms.Padding(4);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(107, 30);
            this.btnUpdate.TabIndex = 1;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // labDwg
            // 
            this.labDwg.AutoSize = true;
            this.labDwg.Location = new System.Drawing.Point(5, 13);
            this.labDwg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labDwg.Name = "labDwg";
            this.labDwg.Size = new System.Drawing.Size(93, 19);
            this.labDwg.TabIndex = 2;
            this.labDwg.Text = "Drawing No:";
            // 
            // txtDwgName
            // 
            this.txtDwgName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDwgName.Location = new System.Drawing.Point(102, 11);
            this.txtDwgName.Margin = new System.Windows.Forms.Padding(4);
            this.txtDwgName.Name = "txtDwgName";
            this.txtDwgName.Size = new System.Drawing.Size(156, 25);
            this.txtDwgName.TabIndex = 3;
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(84, 100, 107);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(308, 211);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(107, 30);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ProjectNoTxt
            // 
            this.ProjectNoTxt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ProjectNoTxt.Location = new System.Drawing.Point(374, 11);
            this.ProjectNoTxt.Margin = new System.Windows.Forms.Padding(4);
            this.ProjectNoTxt.Name = "ProjectNoTxt";
            this.ProjectNoTxt.Size = new System.Drawing.Size(156, 25);
            this.ProjectNoTxt.TabIndex = 6;
            // 
            // ProjectNoLabel
            // 
            this.ProjectNoLabel.AutoSize = true;
            this.ProjectNoLabel.Location = new System.Drawing.Point(277, 13);
            this.ProjectNoLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ProjectNoLabel.Name = "ProjectNoLabel";
            this.ProjectNoLabel.Size = new System.Drawing.Size(94, 19);
            this.ProjectNoLabel.TabIndex = 5;
            this.ProjectNoLabel.Text = "Project Title:";
            // 
            // CartextBox
            // 
            this.CartextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CartextBox.Location = new System.Drawing.Point(102, 44);
            this.CartextBox.Margin = new System.Windows.Forms.Padding(4);
            this.CartextBox.Name = "CartextBox";
            this.CartextBox.Size = new System.Drawing.Size(156, 25);
            this.CartextBox.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 46);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 19);
            this.label1.TabIndex = 7;
            this.label1.Text = "Car  No:";
            // 
            // SheetNotextBox
            // 
            this.SheetNotextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SheetNotextBox.Location = new System.Drawing.Point(374, 44);
            this.SheetNotextBox.Margin = new System.Windows.Forms.Padding(4);
            this.SheetNotextBox.Name = "SheetNotextBox";
            this.SheetNotextBox.Size = new System.Drawing.Size(156, 25);
            this.SheetNotextBox.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(277, 46);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 19);
            this.label2.TabIndex = 9;
            this.label2.Text = "Sheet No:";
            // 
            // UpdateDatainGrid
            // 
            this.AcceptButton = this.btnUpdate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(538, 252);
            this.Controls.Add(this.SheetNotextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CartextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ProjectNoTxt);
            this.Controls.Add(this.ProjectNoLabel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.txtDwgName);
            this.Controls.Add(this.labDwg);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.dataGridView1);
            this.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateDatainGrid";
            this.Text = "Update Revision History";
            this.Load += new System.EventHandler(this.UpdateDatainGrid_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
