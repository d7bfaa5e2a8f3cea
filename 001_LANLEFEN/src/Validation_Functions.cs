/*
 * Runs drawing checks over the active AutoCAD document and logs each finding as one line to the
 * caller's StreamWriter. Most checks loop over the layers keyed in commandFunctions.DicLayerInfo
 * for User_SyroRios.ExcelPath and read the entities and Xrecords on them. They return a nested
 * KeyValuePair: a key of "A-" plus the error count, then a checked-object count, then the error
 * count again with a CmpltChks value that stays 0. The utility methods supply the geometry these
 * checks need: start and end points, vertices, included angles, bulges, self-crossings and
 * coordinate matches. ValidateLayOutInfo and chkLayoutInfo read drawing and revision text from the
 * key-plan layout into the static DrawingNum and RevNum fields, which
 * ChkDwgNameAndRevNumWithFeatures reads afterwards, so that order of calls matters. Errors are
 * generally caught inside each method and shown in a message box, and the method then returns what
 * it had built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Data;
using System.Windows.Forms;
using System.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Autodesk.AutoCAD.Interop;
using System.IO;

namespace LANLEFEN
{
    public partial class Validation_Functions
    {
        #region Variables
        /// <summary>
        /// Loaded once, when the class is first touched, from a workbook path built from
        /// User_SyroRios.path_dll plus a fixed relative path. If commandFunctions.DataTypeVal
        /// throws here, the failure surfaces as a TypeInitializationException on first use of any
        /// member of this class. Only UpdateVisuableChecks reads it, passing it on to
        /// commandFunctions.SetOldXrecord.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<string>>> DicDataType = commandFunctions.DataTypeVal(User_SyroRios.path_dll + @"\Configuration\VALVANIX_CADTemplate_Configuration.xlsx");
        /// <summary>
        /// Half-width of the square crossing window that CheckDangle hands to
        /// GetDanglePoint3dCollection. Around an end point at (100, 200) the window runs from
        /// 99.9999 to 100.0001 in X and from 199.9999 to 200.0001 in Y.
        /// </summary>
        public static double cdbuff = 0.0001;
        /// <summary>
        /// Set by chkLayoutInfo from the drawing-number text found on the DrgRevisionHistory layer.
        /// Being static, it keeps the last value between runs until chkLayoutInfo overwrites it.
        /// </summary>
        public static string DrawingNum = string.Empty;
        /// <summary>
        /// Set by chkLayoutInfo from the revision text. ChkDwgNameAndRevNumWithFeatures reads this
        /// field directly and does nothing while it is empty, so the layout check has to run first.
        /// </summary>
        public static string RevNum = string.Empty;
        #endregion
        #region Duplicated Features

        /// <summary>
        /// Finds entities that occupy the same set of coordinates. For each configured layer it
        /// indexes every coordinate of every entity, rounded to four decimals. Then, for each
        /// entity, it gathers the other ids sharing at least one coordinate and lets
        /// IsDuplicatedEntity keep only the exact matches. The index is shared across layers, so an
        /// entity can be matched against one from a layer processed earlier. Two duplicates on the
        /// same layer are each reported from their own side, giving two lines and a count of two
        /// for one pair.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> duplicateFeatures(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int Dupl_ErrCount = 0;
                int CmpltChks = 0;

                Document doc = Application.DocumentManager.MdiActiveDocument;
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                // Maps a coordinate key to every id that has a vertex there. The key uses
                // four-decimal formatting in the current culture, so (1.00004, 2, 0) and (1.00001,
                // 2, 0) both become 1.0000,2.0000,0.0000 and land in one list. An entity that
                // touches the same key twice is listed twice.
                Dictionary<string, List<ObjectId>> Dupcoordinate = new Dictionary<string, List<ObjectId>>(StringComparer.InvariantCultureIgnoreCase);
                foreach (string Layer in DicLayer.Keys)
                {
                    // The comparison is made on the upper-cased name, so this layer is skipped in
                    // any casing. CheckDangle skips it the same way; the other checks read it.
                    if (Layer.ToUpper() == "CONDUITSYSTEMWATER")
                    {
                        continue;
                    }
                    List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                    foreach (ObjectId Objid in Objids)
                    {
                        DBObject DbObj = commandFunctions.ObjectIdToDbObject(doc, Objid);
                        // commandFunctions.GetCoordinates supplies the points that stand for the
                        // entity. IsDuplicatedEntity makes the same call, so the index and the
                        // final comparison see the same points.
                        Point3dCollection PntColl = commandFunctions.GetCoordinates(DbObj as Entity);
                        for (int i = 0; i < PntColl.Count; i++)
                        {
                            string XYP = PntColl[i].X.ToString("0.0000") + "," + PntColl[i].Y.ToString("0.0000") + "," + PntColl[i].Z.ToString("0.0000");
                            if (Dupcoordinate.ContainsKey(XYP))
                                Dupcoordinate[XYP].Add(Objid);
                            else
                                Dupcoordinate.Add(XYP, new List<ObjectId> { Objid });
                        }
                    }
                    // A second pass over the same ids. Candidates can only be looked up once the
                    // first pass has indexed every entity of this layer; otherwise an entity would
                    // miss partners listed after it.
                    foreach (ObjectId Objid in Objids)
                    {
                        Entity ent = commandFunctions.ObjectIdToDbObject(doc, Objid) as Entity;
                        Point3dCollection Pnts = commandFunctions.GetCoordinates(ent);
                        List<ObjectId> ObjIdCol = new List<ObjectId>();
                        for (int i = 0; i < Pnts.Count; i++)
                        {
                            string XYP = Pnts[i].X.ToString("0.0000") + "," + Pnts[i].Y.ToString("0.0000") + "," + Pnts[i].Z.ToString("0.0000");
                            if (Dupcoordinate.ContainsKey(XYP))
                            {
                                var Oids = Dupcoordinate[XYP];
                                foreach (var Oid in Oids)
                                {
                                    // Skips the entity itself, which is always in the lists of its
                                    // own coordinates.
                                    if (Objid != Oid)
                                    {
                                        // Keeps each candidate once even when it shares several
                                        // coordinates. For example, two identical three-vertex
                                        // polylines meet at three keys but give one candidate.
                                        if (!(ObjIdCol.Contains(Oid)))
                                        {
                                            ObjIdCol.Add(Oid);
                                        }
                                    }
                                }
                            }
                        }
                        if (ObjIdCol.Count > 0)
                        {
                            // Only candidates whose full coordinate set equals this entity's
                            // survive, so a mere shared end point between two pipes is dropped
                            // here.
                            var lstDupEnts = IsDuplicatedEntity(ent, ObjIdCol, doc);
                            if (lstDupEnts.Count > 0)
                            {
                                foreach (var ErId in lstDupEnts)
                                {
                                    // One error and one log line per surviving candidate. The line
                                    // names the entity being examined, not the candidate.
                                    Dupl_ErrCount++;
                                    SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Duplicated");
                                }
                            }
                        }
                    }
                    // The key is "A-" plus the running error count. The value pairs the number of
                    // objects selected on the layers processed so far with the error count and
                    // CmpltChks.
                    rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + Dupl_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(rtnval.Value.Key + Objids.Count, new KeyValuePair<int, int>(Dupl_ErrCount, CmpltChks)));
                }
                // A late-bound COM call through dynamic, resolved at run time against the
                // application object, restores a full view after the per-entity reads.
                dynamic AcadApp = Application.AcadApplication;
                AcadApp.ZoomExtents();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after the try/catch, so PDMODE is reset to 0 even when the check failed and a
            // message box was shown.
            Application.SetSystemVariable("pdmode", 0);
            return rtnval;
        }

        #endregion
        #region Cheking Dangle
        /// <summary>
        /// Reports entities with a free end. Each configured layer except CONDUITSYSTEMWATER is
        /// handed to GetDanglePoint3dCollection, which returns one handle per tested point where
        /// the crossing window caught only a single object. Handles of lines, lightweight polylines
        /// and block references are logged; other types are counted nowhere. The error count runs
        /// across layers, but the object count is that of the last layer with findings: layers of
        /// 10 and 5 objects with 2 and 1 findings give "A-3" with 5.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckDangle(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int Dng_ErrCount = 0;
                int CmpltChks = 0;

                // Stops command echo for the rest of the check; this method does not switch it
                // back on.
                Application.SetSystemVariable("CmdEcho", 0);
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                foreach (string Layer in DicLayer.Keys)
                {
                    if (Layer.ToUpper() == "CONDUITSYSTEMWATER")
                    {
                        continue;
                    }
                    List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                    // Passes cdbuff as the window half-width. The helper zooms to each tested
                    // point before selecting, so the view moves many times during this call.
                    IList<string> HandilIds = GetDanglePoint3dCollection(Objids.ToArray(), cdbuff, doc);
                    if (HandilIds != null && HandilIds.Count > 0)
                    {
                        foreach (string Handil in HandilIds)
                        {
                            // Turns the returned handle string back into an entity, namely the one
                            // object found in the window.
                            Entity DngEnt = commandFunctions.HandleToDbObject(doc, Handil) as Entity;
                            if (DngEnt is Polyline || DngEnt is Line)
                            {
                                SW.WriteLine(DngEnt.Handle.ToString() + " -------> " + DngEnt.Layer + " Dangle Error Found");
                                Dng_ErrCount++;
                            }
                            if (DngEnt is BlockReference)
                            {
                                SW.WriteLine(DngEnt.Handle.ToString() + " -------> " + DngEnt.Layer + " - " + (DngEnt as BlockReference).Name + " is not connected to the pipeline");
                                Dng_ErrCount++;
                            }
                        }
                        rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + Dng_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(Objids.Count, new KeyValuePair<int, int>(Dng_ErrCount, CmpltChks)));
                    }
                    // Runs once per layer, inside the loop. After each layer's zooming it restores
                    // a full view, sets OSMODE to 0 and sets CMDDIA and FILEDIA to 1.
                    dynamic AcadApp = Application.AcadApplication;
                    AcadApp.ZoomExtents();
                    Application.SetSystemVariable("osmode", 0);
                    Application.SetSystemVariable("cmddia", 1);
                    Application.SetSystemVariable("filedia", 1);
                }
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message, "VALVANIX Toolbar"); }
            return rtnval;
        }
        /// <summary>
        /// Reports point features that share a location. Only layers whose first configuration
        /// value is POINT are read. DBPoint and block reference positions are collected as UPoint
        /// items with handle and layer, then grouped by XYPoint using PointComparer. Within a group
        /// of n items every unordered pair is logged once, so three items at one place give pairs
        /// (0,1), (0,2) and (1,2): three lines and three errors. The checked count is the number of
        /// points collected, and entities that fail while being read are skipped by the inner
        /// catch.
        /// </summary>
        internal static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckOverlapJunctions(ProgressBar progressBar1, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int OverJunc_ErrCount = 0;
                int CmpltChks = 0;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                List<string> LstErrIds = new List<string>();
                Dictionary<Entity, List<string>> DicAttForSplitGeoms = new Dictionary<Entity, List<string>>();
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                List<ObjectId> OverJunids = new List<ObjectId>();

                List<UPoint> ValvanixPoints = new List<UPoint>();
                foreach (string Layer in DicLayer.Keys)
                {
                    List<string> LayersInfo = DicLayer[Layer];
                    // Index 0 of the layer's configuration list is compared upper-cased against
                    // POINT, so that list must hold at least one entry.
                    if (LayersInfo[0].ToUpper() == "POINT")
                    {
                        List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                        Entity enty = commandFunctions.ObjectIdToDbObject(doc, Objids.FirstOrDefault()) as Entity;
                        foreach (ObjectId objid in Objids)
                        {
                            try
                            {
                                Entity ent = commandFunctions.ObjectIdToDbObject(doc, objid) as Entity;
                                UPoint GiPoint = new UPoint { ID = ent.Handle.ToString(), LayerName = Layer };

                                // Chooses by the runtime class name of the object: AcDbPoint is
                                // the class behind DBPoint and AcDbBlockReference the one behind
                                // BlockReference. Anything else on the layer is ignored, and only
                                // X and Y are kept.
                                var type = ent.ObjectId.ObjectClass.Name.ToString();
                                if (type == "AcDbPoint")
                                {
                                    var Point = (DBPoint)ent;
                                    if (Point != null)
                                    {
                                        GiPoint.XYPoint = new XYPoint { X = Point.Position.X, Y = Point.Position.Y };
                                        ValvanixPoints.Add(GiPoint);
                                    }
                                }
                                else if (type == "AcDbBlockReference")
                                {
                                    var PointBlock = (BlockReference)ent;
                                    if (PointBlock != null)
                                    {
                                        GiPoint.XYPoint = new XYPoint { X = PointBlock.Position.X, Y = PointBlock.Position.Y };
                                        ValvanixPoints.Add(GiPoint);
                                    }
                                }
                            }
                            catch (System.Exception ex) { continue; }
                        }
                    }
                }
                if (ValvanixPoints != null && ValvanixPoints.Count > 0)
                {
                    // Groups by XYPoint through PointComparer and keeps groups of more than one.
                    // Each group's members stay in the order they were collected, which fixes the
                    // order of the pairs logged below.
                    var FileredGiFeaturesXY = ValvanixPoints.GroupBy(xy => xy.XYPoint, new PointComparer()).Where(g => g.Count() > 1).Select(group => new { point = group.Key, overlapped = group.ToList() }).ToList();
                    foreach (var P in FileredGiFeaturesXY)
                    {
                        for (int i = 0; i < P.overlapped.Count(); i++)
                        {
                            string PLayerName = P.overlapped[i].LayerName;
                            for (int J = i + 1; J < P.overlapped.Count(); J++)
                            {
                                var Belongs_To = P.overlapped[J].LayerName;
                                SW.WriteLine(PLayerName + " of ID " + P.overlapped[i].ID + " is overlaped with  " + Belongs_To + " Of ID " + P.overlapped[J].ID);
                                OverJunc_ErrCount++;
                            }
                        }
                    }
                }
                // Built after the layer loop, so the result reflects all POINT layers together,
                // with ValvanixPoints.Count as the checked-object count.
                rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + OverJunc_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(ValvanixPoints.Count, new KeyValuePair<int, int>(OverJunc_ErrCount, CmpltChks)));
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return rtnval;
        }
        #endregion
        #region Cheking Zero Length
        /// <summary>
        /// Flags lines, lightweight polylines and 2D polylines whose length is at most 0.01 drawing
        /// units, on every configured layer including CONDUITSYSTEMWATER. Other entity types on the
        /// layers are still counted as checked objects. The result is rebuilt after each layer with
        /// the previous object count added, so layers of 4 and 6 objects give a checked count of
        /// 10.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckZeroLength(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int ZeroLen_ErrCount = 0;
                int CmpltChks = 0;
                Application.SetSystemVariable("PDMODE", 0);
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                foreach (string Layer in DicLayer.Keys)
                {
                    List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                    foreach (ObjectId Objid in Objids)
                    {
                        Entity ent = commandFunctions.ObjectIdToDbObject(doc, Objid) as Entity;
                        if ((ent is Line) || (ent is Polyline) || (ent is Polyline2d))
                        {
                            double Length = 0;
                            if (ent is Line)
                            {
                                Length = (ent as Line).Length;
                            }
                            else if (ent is Polyline)
                            {
                                Length = (ent as Polyline).Length;
                            }
                            else if (ent is Polyline2d)
                            {
                                Length = (ent as Polyline2d).Length;
                            }
                            // The bound is inclusive: a length of 0.01 is an error and 0.0101 is
                            // not, so short stubs are reported as well as true zero-length
                            // entities.
                            if (Length <= 0.01)
                            {
                                SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " entity length should not <= 0");
                                ZeroLen_ErrCount++;
                            }
                        }
                    }
                    rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + ZeroLen_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(rtnval.Value.Key + Objids.Count, new KeyValuePair<int, int>(ZeroLen_ErrCount, CmpltChks)));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return rtnval;
        }
        #endregion
        #region Cheking Invalid Features
        /// <summary>
        /// Runs configured attribute rules through ADO.NET filtering. For each layer with rules
        /// from commandFunctions.GetChecks, every entity's Xrecord values are copied into a
        /// DataTable built from the layer's field list, converted by each field's declared type.
        /// Each rule key is then used as a DataTable.Select filter expression, and every matching
        /// row is logged with the rule's value as the message. Layers without rules are neither
        /// read nor counted.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckInvalidFeatures(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int InvaFeats_ErrCount = 0;
                int CmpltChks = 0;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                List<string> LstErrIds = new List<string>();
                Dictionary<Entity, List<string>> DicAttForSplitGeoms = new Dictionary<Entity, List<string>>();
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                List<ObjectId> lstErrOids = new List<ObjectId>();
                foreach (string Layer in DicLayer.Keys)
                {
                    List<string> LayersInfo = DicLayer[Layer];
                    // Keys are filter expressions; values are the message text written for each
                    // matching row.
                    Dictionary<string, string> DicChecks = commandFunctions.GetChecks(Layer);
                    if (DicChecks.Count > 0)
                    {
                        List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                        // The checked-object count covers every entity on layers that have rules,
                        // including entities later skipped because a value failed to convert.
                        lstErrOids.AddRange(Objids);
                        Entity enty = commandFunctions.ObjectIdToDbObject(doc, Objids.FirstOrDefault()) as Entity;
                        // Maps field name to declared type name for this layer. It is used both to
                        // shape the table and to choose the conversion below.
                        Dictionary<string, string> dicXrecords = FrmXrecord.DicFlds(Layer, commandFunctions.DataTypeVal(User_SyroRios.ExcelPath));
                        DataTable DtValvanixValvanix = commandFunctions.GreateTable(dicXrecords);

                        foreach (ObjectId Objid in Objids)
                        {
                            try
                            {
                                DBObject DbEnt = commandFunctions.ObjectIdToDbObject(doc, Objid);
                                Dictionary<string, object> DicXrecordValues = commandFunctions.GetXrecord(DbEnt);
                                DataRow NewRow = DtValvanixValvanix.NewRow();
                                // The handle goes into the OID column so that a matching row can
                                // be traced back to its entity in the log.
                                NewRow["OID"] = DbEnt.Handle.ToString();
                                foreach (var items in DicXrecordValues)
                                {
                                    // Empty values are not written, so that column keeps its
                                    // default value in the new row.
                                    if (!string.IsNullOrEmpty(items.Value.ToString()))
                                    {
                                        // A field missing from dicXrecords makes the indexer
                                        // throw. The inner catch then drops the whole entity, so
                                        // its row is never added and no rule can report it. Values
                                        // that fail to parse are dropped the same way.
                                        switch (dicXrecords[items.Key].ToString().ToUpper())
                                        {
                                            case "STRING":
                                                NewRow[items.Key] = items.Value.ToString();
                                                break;
                                            case "INTEGER":
                                                NewRow[items.Key] = int.Parse(items.Value.ToString());
                                                break;
                                            case "DATE":
                                                // The text must match the month/day/four-digit-year
                                                // pattern exactly, with two-digit month and day. A
                                                // single-digit month fails to parse and drops the
                                                // entity. The null provider means the current
                                                // culture is used.
                                                DateTime dat = DateTime.ParseExact(items.Value.ToString(), "MM/dd/yyyy", null);
                                                NewRow[items.Key] = dat;
                                                break;
                                            case "DOUBLE":
                                                NewRow[items.Key] = double.Parse(items.Value.ToString());
                                                break;
                                            default:
                                                NewRow[items.Key] = items.Value.ToString();
                                                break;
                                        }
                                    }
                                }
                                // Added only after every value has converted, so a row never holds
                                // part of an entity's values.
                                DtValvanixValvanix.Rows.Add(NewRow);
                            }
                            catch (System.Exception ex) { continue; }
                        }
                        foreach (var items in DicChecks)
                        {
                            // An expression the DataTable cannot evaluate throws out to the outer
                            // catch, which ends the whole check with the default result.
                            DataRow[] FilteredRows = DtValvanixValvanix.Select(items.Key);
                            if (FilteredRows.Length != 0)
                            {
                                foreach (DataRow row in FilteredRows)
                                {
                                    SW.WriteLine(row["OID"] + " -------> " + Layer + " " + items.Value);
                                    InvaFeats_ErrCount++;
                                }
                            }
                        }
                    }
                }
                rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + InvaFeats_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(lstErrOids.Count, new KeyValuePair<int, int>(InvaFeats_ErrCount, CmpltChks)));
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.SetSystemVariable("pdmode", 0);
            return rtnval;
        }
        #endregion
        #region Checking Self Intersections
        /// <summary>
        /// Reports points where a lightweight or 2D polyline crosses itself. Every entity on every
        /// configured layer counts toward the checked total, but only the two polyline types are
        /// tested. Each polyline gets its own transaction, because GetCurveSelfInterSections reads
        /// 2D polyline vertices through it. One log line and one error are written per crossing
        /// point, with X and Y at four decimals.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckSelfInterSections(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                int SelfInts_ErrCount = 0;
                int CmpltChks = 0;

                List<ObjectId> ObjIds = new List<ObjectId>();
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // The document lock is held across all the transactions started below.
                using (doc.LockDocument())
                {

                    List<string> LstErrIds = new List<string>();
                    Dictionary<Entity, List<string>> DicAttForSplitGeoms = new Dictionary<Entity, List<string>>();
                    Application.SetSystemVariable("OSMODE", 0);
                    Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                    // Process each Layer

                    foreach (string Layer in DicLayer.Keys)
                    {
                        List<string> LayersInfo = DicLayer[Layer];

                        List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*");
                        foreach (ObjectId Objid in Objids)
                        {
                            ObjIds.Add(Objid);
                            Entity ent = commandFunctions.ObjectIdToDbObject(doc, Objid) as Entity;
                            if (ent is Polyline || ent is Polyline2d)
                            {
                                // Both polyline types derive from Curve, so one reference of that
                                // type lets a single helper handle either.
                                Autodesk.AutoCAD.DatabaseServices.Curve pCurve = null;
                                if (ent is Polyline)
                                {
                                    Polyline pLine = ent as Polyline;
                                    if (pLine != null)
                                        pCurve = pLine;
                                }
                                if (ent is Polyline2d)
                                {
                                    Polyline2d pLine2d = ent as Polyline2d;
                                    if (pLine2d != null)
                                        pCurve = pLine2d;
                                }
                                // Started per polyline and committed right after reading; nothing
                                // is modified through it.
                                using (Transaction tr = doc.TransactionManager.StartTransaction())
                                {
                                    Point3dCollection Pnt3Coll = GetCurveSelfInterSections(tr, pCurve);
                                    if (Pnt3Coll.Count > 0)
                                    {
                                        for (int i = 0; i < Pnt3Coll.Count; i++)
                                        {
                                            // Crossings are computed in 2D, so the Z part of the
                                            // text is a constant.
                                            string XYP = Pnt3Coll[i].X.ToString("0.0000") + " - " + Pnt3Coll[i].Y.ToString("0.0000") + " - " + "0.000";
                                            SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " found with Self-Intersection at [ " + XYP + " ]");
                                            SelfInts_ErrCount++;

                                        }
                                    }
                                    tr.Commit();
                                }
                            }
                        }
                    }
                }
                rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + SelfInts_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(ObjIds.Count, new KeyValuePair<int, int>(SelfInts_ErrCount, CmpltChks)));
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after the try/catch, so these settings are applied whether or not the check
            // failed.
            Application.SetSystemVariable("osmode", 0);
            Application.SetSystemVariable("cmddia", 1);
            Application.SetSystemVariable("filedia", 1);
            return rtnval;
        }
        #endregion
        #region Attributes
        /// <summary>
        /// Checks the attribute records on lines and block inserts of each configured layer. An
        /// entity must carry an Xrecord named after its layer and another with the fixed attribute
        /// name. An entity that has records but neither of these gets two errors; one with no
        /// records at all gets one. If it has records, the SUBMISSIONTYPE code is mapped through
        /// the ASBUILTSUBMISSIONSTAGEDOMAIN domain to a stage, and the mandatory-field flags for
        /// that stage are enforced. CheckDomains runs last when the layer-named record is present,
        /// and the checked count is every entity examined.
        /// </summary>
        public static KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> CheckAttributes(ProgressBar PB, StreamWriter SW)
        {
            KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>> rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>();
            try
            {
                Dictionary<string, Dictionary<string, List<string>>> dic_dataVal = commandFunctions.DataTypeVal(User_SyroRios.ExcelPath);     // get table dataval;
                int AttrCheckcount = 0;
                int CmpltChks = 0;
                int Att_ErrCount = 0;
                List<ObjectId> ObjIds = new List<ObjectId>();
                Document doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    Dictionary<Entity, List<string>> DicAttForSplitGeoms = new Dictionary<Entity, List<string>>();
                    Application.SetSystemVariable("OSMODE", 0);
                    Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                    Dictionary<string, List<string>> DicDomins = commandFunctions.DicDomins(User_SyroRios.ExcelPath);
                    // Process each Layer
                    foreach (string Layer in DicLayer.Keys)
                    {
                        // Writes progress to the command line and pumps pending Windows messages,
                        // so the application stays responsive during long layers.
                        doc.Editor.WriteMessage("\r Processing....;");
                        System.Windows.Forms.Application.DoEvents();
                        // Maps field name to flags. As used below, index 0 applies to the PROPOSED
                        // stage and index 1 to AS_BUILT, and a Y or YES marks a required field.
                        Dictionary<string, List<string>> DicMandatoryFlds = FrmXrecord.DicMandatFlds(Layer, dic_dataVal);
                        List<string> LayersInfo = DicLayer[Layer];
                        List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*line,insert");
                        foreach (ObjectId Objid in Objids)
                        {
                            AttrCheckcount++;
                            Entity ent = commandFunctions.ObjectIdToDbObject(doc, Objid) as Entity;
                            List<string> Xrcords = User_SyroRios.LstXrecords(doc, ent);
                            if (Xrcords.Count > 0)
                            {
                                // Case-insensitive match against the entity's own layer name.
                                if (!(Xrcords.Contains(ent.Layer, StringComparer.OrdinalIgnoreCase)))
                                {
                                    SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Attribute table is not attached  to the entity");
                                    Att_ErrCount++;
                                }
                                // This name is matched case-sensitively, unlike the layer-named
                                // record above.
                                if (!Xrcords.Contains("ESRI_Attributes"))
                                {
                                    SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Attribute table is not attached  to the entity");
                                    Att_ErrCount++;
                                }
                            }
                            else
                            {
                                SW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Attribute table is not attached to the entity");
                                Att_ErrCount++;
                            }
                            if (Xrcords.Count > 0)
                            {

                                // Each entry is a field name and a value separated by '|'. An
                                // entry without '|' makes the [1] lookups below throw, which ends
                                // the whole check through the outer catch.
                                IList<string> LstXrecords = commandFunctions.GetXrecord(ent, Layer);
                                string SubmissionType = string.Empty;
                                foreach (string Xrecord in LstXrecords)
                                {
                                    // Domain entries have the form code@stage. A record
                                    // SUBMISSIONTYPE|X with an entry X@PROPOSED gives the stage
                                    // PROPOSED. If no entry matches, the stage stays empty and no
                                    // mandatory-field check is made for this entity.
                                    if (Xrecord.Split('|')[0].ToUpper() == "SUBMISSIONTYPE")
                                    {
                                        if (DicDomins.ContainsKey("ASBUILTSUBMISSIONSTAGEDOMAIN"))
                                        {
                                            List<string> v = DicDomins["ASBUILTSUBMISSIONSTAGEDOMAIN"];
                                            for (int n = 0; n < v.Count; n++)
                                            {
                                                if (Xrecord.Split('|')[1] == v[n].Split('@')[0])
                                                {
                                                    SubmissionType = v[n].Split('@')[1];
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                foreach (string Xrecord in LstXrecords)
                                {
                                    // The stage comparisons ignore case; any other stage name
                                    // skips the mandatory checks.
                                    if (SubmissionType.ToUpper() == "PROPOSED")
                                    {
                                        if (DicMandatoryFlds.ContainsKey(Xrecord.Split('|')[0]))
                                        {
                                            List<string> Values = DicMandatoryFlds[Xrecord.Split('|')[0]];
                                            if (Values[0].ToUpper() == "Y" || Values[0].ToUpper() == "YES")
                                            {
                                                // An empty value and the placeholder -9999 both
                                                // count as missing.
                                                if (Xrecord.Split('|')[1] == "" || Xrecord.Split('|')[1] == string.Empty || Xrecord.Split('|')[1] == "-9999")
                                                {
                                                    SW.WriteLine(ent.Handle.ToString() + " -------->" + ent.Layer + " - " + Xrecord.Split('|')[0] + " Should be a mandatery field");
                                                    Att_ErrCount++;
                                                }
                                            }
                                        }
                                    }
                                    else if (SubmissionType.ToUpper() == "AS_BUILT")
                                    {
                                        if (DicMandatoryFlds.ContainsKey(Xrecord.Split('|')[0]))
                                        {
                                            List<string> Values = DicMandatoryFlds[Xrecord.Split('|')[0]];
                                            // Same rule as for the proposed stage, but driven by
                                            // the second flag.
                                            if (Values[1].ToUpper() == "Y" || Values[1].ToUpper() == "YES")
                                            {
                                                if (Xrecord.Split('|')[1] == "" || Xrecord.Split('|')[1] == string.Empty || Xrecord.Split('|')[1] == "-9999")
                                                {
                                                    SW.WriteLine(ent.Handle.ToString() + " -------->" + ent.Layer + " - " + Xrecord.Split('|')[0] + " Should be a mandatery field");
                                                    Att_ErrCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Here the layer name must match exactly in case. CheckDomains takes
                            // the running error count and returns it with its own findings added.
                            if (Xrcords.Contains(ent.Layer))
                            {
                                // check domains 
                                Att_ErrCount = Validation_Functions.CheckDomains(doc, ent, Att_ErrCount, SW);
                            }
                        }
                    }
                }
                rtnval = new KeyValuePair<string, KeyValuePair<int, KeyValuePair<int, int>>>("A-" + Att_ErrCount.ToString(), new KeyValuePair<int, KeyValuePair<int, int>>(AttrCheckcount, new KeyValuePair<int, int>(Att_ErrCount, CmpltChks)));
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.SetSystemVariable("osmode", 0);
            Application.SetSystemVariable("cmddia", 1);
            Application.SetSystemVariable("filedia", 1);
            return rtnval;
        }
        #endregion
        #region Chek Connect Rules validation 
        /// <summary>
        /// Tests one line-to-block connection against rules. dicconnRules is keyed by block layer,
        /// and each rule text is split on '|': part 0 is the block's subtype description and part 2
        /// an allowed line description. The rules are gathered into a description-to-allowed-list
        /// map, so P|..|Q and P|..|R give P -&gt; [Q, R]. If the block's description has rules and
        /// the line is on a configured layer whose description is not in the list, one line is
        /// written. The result is therefore 0 or 1.
        /// </summary>
        private static int CheckConnetRules(Dictionary<string, List<string>> dicconnRules, Entity linent, Entity blkent, StreamWriter Strw, Dictionary<string, Dictionary<string, List<string>>> DicDomsVal)
        {
            var DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
            int ConnRule_ErrCoun = 0;
            try
            {
                if (dicconnRules.Count > 0)
                {
                    if (dicconnRules.ContainsKey(blkent.Layer))
                    {
                        // Both descriptions come from the SUBTYPECD value through DomainValue, and
                        // each is empty when none can be found.
                        var BlkEntDomainVal = DomainValue(blkent, DicDomsVal);
                        var LinEntDomainVal = DomainValue(linent, DicDomsVal);

                        List<string> LayerValues = dicconnRules[blkent.Layer];
                        // The lookup by block description ignores case, but the allowed list
                        // itself is compared case-sensitively in the Contains calls below.
                        Dictionary<string, List<string>> DicValvanix = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);

                        foreach (string AtrValue in LayerValues)
                        {
                            if (!DicValvanix.ContainsKey(AtrValue.Split('|')[0]))
                            {
                                DicValvanix.Add(AtrValue.Split('|')[0], new List<string> { AtrValue.Split('|')[2] });
                            }
                            else
                            {
                                DicValvanix[AtrValue.Split('|')[0]].Add(AtrValue.Split('|')[2]);
                            }
                        }
                        if (DicValvanix.ContainsKey(BlkEntDomainVal))
                        {
                            var lstAtts = DicValvanix[BlkEntDomainVal];
                            if (DicLayer.ContainsKey(linent.Layer))
                            {
                                // The two branches differ only in the message: when the line has
                                // no description, only its layer is named.
                                if (!lstAtts.Contains(LinEntDomainVal) && LinEntDomainVal != string.Empty)
                                {
                                    Strw.WriteLine(blkent.Handle.ToString() + " --------> " + blkent.Layer + " - " + BlkEntDomainVal + " is not connected to " + linent.Layer + "-" + LinEntDomainVal);
                                    ConnRule_ErrCoun++;
                                }
                                else if (!lstAtts.Contains(LinEntDomainVal) && LinEntDomainVal == string.Empty)
                                {
                                    Strw.WriteLine(blkent.Handle.ToString() + " --------> " + blkent.Layer + " - " + BlkEntDomainVal + " is not connected to " + linent.Layer);
                                    ConnRule_ErrCoun++;
                                }

                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ConnRule_ErrCoun;
        }

        /// <summary>
        /// Returns the description of an entity's SUBTYPECD value. DicDomins is looked up by the
        /// upper-cased layer, and the entity's Xrecord list is searched for the first SUBTYPECD
        /// entry in exact case. Its value is matched against entries of the form code@description,
        /// so value X with entry X@Main returns Main. The result is empty when the layer is absent,
        /// no SUBTYPECD record exists or no code matches. A layer map without a SUBTYPECD key
        /// throws; that is shown in a message box and the result is still empty.
        /// </summary>
        public static string DomainValue(Entity ent, Dictionary<string, Dictionary<string, List<string>>> DicDomins)
        {
            string retVal = string.Empty;
            try
            {
                if (DicDomins.ContainsKey(ent.Layer.ToUpper()))
                {
                    Dictionary<string, List<string>> DicAtts = DicDomins[ent.Layer.ToUpper()];
                    Dictionary<string, List<string>> DicDomin = commandFunctions.DicDomins(User_SyroRios.ExcelPath);
                    IList<string> LstXrocds = commandFunctions.GetXrecord(ent, ent.Layer);
                    for (int i = 0; i < LstXrocds.Count; i++)
                    {
                        if (LstXrocds[i].Split('|')[0] == "SUBTYPECD")
                        {
                            string Val = LstXrocds[i].Split('|')[1];
                            List<string> LstValues = DicAtts["SUBTYPECD"];
                            for (int j = 0; j < LstValues.Count; j++)
                            {
                                if (LstValues[j].Split('@')[0] == Val)
                                {
                                    retVal = LstValues[j].Split('@')[1];
                                    break;
                                }
                            }
                            // Stops after the first SUBTYPECD record whether or not its code was
                            // found.
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return retVal;
        }

        #endregion
        #region Check Missing Bend Featrue

        #region MissingBend
        /// <summary>
        /// Looks for direction changes in pipe polylines that have no bend fitting. It first
        /// records the insertion point of every block named BEND on the Fitting layer as an
        /// X|Y|0.0000 key. Then, for each layer named by a Fitting split entry of type BEND, it
        /// walks every run of three consecutive points. The polyline is logged when the included
        /// angle at the middle point lies strictly between 30 and 150 degrees, or between 220 and
        /// 330, and no bend key matches that vertex.
        /// </summary>
        public static int CheckMissingBendFeature(Document Ddco, Dictionary<string, List<string>> SpltDic, StreamWriter StrW, int ErCount)
        {
            int MissBendCount = 0;
            try
            {
                List<string> BendExits = new List<string>();
                List<string> LstBlockVals = new List<string>();
                // Find Bend Fitting location and insertPoint and add to the list
                List<ObjectId> LstFitObjIds = commandFunctions.GetDrawingSel("Fitting", "Insert");
                if (LstFitObjIds.Count > 0)
                {
                    foreach (var Objids in LstFitObjIds)
                    {
                        BlockReference br = commandFunctions.ObjectIdToDbObject(Ddco, Objids) as BlockReference;
                        // The block name is compared upper-cased.
                        if (br.Name.ToUpper() == "BEND")
                        {
                            // Z is written as a constant, so bend blocks and vertices are compared
                            // on X and Y only, at four decimals.
                            string Point = br.Position.X.ToString("0.0000") + "|" + br.Position.Y.ToString("0.0000") + "|0.0000";
                            BendExits.Add(Point);
                        }
                    }
                }
                // Get Split List from dictionary for Fittings of Bend            
                if (SpltDic.Count > 0)
                {
                    if (SpltDic.ContainsKey("Fitting"))
                    {
                        List<string> Lstsplits = SpltDic["Fitting"];
                        for (int j = 0; j < Lstsplits.Count; j++)
                        {
                            // Split entries are type|layer text. Only entries typed BEND are used,
                            // and part 1 is the layer to read.
                            if (Lstsplits[j].Split('|')[0].ToUpper() == "BEND")
                            {
                                // LstBlockVals keeps a layer from being scanned twice when several
                                // split entries name it.
                                if (LstBlockVals.Contains(Lstsplits[j].Split('|')[1]))
                                {
                                    continue;
                                }
                                List<ObjectId> Objid = commandFunctions.GetDrawingSel(Lstsplits[j].Split('|')[1], "*Line");  // Get Geometry with layer name
                                if (Objid.Count > 0)
                                {
                                    foreach (ObjectId id in Objid)
                                    {
                                        Polyline Polyline = commandFunctions.ObjectIdToDbObject(Ddco, id) as Polyline;
                                        Curve pline = Polyline;
                                        Point3dCollection dCollection = commandFunctions.GetPoints(Polyline);
                                        // At least three points are needed to form an angle.
                                        if (dCollection.Count > 2)
                                        {
                                            // For a closed outline whose last point repeats the
                                            // first, the second point is appended so the corner at
                                            // the start is tested too. A,B,C,D,A becomes
                                            // A,B,C,D,A,B, and the last run D,A,B checks corner A.
                                            if (dCollection[0] == dCollection[dCollection.Count - 1])
                                            {
                                                dCollection.Add(dCollection[1]);
                                            }
                                            for (int i = 0; i < dCollection.Count - 2; i++)
                                            {
                                                Point3d p1 = dCollection[i];
                                                Point3d p2 = dCollection[i + 1];
                                                Point3d p3 = dCollection[i + 2];
                                                // Runs with a zero-length leg are skipped because
                                                // the angle there is undefined.
                                                if ((p1.DistanceTo(p2) == 0.0000) || (p2.DistanceTo(p3) == 0.0000) || (p1.DistanceTo(p3) == 0.0000)) continue;
                                                double rad1 = GetIncludedAngle(p1, p2, p3);
                                                double deg = Radian2Degree(rad1);
                                                // Worked case: p1 (0,0), p2 (10,0), p3 (10,10) gives
                                                // arms (-10,0) and (0,10) at 90 degrees, which is
                                                // flagged. A straight run to (20,0) gives 180
                                                // degrees and is not.
                                                if ((deg > 30.0000 && deg < 150.0000) | (deg > 220.0000 && deg < 330.0000))
                                                {
                                                    string VerPoint = p2.X.ToString("0.0000") + "|" + p2.Y.ToString("0.0000") + "|0.0000";
                                                    if (!(BendExits.Contains(VerPoint)))
                                                    {
                                                        StrW.WriteLine(Polyline.Handle.ToString() + " -------> " + Polyline.Layer + " Bend missing at ( " + VerPoint.Replace("|", " - ") + " )");
                                                        MissBendCount++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!LstBlockVals.Contains(Lstsplits[j].Split('|')[1]))
                                {
                                    LstBlockVals.Add(Lstsplits[j].Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return MissBendCount;

        }
        #endregion
        #region LstConnDias
        /// <summary>
        /// Finds the diameters on the two sides of a fitting. The entity is exploded and each
        /// polyline among the pieces is split into straight segments. A 0.5-radius buffer around
        /// each segment's start point, or its end point while nothing has matched, selects curves;
        /// a selected curve on a configured layer that is also in LstConnObjs becomes the origin
        /// pipe, and the last match wins. DIAMETER_MM is then read from the origin for Ori and from
        /// every other connected id for Des, the last one winning. The list holds Ori then Des, or
        /// is empty when either stays 0.
        /// </summary>
        public static List<double> LstConnDias(Entity enty, List<ObjectId> LstConnObjs, Document Ddoc)
        {
            List<double> dis = new List<double>();
            try
            {
                if (enty != null)
                {
                    Dictionary<string, List<string>> DicLayers = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                    // The view is moved to the entity before the crossing-polygon selections
                    // below, which depend on what is displayed.
                    commandFunctions.ZoomToEntity(enty, Ddoc);
                    DBObjectCollection Col = new DBObjectCollection();
                    // Explode fills Col with new objects and leaves the entity itself unchanged.
                    // Only the pieces that are lightweight polylines are used.
                    enty.Explode(Col);
                    if (Col.Count > 0)
                    {
                        double Ori = 0.000;
                        double Des = 0.000;
                        Entity pline = null;
                        List<Line> Lines = new List<Line>();
                        foreach (DBObject dbobj in Col)
                        {
                            Polyline Pline = dbobj as Polyline;
                            if (Pline == null)
                            {
                                continue;
                            }
                            {
                                Point3dCollection PColl = commandFunctions.GetPoints(Pline);
                                for (int j = 0; j < PColl.Count - 1; j++)
                                {
                                    // A piece with n points gives n-1 segments; four points give
                                    // three lines.
                                    Line LI = new Line(PColl[j], PColl[j + 1]);
                                    Lines.Add(LI);
                                }
                            }
                        }
                        List<Entity> exitFst = new List<Entity>();
                        List<Entity> exitEnd = new List<Entity>();
                        foreach (Line line in Lines)
                        {
                            // GetCirBuffer builds the polygon used for the crossing selection
                            // around the start point, using the 0.5 given here.
                            Point3dCollection buff = commandFunctions.GetCirBuffer(line.StartPoint, 0.5);
                            List<ObjectId> objO = commandFunctions.GetDrawingSelCrossPolygon("*", "*line", buff);
                            {
                                if (objO.Count > 0)
                                {
                                    foreach (ObjectId id in objO)
                                    {
                                        Entity ent = commandFunctions.ObjectIdToDbObject(Ddoc, id) as Entity;
                                        if (!DicLayers.ContainsKey(ent.Layer))
                                        {
                                            continue;
                                        }
                                        foreach (ObjectId item in LstConnObjs)
                                        {
                                            // The break leaves only the inner loop, so a later
                                            // selected curve that is also connected replaces an
                                            // earlier match.
                                            if (ent.ObjectId == item)
                                            {
                                                pline = ent;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // pline is kept across segments, so once any start point has
                                // matched, end points are no longer searched.
                                if (pline == null)
                                {
                                    Point3dCollection buff1 = commandFunctions.GetCirBuffer(line.EndPoint, 0.5);
                                    List<ObjectId> objO1 = commandFunctions.GetDrawingSelCrossPolygon("*", "*line", buff1);
                                    {
                                        if (objO1.Count > 0)
                                        {
                                            foreach (ObjectId id in objO1)
                                            {
                                                Entity ent = commandFunctions.ObjectIdToDbObject(Ddoc, id) as Entity;
                                                if (!DicLayers.ContainsKey(ent.Layer))
                                                {
                                                    continue;
                                                }
                                                foreach (ObjectId item in LstConnObjs)
                                                {
                                                    if (ent.ObjectId == item)
                                                    {
                                                        pline = ent;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Every connected id other than the origin feeds Des. With three
                        // connections, the last non-origin one read decides the value.
                        foreach (ObjectId ids in LstConnObjs)
                        {
                            if (pline != null)
                            {
                                Entity ent = commandFunctions.ObjectIdToDbObject(Ddoc, ids) as Entity;
                                if (ent.ObjectId == pline.ObjectId)
                                {
                                    IList<string> lststr = commandFunctions.GetXrecord(ent, ent.Layer);
                                    for (int i = 0; i < lststr.Count; i++)
                                    {
                                        if (lststr[i].Split('|')[0].ToUpper() == "DIAMETER_MM")
                                        {
                                            Ori = Convert.ToDouble(lststr[i].Split('|')[1]);
                                        }
                                    }
                                }
                                else
                                {
                                    IList<string> lststr = commandFunctions.GetXrecord(ent, ent.Layer);
                                    for (int i = 0; i < lststr.Count; i++)
                                    {
                                        if (lststr[i].Split('|')[0].ToUpper() == "DIAMETER_MM")
                                        {
                                            Des = Convert.ToDouble(lststr[i].Split('|')[1]);
                                        }
                                    }
                                }
                            }
                        }
                        // Zero means not found, so a recorded diameter of 0 also leads to an empty
                        // list.
                        if (Ori != 0 && Des != 0)
                        {
                            dis.Add(Ori);
                            dis.Add(Des);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return dis;
        }

        /// <summary>
        /// Pairs each side's diameter with the direction of its pipe at the block. Among the
        /// connected lightweight polylines, one whose start point equals the block's insertion
        /// point at four decimals is the outgoing pipe; any other is the incoming one, and the last
        /// of each kind wins. The incoming direction is measured over the final 0.001 units before
        /// its end, the outgoing one over the first 0.001 units from its start, both in radians
        /// from GetAngle. The sorted result maps diameter to angle in ascending order of diameter;
        /// when the diameters are equal, only the incoming entry is kept.
        /// </summary>
        public static SortedDictionary<double, double> RotaLstConnDias(Entity enty, List<ObjectId> LstConnObjs, Document Ddoc, StreamWriter swt, int cnt)
        {
            SortedDictionary<double, double> dclDia = new SortedDictionary<double, double>();
            try
            {
                if (enty != null)
                {
                    double rotaBlc = (enty as BlockReference).Rotation;
                    // Both start as empty polylines, so the null test below always passes. The
                    // vertex counts are what detect a side that was not found.
                    Polyline Orpline = new Polyline();
                    Polyline Despline = new Polyline();
                    double Ori = 0.000;
                    double Des = 0.000;
                    double ortRot = 0.000;
                    double EndRot = 0.000;
                    for (int i = 0; i < LstConnObjs.Count; i++)
                    {
                        Polyline Pline = commandFunctions.ObjectIdToDbObject(Ddoc, LstConnObjs[i]) as Polyline;
                        if (Pline == null)
                            continue;
                        string BlockInsertPoint = (enty as BlockReference).Position.X.ToString("0.0000") + "|" + (enty as BlockReference).Position.Y.ToString("0.0000") + "|0.0000";
                        if (BlockInsertPoint == Pline.StartPoint.X.ToString("0.0000") + "|" + Pline.StartPoint.Y.ToString("0.0000") + "|0.0000")
                        {
                            Despline = Pline;
                        }
                        else
                        {
                            Orpline = Pline;
                        }
                    }
                    if (Orpline != null && Despline != null)
                    {
                        if (Orpline.NumberOfVertices > 0 && Despline.NumberOfVertices > 0)
                        {
                            IList<string> lststr = commandFunctions.GetXrecord(Orpline, Orpline.Layer);
                            for (int i = 0; i < lststr.Count; i++)
                            {
                                if (lststr[i].Split('|')[0].ToUpper() == "DIAMETER_MM")
                                {
                                    Ori = Convert.ToDouble(lststr[i].Split('|')[1]);
                                }
                            }
                            IList<string> lststr1 = commandFunctions.GetXrecord(Despline, Despline.Layer);
                            for (int i = 0; i < lststr1.Count; i++)
                            {
                                if (lststr1[i].Split('|')[0].ToUpper() == "DIAMETER_MM")
                                {
                                    Des = Convert.ToDouble(lststr1[i].Split('|')[1]);
                                }
                            }
                            // Taking a point 0.001 before the end gives the direction of the last
                            // segment as it arrives at the block.
                            var lastPoint = Orpline.GetPointAtDist(Orpline.Length - 0.001);
                            ortRot = GetAngle(lastPoint, Orpline.EndPoint);

                            var FirstPoint = Despline.GetPointAtDist(0.001);
                            EndRot = GetAngle(Despline.StartPoint, FirstPoint);
                            // Example: an incoming diameter of 100 heading east and an outgoing
                            // one of 150 heading north give {100: 0, 150: 1.5708}. If both are
                            // 100, only {100: 0} remains.
                            if (!dclDia.ContainsKey(Ori))
                            {
                                dclDia.Add(Ori, ortRot);
                            }
                            if (!dclDia.ContainsKey(Des))
                            {
                                dclDia.Add(Des, EndRot);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return dclDia;

        }
        /// <summary>
        /// Gives the direction from pnt1 to pnt2 in the XY plane, in radians counter-clockwise from
        /// the +X axis, ranging from -pi to pi. (0,0) to (0,1) gives pi/2, (0,0) to (-1,0) gives
        /// pi, and equal points give 0. Z is ignored.
        /// </summary>
        public static double GetAngle(Point3d pnt1, Point3d pnt2)
        {

            double deltaX = pnt2.X - pnt1.X;
            double deltaY = pnt2.Y - pnt1.Y;
            double angle = Math.Atan2(deltaY, deltaX);
            return angle;
        }
        #endregion
        #endregion
        #region Check Domains

        /// <summary>
        /// Validates one entity's Xrecord fields against the configured attributes and domains. It
        /// returns ercnt plus the errors found, so callers pass in and receive a running total. A
        /// field name not among the layer's attributes, looked up upper-cased, is an error unless
        /// the name is empty. A field that has a domain, looked up in its own case, must hold one
        /// of the codes before '@' in the domain entries, with empty and -9999 allowed. A layer
        /// without domain data shows a message box and returns ercnt unchanged.
        /// </summary>
        public static int CheckDomains(Document doc, Entity ent, int ercnt, StreamWriter StmW)
        {
            int ErrCont = 0;
            try
            {
                // The three configuration maps are built by three calls on every invocation, which
                // means once per entity when called from CheckAttributes.
                Dictionary<string, List<string>> dic_dominsVal = commandFunctions.DicDomins(User_SyroRios.ExcelPath);
                Dictionary<string, Dictionary<string, List<string>>> dic_dataVal = commandFunctions.DataTypeValForValidation(User_SyroRios.ExcelPath);
                Dictionary<string, Dictionary<string, List<string>>> _dicForDomainsToCheck = commandFunctions.DicForDomians(dic_dataVal, dic_dominsVal);
                if (_dicForDomainsToCheck.ContainsKey(ent.Layer.ToUpper()))
                {
                    Dictionary<string, List<string>> DicDomains = _dicForDomainsToCheck[ent.Layer.ToUpper()];
                    Dictionary<string, List<string>> DicAttributes = dic_dataVal[ent.Layer.ToUpper()];
                    IList<string> LstXrecords = commandFunctions.GetXrecord(ent, ent.Layer);
                    foreach (string Xrecords in LstXrecords)
                    {
                        List<string> AttValues = new List<string>();
                        string[] str = Xrecords.Split('|');
                        if (!(DicAttributes.ContainsKey(str[0].ToUpper())))
                        {
                            // An empty name skips the rest of this record, including the domain
                            // test.
                            if (str[0] == "")
                                continue;
                            StmW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Invalid Value found-Attribute doesn't exist in VALVANIX layers");
                            ercnt++;
                        }
                        if (DicDomains.ContainsKey(str[0]))
                        {
                            List<string> vals = DicDomains[str[0]];
                            foreach (string val in vals)
                            {
                                // Example: entries 1@A and 2@B give codes 1 and 2, so a value of 3
                                // is one error, while 1, an empty value or -9999 pass.
                                string[] strArr = val.Split('@');
                                AttValues.Add(strArr[0]);
                            }
                            if (!AttValues.Contains(str[1]))
                            {
                                if (str[1] == "" || str[1] == "-9999")
                                    continue;
                                StmW.WriteLine(ent.Handle.ToString() + " -------> " + ent.Layer + " Invalid Value found-Attribute doesn't exist in VALVANIX layers");
                                ercnt++;
                            }
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Layer is not a standard VALVANIX GIS Layer.", "VALVANIX Toolbar");
                }
                ErrCont = ercnt;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
                // Errors counted before the exception are kept, because ercnt was updated in
                // place.
                ErrCont = ercnt;
            }
            return ErrCont;
        }
        #endregion

        #region Utility Functions

        /// <summary>
        /// Returns the targets whose coordinate set equals the source's. Both sides are turned into
        /// four-decimal x,y,z strings. A target is kept only if every target point is among the
        /// source points and every source point is among the target points; order and repeats are
        /// ignored. A pair is skipped when one is a Polyline and the other a BlockReference, while
        /// other type mixes are compared. Each target appears at most once in the result.
        /// </summary>
        public static List<ObjectId> IsDuplicatedEntity(Entity SourceEnt, List<ObjectId> TargetOids, Document doc)
        {
            List<ObjectId> lstOIDs = new List<ObjectId>();
            bool isdup = false;
            try
            {
                Point3dCollection Coll = commandFunctions.GetCoordinates(SourceEnt);
                List<string> LstCorVals1 = new List<string>();
                for (int i = 0; i < Coll.Count; i++)
                {
                    LstCorVals1.Add(Coll[i].X.ToString("0.0000") + "," + Coll[i].Y.ToString("0.0000") + "," + Coll[i].Z.ToString("0.0000"));
                }
                foreach (ObjectId Targetoid in TargetOids)
                {
                    Entity TargetEnty = commandFunctions.ObjectIdToDbObject(doc, Targetoid) as Entity;
                    if (SourceEnt.Id != Targetoid && (SourceEnt is Polyline == TargetEnty is Polyline || SourceEnt is BlockReference == TargetEnty is BlockReference))
                    {
                        Point3dCollection Coll1 = commandFunctions.GetCoordinates(TargetEnty);
                        // A two-point target compared with a source of another point count gets
                        // its midpoint added. Example: for a source polyline (0,0), (5,0), (10,0)
                        // and a target line (0,0)-(10,0), the midpoint (5,0) is added, both sets
                        // cover X 0, 5 and 10, and the line is a duplicate. Without the midpoint,
                        // the source's (5,0) would be missing from the target.
                        if (Coll1.Count == 2 && LstCorVals1.Count != 2)
                        {
                            Curve pLine = commandFunctions.ObjectIdToDbObject(doc, Targetoid) as Curve;
                            // Half of GetCurveLength along the curve, so for a straight target
                            // this is the geometric middle.
                            Point3d Middpoint = pLine.GetPointAtDist((GetCurveLength(pLine) / 2.000));
                            Coll1.Add(Middpoint);
                        }
                        List<string> LstCorVals2 = new List<string>();
                        for (int i = 0; i < Coll1.Count; i++)
                        {
                            string coordinate2 = Coll1[i].X.ToString("0.0000") + "," + Coll1[i].Y.ToString("0.0000") + "," + Coll1[i].Z.ToString("0.0000");
                            LstCorVals2.Add(coordinate2);
                            // The first target point missing from the source ends the forward
                            // test.
                            if (!(LstCorVals1.Contains(coordinate2)))
                            {
                                isdup = false;
                                break;
                            }
                            isdup = true;
                        }
                        if (isdup)
                        {
                            // The reverse test ensures that a target whose points are only a
                            // subset of the source's is not treated as a duplicate.
                            for (int i = 0; i < Coll.Count; i++)
                            {
                                string coordinate1 = Coll[i].X.ToString("0.0000") + "," + Coll[i].Y.ToString("0.0000") + "," + Coll[i].Z.ToString("0.0000");
                                if (!(LstCorVals2.Contains(coordinate1)))
                                {
                                    isdup = false;
                                    break;
                                }
                                isdup = true;
                            }
                            if (isdup && !(lstOIDs.Contains(Targetoid)))
                                lstOIDs.Add(Targetoid);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return lstOIDs;
        }

        /// <summary>
        /// Returns one handle per tested point where a small crossing window finds exactly one
        /// object. Closed lightweight and 2D polylines are skipped. For every other object the
        /// start point is tested: the position for points and blocks, the centre for circles. For
        /// lines and polylines the end point is tested as well. Each test centres a 10-by-10 view
        /// on the point with Zoom2Point, then selects a square of half-width precision around it. A
        /// line free at both ends gives its handle twice.
        /// </summary>
        public static IList<string> GetDanglePoint3dCollection(ObjectId[] objIds, double precision, Document doc)
        {
            Point3dCollection pc = new Point3dCollection();
            Point3dCollection pcEnded = new Point3dCollection();
            IList<string> handils = new List<string>();
            // Objects are opened from the active document's database, while zooming and selection
            // go through doc.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tran = db.TransactionManager.StartTransaction();

            using (tran)
            {
                for (int i = 0; i < objIds.Length; i++)
                {
                    DBObject obj = tran.GetObject(objIds[i], OpenMode.ForRead);
                    if (obj is Polyline && (obj as Polyline).Closed == true) continue;
                    if (obj is Polyline2d && (obj as Polyline2d).Closed == true) continue;
                    {
                        Point3d pnt = Validation_Functions.GetStartPoint(obj);
                        Validation_Functions.Zoom2Point(doc, pnt);
                        // The window is flat at Z 0 and spans precision on each side, so 0.0001
                        // around (100,200) runs from (99.9999, 200.0001) to (100.0001, 199.9999).
                        // Editor selection works on the displayed view, hence the zoom just
                        // before.
                        PromptSelectionResult ressel = doc.Editor.SelectCrossingWindow(new Point3d(pnt.X - precision, pnt.Y + precision, 0), new Point3d(pnt.X + precision, pnt.Y - precision, 0));
                        if (ressel.Status == PromptStatus.OK)
                        {
                            var ress = ressel.Value.GetObjectIds();
                            // Any other count is not a dangle: none means nothing is there, and
                            // two or more means touching objects. A failed selection status is
                            // passed over too.
                            if (ress.Length == 1)
                            {
                                pc.Add(pnt);
                                handils.Add((ress[0].Handle).ToString());
                            }
                        }
                    }

                    if ((obj is Line) || (obj is Polyline) || obj is Polyline2d)
                    {
                        Point3d pnt1 = Validation_Functions.GetEndPoint(obj);
                        Validation_Functions.Zoom2Point(doc, pnt1);
                        PromptSelectionResult ressel = doc.Editor.SelectCrossingWindow(new Point3d(pnt1.X - precision, pnt1.Y + precision, 0), new Point3d(pnt1.X + precision, pnt1.Y - precision, 0));
                        if (ressel.Status == PromptStatus.OK)
                        {
                            var ress = ressel.Value.GetObjectIds();
                            if (ress.Length == 1)
                            {
                                pc.Add(pnt1);
                                handils.Add((ress[0].Handle).ToString());
                            }
                        }
                    }
                }
                // Nothing is changed; committing just closes the read-only transaction.
                tran.Commit();
            }
            return handils;
        }

        /// <summary>
        /// An unsupported type throws inside the try, so the caller gets a message box and
        /// Point3d.Origin instead of an exception. It cannot tell this from a real start point at
        /// (0,0,0).
        /// </summary>
        public static Point3d GetStartPoint(DBObject dbObj)
        {
            Point3d pnt = Point3d.Origin;
            try
            {
                // Points and block references start at their position, circles at their centre.
                if (dbObj is DBPoint)
                    pnt = (dbObj as DBPoint).Position;
                else if (dbObj is BlockReference)
                    pnt = (dbObj as BlockReference).Position;
                else if (dbObj is Circle)
                    pnt = (dbObj as Circle).Center;
                else if (dbObj is Line)
                    pnt = (dbObj as Line).StartPoint;
                else if (dbObj is Polyline)
                    pnt = (dbObj as Polyline).StartPoint;
                else if (dbObj is Polyline2d)
                    pnt = (dbObj as Polyline2d).StartPoint;
                else
                    throw new System.Exception("Invalid entity for [CurveUtils.GetStartPoint]");
            }
            catch (System.Exception ex)
            {
               MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return pnt;
        }

        /// <summary>
        /// Points, block references and circles have no end of their own, so their end equals the
        /// point GetStartPoint gives. Lines and both polyline types return their EndPoint. Other
        /// types show a message box and give Point3d.Origin, as in GetStartPoint.
        /// </summary>
        public static Point3d GetEndPoint(DBObject dbObj)
        {
            Point3d pnt = Point3d.Origin;
            try
            {
                if (dbObj is DBPoint || dbObj is BlockReference || dbObj is Circle || dbObj is Line || dbObj is Polyline || dbObj is Polyline2d)
                {
                    if (dbObj is DBPoint)
                    {
                        pnt = Validation_Functions.GetStartPoint(dbObj);
                    }
                    else if (dbObj is BlockReference)
                    {
                        pnt = Validation_Functions.GetStartPoint(dbObj);
                    }
                    else if (dbObj is Circle)
                    {
                        pnt = Validation_Functions.GetStartPoint(dbObj);
                    }
                    else if (dbObj is Line)
                    {
                        pnt = (dbObj as Line).EndPoint;
                    }
                    else if (dbObj is Polyline)
                    {
                        pnt = (dbObj as Polyline).EndPoint;
                    }
                    else if (dbObj is Polyline2d)
                    {
                        pnt = (dbObj as Polyline2d).EndPoint;
                    }
                }
                else
                {
                    throw new System.Exception("Invalid entity for [CurveUtils.GetEndPoint]");
                }
            }
            catch (System.Exception ex)
            {
               MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return pnt;
        }

        /// <summary>
        /// Centres the current view on the point's X and Y and sets its height and width to 10
        /// drawing units. Errors are shown with a Zoom to Point suffix instead of being thrown.
        /// </summary>
        public static void Zoom2Point(Document doc, Point3d pnt)
        {
            try
            {
                Editor ed = doc.Editor;
                ViewTableRecord vtr = ed.GetCurrentView();
                vtr.CenterPoint = new Point2d(pnt.X, pnt.Y);
                vtr.Height = 10.0;
                vtr.Width = 10.0;
                ed.SetCurrentView(vtr);
                // The view record from GetCurrentView is disposed once the view has been set.
                vtr.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " Zoom to Point", "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Opens the object read-only and delegates to the Curve overload for lightweight and 2D
        /// polylines. Other types give an empty collection.
        /// </summary>
        public static Point3dCollection GetKinks(ObjectId objId, double kingAngle)
        {
            Point3dCollection pc = new Point3dCollection();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tran = db.TransactionManager.StartTransaction();
            using (tran)
            {
                DBObject obj = tran.GetObject(objId, OpenMode.ForRead);
                if ((obj is Polyline) || (obj is Polyline2d))
                {
                    Curve pCurve = (Curve)obj;
                    pc = GetKinks(pCurve, kingAngle);
                }
                tran.Commit();
            }
            return pc;
        }

        /// <summary>
        /// Returns the middle vertex of each run of three vertices whose included angle is below
        /// kinkAngle degrees. Smaller angles are sharper turns, and a straight run measures 180.
        /// Example with kinkAngle 45: (0,0), (10,0), (1,1) has arms (-10,0) and (-9,1) at about 6.3
        /// degrees, so (10,0) is returned. Closed rings are extended as in CheckMissingBendFeature,
        /// zero-length legs are skipped, and other curve types throw.
        /// </summary>
        public static Point3dCollection GetKinks(Curve pCurve, double kinkAngle)
        {
            if ((pCurve is Polyline) || (pCurve is Polyline2d))
            {
                Point3dCollection pnts = new Point3dCollection();
                Point3dCollection pc = GetCurveVertices(pCurve);
                if (pc.Count > 2)
                {
                    if (pc[0] == pc[pc.Count - 1])
                    {
                        pc.Add(pc[1]);
                    }

                    for (int i = 0; i < pc.Count - 2; i++)
                    {
                        Point3d p1 = pc[i];
                        Point3d p2 = pc[i + 1];
                        Point3d p3 = pc[i + 2];
                        if (p1.DistanceTo(p2) == 0.0000 || p2.DistanceTo(p3) == 0.0000 || p1.DistanceTo(p3) == 0.0000) continue;
                        double rads = GetIncludedAngle(p1, p2, p3);
                        double degree = Radian2Degree(rads);
                        if (degree < kinkAngle)
                            pnts.Add(p2);
                    }
                }
                return pnts;
            }
            else
            {
                throw new System.Exception("Invalid entity for [CurveUtils.GetKinks]");
            }
        }

        /// <summary>
        /// Uses Entity.GetGripPoints to collect the curve's grip points as its vertices. For a
        /// closed curve the first point is appended again, so a closed triangle A, B, C yields A,
        /// B, C, A. Callers can then treat the ring like an open run that ends where it began.
        /// </summary>
        public static Point3dCollection GetCurveVertices(Curve pCurve)
        {
            double start = pCurve.StartParam;
            double end = pCurve.EndParam;
            Point3dCollection pc = new Point3dCollection();
            IntegerCollection markers = new IntegerCollection(new int[1]);
            IntegerCollection lines = new IntegerCollection(new int[1]);
            pCurve.GetGripPoints(pc, markers, lines);
            if (pCurve.Closed)
                pc.Add(pc[0]);
            return pc;
        }

        /// <summary>
        /// Gives the angle at pt2 between the arms to pt1 and pt3. Vector3d.GetAngleTo returns 0 to
        /// pi radians whichever way the path turns, so (0,0), (10,0), (10,10) gives pi/2.
        /// </summary>
        private static double GetIncludedAngle(Point3d pt1, Point3d pt2, Point3d pt3)
        {
            Vector3d vector1 = pt1 - pt2;
            Vector3d vector2 = pt3 - pt2;
            double angle = vector1.GetAngleTo(vector2);
            return angle;
        }

        /// <summary>
        /// Example: pi/2 gives 90 and pi gives 180.
        /// </summary>
        public static double Radian2Degree(double radian)
        {
            return radian * (180.0 / System.Math.PI);
        }

        /// <summary>
        /// Opens the object and, for lightweight and 2D polylines, returns what
        /// GetDuplicateVerticesCadUtility finds, which is null when nothing is found. Other types
        /// give an empty collection. An InvalidExpressionException from the helper is rethrown as
        /// NotSupportedException, with the original as the inner exception.
        /// </summary>
        public static Point3dCollection GetDuplicateVertices(ObjectId objId, double tolerance)
        {
            Point3dCollection pc = new Point3dCollection();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tran = db.TransactionManager.StartTransaction();
            using (tran)
            {
                DBObject obj = tran.GetObject(objId, OpenMode.ForRead);
                if ((obj is Polyline) || (obj is Polyline2d))
                {
                    Curve pCurve = (Curve)obj;
                    try
                    {
                        pc = GetDuplicateVerticesCadUtility(tran, pCurve, tolerance);
                    }
                    catch (System.Data.InvalidExpressionException ex)
                    {
                        throw new System.NotSupportedException("Invalid expression: ", ex);
                    }
                }
                tran.Commit();
            }
            return pc;
        }

        /// <summary>
        /// Marks vertices that lie within tolerance of the next one, also comparing the last vertex
        /// with the first. Only curves with more than two vertices and a length of at least
        /// tolerance are tested. For the pair j, j+1 the index j is marked, except that a close
        /// pair at j = 0 marks vertex 1. Example with tolerance 0.001: (0,0), (0,0), (5,0), (5,5)
        /// marks vertex 1 only, since the wrap pair (5,5)-(0,0) is 7.07 apart. Returns the marked
        /// points in marking order, or null when none are found or the curve is not a polyline.
        /// </summary>
        public static Point3dCollection GetDuplicateVerticesCadUtility(Transaction tr, Curve pCurve, double tolerance)
        {
            Point3dCollection pc = null;
            if ((pCurve is Polyline) || (pCurve is Polyline2d))
            {
                Point3dCollection vertices = new Point3dCollection();
                Polyline pline = pCurve as Polyline;
                // The pline != null test ends this loop at once for 2D polylines, which are read
                // below.
                for (int i = 0; pline != null && i < pline.NumberOfVertices; i++)
                {
                    vertices.Add(pline.GetPoint3dAt(i));
                }
                // Polyline2d vertices are separate database objects, read through the caller's
                // transaction.
                if (pCurve is Polyline2d)
                {
                    foreach (ObjectId vID in (Polyline2d)pCurve)
                        vertices.Add(((Vertex2d)tr.GetObject(vID, OpenMode.ForRead)).Position);
                }
                double len = GetCurveLength(pCurve);
                Entity ent = pCurve;
                if (pCurve is Polyline)
                {
                    ent = (Polyline)pCurve;
                }
                if (pCurve is Polyline2d)
                {
                    ent = (Polyline2d)pCurve;
                }
                if (vertices.Count > 2 && (len >= tolerance))
                {
                    List<int> markvertexlocs = new List<int>();
                    for (int j = 0; j < vertices.Count; j++)
                    {
                        Point3d p1 = new Point3d();
                        Point3d p2 = new Point3d();
                        if (j != vertices.Count - 1)
                        {
                            p1 = vertices[j];
                            p2 = vertices[j + 1];
                        }
                        else if (j == vertices.Count - 1)
                        {
                            p1 = vertices[j];
                            p2 = vertices[0];
                        }
                        double dist = p1.DistanceTo(p2);
                        if (dist <= tolerance)
                        {
                            int index = j == 0 ? (j + 1) : j;
                            if (!(markvertexlocs.Contains(index)))
                                markvertexlocs.Add(index);
                        }
                    }
                    if (markvertexlocs.Count > 0)
                    {
                        pc = new Point3dCollection();
                        foreach (int i in markvertexlocs)
                        {
                            pc.Add(vertices[i]);
                        }
                    }
                }
                return pc;
            }
            else
                return pc;
        }

        /// <summary>
        /// Gives the distance along the curve at its end parameter, which is the full length. For a
        /// closed polyline this includes the closing segment.
        /// </summary>
        public static double GetCurveLength(Curve pCurve)
        {
            return pCurve.GetDistanceAtParameter(pCurve.EndParam);
        }

        /// <summary>
        /// Returns the points where a polyline crosses itself, as 2D crossings lifted to Z 0. Grip
        /// points and bulges are turned into an MPolygonLoop of BulgeVertex items, and
        /// MPolygonLoop.LoopCrossesItself with tolerance 0.0 reports the crossings. Curves with
        /// three or fewer grip points return an empty collection. Any exception is rethrown with
        /// the method tag appended to its text.
        /// </summary>
        public static Point3dCollection GetCurveSelfInterSections(Transaction tr, Curve pCurve)
        {
            Point3dCollection interPts = new Point3dCollection();
            if ((pCurve is Polyline) || (pCurve is Polyline2d))
            {
                try
                {
                    Point3dCollection gripPts = GetCurveVertices(pCurve);
                    // Four points are the minimum; a closed triangle qualifies because
                    // GetCurveVertices repeats its first point.
                    if (gripPts.Count > 3)
                    {
                        double[] bulges = GetCurveBulges(tr, pCurve);
                        MPolygonLoop mPolyLoop = new MPolygonLoop();

                        for (int i = 0; i < gripPts.Count; i++)
                        {
                            // A point past the end of the bulge array gets a bulge of 0, a
                            // straight segment, so the loop can hold more points than there are
                            // bulges.
                            mPolyLoop.Add(new BulgeVertex(new Point2d(gripPts[i].X, gripPts[i].Y), (i >= bulges.Length) ? 0.0 : bulges[i]));
                        }

                        MPolygonCrossingCollection mCrossings = mPolyLoop.LoopCrossesItself(mPolyLoop, 0.0, true);

                        if (mCrossings.Count > 0)
                        {
                            interPts = new Point3dCollection();
                            foreach (MPolygonCrossing mCross in mCrossings)
                            {
                                Point2d p1 = mCross.CrossingPoint;
                                Point3d interPt = new Point3d(p1.X, p1.Y, 0.0);
                                interPts.Add(interPt);
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(e.ToString() + " [CurveUtils.GetCurveSelfIntersections]");
                }
            }
            return interPts;
        }

        /// <summary>
        /// Returns bulge values in vertex order. Lightweight polylines give one per segment; 2D
        /// polylines give one per vertex object, read through the given transaction. Other curves
        /// throw.
        /// </summary>
        public static double[] GetCurveBulges(Transaction tr, Curve pCurve)
        {
            if ((pCurve is Polyline) || (pCurve is Polyline2d))
            {
                List<double> bulges = new List<double>();
                if ((pCurve is Polyline))
                {
                    Polyline pLine = (Polyline)pCurve;
                    // One bulge per segment index: an open polyline of 4 vertices has EndParam 3
                    // and gives bulges 0, 1 and 2. A closed one of 4 vertices gives four, the last
                    // for the closing segment.
                    for (double i = 0; i < pLine.EndParam; i++)
                    {
                        bulges.Add(pLine.GetBulgeAt((int)i));
                    }
                }
                else if (pCurve is Polyline2d)
                {
                    Polyline2d pLine2d = (Polyline2d)pCurve;
                    foreach (ObjectId vID in pLine2d)
                    {
                        Vertex2d v2d = (Vertex2d)tr.GetObject(vID, OpenMode.ForRead);
                        bulges.Add(v2d.Bulge);
                    }
                }
                return bulges.ToArray();
            }
            else
            {
                throw new System.Exception("Invalid entity for [CurveUtils.GetCurveBulges]");
            }
        }

        /// <summary>
        /// Walks lines and inserts on every configured layer. For each entity that has Xrecords but
        /// none with the fixed attribute name, it calls commandFunctions.SetOldXrecord with the
        /// layer and DicDataType. Command and file dialogs and command echo are turned off first
        /// and switched back on in the finally block, so they are restored even after an error.
        /// </summary>
        public static void UpdateVisuableChecks()
        {
            Application.SetSystemVariable("cmddia", 0);
            Application.SetSystemVariable("filedia", 0);
            Application.SetSystemVariable("Cmdecho", 0);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string DwgPath = Application.GetSystemVariable("Dwgprefix").ToString() + Application.GetSystemVariable("DwgName").ToString();
            try
            {
                Dictionary<string, List<string>> DicLayer = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                foreach (string Layer in DicLayer.Keys)
                {
                    doc.Editor.WriteMessage("\r Checking In-Visuable Entites....;");
                    System.Windows.Forms.Application.DoEvents();
                    List<string> LayersInfo = DicLayer[Layer];
                    List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*line,insert");
                    foreach (ObjectId Objid in Objids)
                    {

                        Entity ent = commandFunctions.ObjectIdToDbObject(doc, Objid) as Entity;
                        List<string> Xrcords = User_SyroRios.LstXrecords(doc, ent);
                        if (Xrcords.Count > 0)
                        {
                            // Case-sensitive name match; entities with no Xrecords at all are left
                            // alone.
                            if (!(Xrcords.Contains("ESRI_Attributes")))
                            {
                                commandFunctions.SetOldXrecord(ent, doc, Layer, DicDataType);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Application.SetSystemVariable("cmddia", 1);
                Application.SetSystemVariable("filedia", 1);
                Application.SetSystemVariable("Cmdecho", 1);
            }
        }
        #endregion

        #region Validation of TextLabels 

        /// <summary>
        /// Finds the key-plan layout and checks its drawing and revision labels. Paper space is
        /// activated, and the layout dictionary is searched for the first name containing Key. For
        /// the five known names, two closed outlines in that layout's coordinates are passed to
        /// chkLayoutInfo: the first for the drawing number, the second for the revision. It returns
        /// chkLayoutInfo's error count, or 0 when no known layout is found. TILEMODE goes back to 1
        /// only in the matched branches.
        /// </summary>
        public static int ValidateLayOutInfo(Document Ddoc, StreamWriter strw)
        {
            int ErCount = 0;
            try
            {
                using (Ddoc.LockDocument())
                {
                    // An open-close transaction reads the block table and the layout dictionary
                    // under the document lock.
                    using (Transaction trans = Ddoc.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(Ddoc.Database.BlockTableId, OpenMode.ForRead); // Open the BlocTable object of entities
                        BlockTableRecord btr_paperSpaceBlock = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.PaperSpace], OpenMode.ForWrite);  // Open the TableRecord object of entities which is in Paperspce or Moldspace
                        Application.SetSystemVariable("TILEMODE", 0);// Set Default TIlemode 0 
                        Ddoc.Editor.SwitchToPaperSpace();
                        string Dlaout = "";
                        DBDictionary layouts = (DBDictionary)trans.GetObject(Ddoc.Database.LayoutDictionaryId, OpenMode.ForRead);  // Open the LayoutDictionary object of entities which is in Paperspce or Moldspace
                        foreach (DBDictionaryEntry entry in layouts)  // show all layouts in the dictonaryEntry(PaperSpace or ModelSpace)
                        {
                            string name = entry.Key;
                            // The match is case-sensitive and by substring, so the first entry
                            // whose name contains Key is taken.
                            if (name.Contains("Key"))
                            {
                                Dlaout = entry.Key;
                                break;
                            }
                            // Shown once for each entry read before a match, or for every entry
                            // when none contains Key. A drawing with two ordinary layouts read
                            // before the key plan therefore shows it twice.
                            MessageBox.Show("Valvanix cad template is not used – please check.", "VALVANIX Toolbar");
                        }
                        // Exact names select the corner sets. A name that contains Key but is not
                        // listed here leaves ErCount at 0 and TILEMODE at 0.
                        if (Dlaout == "KeyPlanA3")
                        {
                            List<Point3dCollection> pColl = new List<Point3dCollection>();
                            Point3dCollection pColl1 = new Point3dCollection();
                            Point3dCollection pColl2 = new Point3dCollection();

                            {
                                // Each outline is closed by repeating its first corner; this one
                                // is searched for drawing-number text.
                                pColl1.Add(new Point3d(388.53183521, 26.14981273, 0));
                                pColl1.Add(new Point3d(414, 26.14981273, 0));
                                pColl1.Add(new Point3d(414, 33.66292135, 0));
                                pColl1.Add(new Point3d(388.53183521, 33.66292135, 0));
                                pColl1.Add(new Point3d(388.53183521, 26.14981273, 0));

                                // This outline is searched for revision text.
                                pColl2.Add(new Point3d(403.81273408, 18.0000, 0));
                                pColl2.Add(new Point3d(414, 18.0000, 0));
                                pColl2.Add(new Point3d(414, 22.58426966, 0));
                                pColl2.Add(new Point3d(403.81273408, 22.58426966, 0));
                                pColl2.Add(new Point3d(403.81273408, 18.0000, 0));

                                pColl.Add(pColl1);
                                pColl.Add(pColl2);
                                // Records DrawingNum and RevNum as a side effect, which
                                // ChkDwgNameAndRevNumWithFeatures relies on.
                                ErCount = chkLayoutInfo(Ddoc, pColl, strw);
                                Application.SetSystemVariable("TILEMODE", 1);// times model to past default
                            }
                        }

                        else if (Dlaout == "KeyPlanA0")
                        {
                            {
                                List<Point3dCollection> pColl = new List<Point3dCollection>();
                                Point3dCollection pColl1 = new Point3dCollection();
                                Point3dCollection pColl2 = new Point3dCollection();
                                pColl1.Add(new Point3d(1099.02746567, 41.03121099, 0));
                                pColl1.Add(new Point3d(1171, 41.03121099, 0));
                                pColl1.Add(new Point3d(1171, 62.26310861, 0));
                                pColl1.Add(new Point3d(1099.02746567, 62.26310861, 0));
                                pColl1.Add(new Point3d(1099.02746567, 41.03121099, 0));

                                pColl2.Add(new Point3d(1142.21098627, 18.000, 0));
                                pColl2.Add(new Point3d(1171, 18.0000, 0));
                                pColl2.Add(new Point3d(1171, 30.95505618, 0));
                                pColl2.Add(new Point3d(1142.33007225, 31.06774589, 0));
                                pColl2.Add(new Point3d(1142.21098627, 18.0000, 0));

                                pColl.Add(pColl1);
                                pColl.Add(pColl2);
                                ErCount = chkLayoutInfo(Ddoc, pColl, strw);
                                Application.SetSystemVariable("TILEMODE", 1);// times model to past default
                            }
                        }

                        else if (Dlaout == "KeyPlanA1")
                        {
                            List<Point3dCollection> pColl = new List<Point3dCollection>();
                            Point3dCollection pColl1 = new Point3dCollection();
                            Point3dCollection pColl2 = new Point3dCollection();
                            {
                                pColl1.Add(new Point3d(771.00000000, 36.00000000, 0));
                                pColl1.Add(new Point3d(821.00000000, 36.00000000, 0));
                                pColl1.Add(new Point3d(821.00000000, 50.75000000, 0));
                                pColl1.Add(new Point3d(771.00000000, 50.75000000, 0));
                                pColl1.Add(new Point3d(771.00000000, 36.00000000, 0));

                                pColl2.Add(new Point3d(801.00000000, 20.00000000, 0));
                                pColl2.Add(new Point3d(821.00000000, 20.00000000, 0));
                                pColl2.Add(new Point3d(821.00000000, 29.00000000, 0));
                                pColl2.Add(new Point3d(801.00000000, 29.00000000, 0));
                                pColl2.Add(new Point3d(801.00000000, 20.00000000, 0));

                                pColl.Add(pColl1);
                                pColl.Add(pColl2);
                                ErCount = chkLayoutInfo(Ddoc, pColl, strw);
                                Application.SetSystemVariable("TILEMODE", 1);// times model to past default
                            }
                        }
                        else if (Dlaout == "KeyPlanA2")
                        {
                            List<Point3dCollection> pColl = new List<Point3dCollection>();
                            Point3dCollection pColl1 = new Point3dCollection();
                            Point3dCollection pColl2 = new Point3dCollection();
                            {
                                pColl1.Add(new Point3d(539.41822722, 29.44309079, 0));
                                pColl1.Add(new Point3d(574.00000000, 29.44309079, 0));
                                pColl1.Add(new Point3d(574.00000000, 39.64471376, 0));
                                pColl1.Add(new Point3d(539.41822722, 39.64471376, 0));
                                pColl1.Add(new Point3d(539.41822722, 29.44309079, 0));

                                pColl2.Add(new Point3d(560.16729089, 18.37692350, 0));
                                pColl2.Add(new Point3d(574.00000000, 18.37692350, 0));
                                pColl2.Add(new Point3d(574.00000000, 24.60164260, 0));
                                pColl2.Add(new Point3d(560.16729089, 24.60164260, 0));
                                pColl2.Add(new Point3d(560.16729089, 18.37692350, 0));

                                pColl.Add(pColl1);
                                pColl.Add(pColl2);
                                ErCount = chkLayoutInfo(Ddoc, pColl, strw);
                                Application.SetSystemVariable("TILEMODE", 1);// times model to past default
                            }
                        }
                        else if (Dlaout == "KeyPlanA4")
                        {
                            List<Point3dCollection> pColl = new List<Point3dCollection>();
                            Point3dCollection pColl1 = new Point3dCollection();
                            Point3dCollection pColl2 = new Point3dCollection();
                            {
                                pColl1.Add(new Point3d(283.47788701, 13.30668556, 0));
                                pColl1.Add(new Point3d(273.20973783, 23.70224719, 0));
                                pColl1.Add(new Point3d(273.20973783, 31.70224719, 0));
                                pColl1.Add(new Point3d(291.00000000, 23.70224719, 0));
                                pColl1.Add(new Point3d(283.47788701, 13.30668556, 0));

                                pColl2.Add(new Point3d(291.00000000, 31.70224719, 0));
                                pColl2.Add(new Point3d(283.88389513, 18.00000000, 0));
                                pColl2.Add(new Point3d(283.88389513, 21.20224719, 0));
                                pColl2.Add(new Point3d(291.00000000, 18.00000000, 0));
                                pColl2.Add(new Point3d(291.00000000, 31.70224719, 0));

                                pColl.Add(pColl1);
                                pColl.Add(pColl2);
                                ErCount = chkLayoutInfo(Ddoc, pColl, strw);
                                Application.SetSystemVariable("TILEMODE", 1);// times model to past default
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ErCount;
        }

        /// <summary>
        /// Selects text inside the first outline (drawing number) and the second (revision). The
        /// first must hold more than one text, the label and a value, and the second at least one;
        /// otherwise a single missing error is counted. Each first-outline text other than the
        /// label is paired with the first revision text, and an error is counted unless both lie on
        /// DrgRevisionHistory. DrawingNum and RevNum are updated along the way, and the last text
        /// read wins.
        /// </summary>
        public static int chkLayoutInfo(Document ddoc, List<Point3dCollection> LstPntColl, StreamWriter strw)
        {
            int ErCount = 0;
            try
            {
                if (LstPntColl.Count > 0)
                {
                    // LstPntColl[1] is read as well, so two outlines are expected.
                    List<ObjectId> Drawing = commandFunctions.GetDrawingSelCrossPolygon("*", "*text", LstPntColl[0]);
                    List<ObjectId> Revisi = commandFunctions.GetDrawingSelCrossPolygon("*", "*text", LstPntColl[1]);
                    if (Drawing.Count > 1 && Revisi.Count > 0)
                    {
                        foreach (ObjectId id in Drawing)
                        {
                            Entity DrwTxt = commandFunctions.ObjectIdToDbObject(ddoc, id) as Entity;
                            // MText.Text gives the text without formatting codes; any other entity
                            // is read as DBText.
                            string DrwStr = DrwTxt is MText ? (DrwTxt as MText).Text : (DrwTxt as DBText).TextString;
                            // The label is compared upper-cased, so DRAWING NO: in any casing is
                            // passed over.
                            if (DrwStr.ToUpper() == "DRAWING NO:")
                            {
                                continue;
                            }
                            Entity RevNoTxt = commandFunctions.ObjectIdToDbObject(ddoc, Revisi[0]) as Entity;
                            string RevStr = RevNoTxt is MText ? (RevNoTxt as MText).Text : (RevNoTxt as DBText).TextString;
                            if (DrwTxt.Layer != "DrgRevisionHistory" || RevNoTxt.Layer != "DrgRevisionHistory")
                            {
                                strw.WriteLine("Incorrect layer -------> DRG No/Rev No. should be on DrgRevisionHistory layer in KeyPlan layout");
                                ErCount++;
                                // RevNum is taken even when the layers are wrong, so the feature
                                // comparison still has a value to use.
                                RevNum = RevStr;
                            }
                            if (DrwTxt.Layer == "DrgRevisionHistory")
                            {
                                DrawingNum = DrwStr;
                            }
                            if (RevNoTxt.Layer == "DrgRevisionHistory")
                            {
                                RevNum = RevStr;
                            }
                        }
                    }
                    else
                    {
                        strw.WriteLine("Missing -------> DRG No/Rev No. is missing in KeyPlan layout");
                        ErCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ErCount;
        }

        /// <summary>
        /// Compares each line and insert's DRAWINGNUMBER and REVISIONNUMBER Xrecord values with
        /// Dwgname and the static RevNum, ignoring case. Nothing is checked while either is empty,
        /// which is why layout validation must have filled RevNum first. An entity is logged at
        /// most once even when both values differ. For example, DRAWINGNUMBER d-1 against D-1
        /// passes, while REVISIONNUMBER B against C adds one line and one error.
        /// </summary>
        public static int ChkDwgNameAndRevNumWithFeatures(string Dwgname, string RevNumber, Dictionary<string, List<string>> DicLyers, Document ddoc, StreamWriter Strw)
        {
            int ErCnt = 0;
            // Holds handles already reported, so a second mismatch on the same entity is not
            // counted again.
            List<string> LstErHands = new List<string>();
            try
            {
                if ((Dwgname != string.Empty) && (RevNum != string.Empty))
                {
                    if (DicLyers.Count > 0)
                    {
                        foreach (string Layer in DicLyers.Keys)
                        {
                            List<ObjectId> Objids = commandFunctions.GetDrawingSel(Layer, "*line,Insert");

                            foreach (ObjectId Objid in Objids)
                            {
                                Entity enty = commandFunctions.ObjectIdToDbObject(ddoc, Objid) as Entity;
                                IList<string> drawingInfo = commandFunctions.GetXrecord(enty, Layer);
                                if (drawingInfo.Count > 0)
                                {
                                    for (int i = 0; i < drawingInfo.Count; i++)
                                    {
                                        if (drawingInfo[i].Split('|')[0].ToUpper() == "DRAWINGNUMBER")
                                        {
                                            if (drawingInfo[i].Split('|')[1].ToUpper() != Dwgname.ToUpper())
                                            {
                                                if (!(LstErHands.Contains(enty.Handle.ToString())))
                                                {
                                                    Strw.WriteLine(enty.Handle.ToString() + " -------> Entity DRG No/Rev No. does not match with DRG No/Rev No. in keyplan layout");
                                                    ErCnt++;
                                                    LstErHands.Add(enty.Handle.ToString());
                                                }
                                            }
                                        }
                                        if (drawingInfo[i].Split('|')[0].ToUpper() == "REVISIONNUMBER")
                                        {
                                            if (drawingInfo[i].Split('|')[1].ToUpper() != RevNum.ToUpper())
                                            {
                                                if (!(LstErHands.Contains(enty.Handle.ToString())))
                                                {
                                                    Strw.WriteLine(enty.Handle.ToString() + " -------> Entity DRG No/Rev No. does not match with DRG No/Rev No. in keyplan layout");
                                                    ErCnt++;
                                                    LstErHands.Add(enty.Handle.ToString());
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
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ErCnt;
        }
        #endregion
    }
}
