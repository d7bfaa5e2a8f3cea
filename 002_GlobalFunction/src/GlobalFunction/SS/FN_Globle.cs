/*
 * Static AutoCAD helpers that read entity coordinates, index them by location, create, recolor,
 * erase and fetch database objects, steer the view, and build or thin out point sets. GetPointList
 * turns each entity's insertion point or vertices into a four-decimal "X-Y-Z" string key and
 * passes it to AppendPoint, which groups the handles found at the same location with an S, E or V
 * tag. ZoomToEntity pads an entity's extents with PolarPoints and hands the window to ZoomWin,
 * while GetCirBuffer combines DtoR and PolarPoints into a ring of points. Each database helper
 * opens and closes its own transaction, so no state carries between calls. Failures are caught
 * inside each method, which either shows a message box or returns null, the partial result or an
 * empty value.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GlobalFunction.SS
{
    /// <summary>
    /// Holds only static methods and no fields, so the helpers can be called independently and in
    /// any order.
    /// </summary>
    public class FN_Globle
    {
        /// <summary>
        /// Chooses a branch from the class name string of the entity's ObjectId, so an unlisted
        /// class falls through and gets an empty collection, as does a null entity. On an exception
        /// it shows a message box and returns the points collected up to that moment. Polyline
        /// branches keep each vertex's Z, while the line, block, point and text branches flatten Z
        /// to 0.
        /// </summary>
        public static Point3dCollection GetCoordinates(Entity acEntity)
        {
            Point3dCollection matchingVertexList = new Point3dCollection();

            try
            {
                if (acEntity != null)
                {
                    string ClassName = acEntity.ObjectId.ObjectClass.Name.ToString();
                    if (ClassName == "AcDbPolyline")
                    {
                        Polyline acPline = (Polyline)acEntity;

                        for (int i = 0; i < acPline.NumberOfVertices; i++)
                        {
                            matchingVertexList.Add(acPline.GetPoint3dAt(i));
                        }

                        if (acPline.Closed)
                        {
                            // A closed polyline gets its first vertex added again so the ring ends
                            // where it starts. This happens only when its last vertex and the start
                            // are more than 0.01 apart.
                            if (acPline.GetPoint3dAt(acPline.NumberOfVertices - 1).DistanceTo(acPline.StartPoint) > 0.01)
                            {
                                // The repeated point is the first collected vertex, so a closed
                                // four-vertex rectangle yields five points, the last equal to the
                                // first.
                                matchingVertexList.Add(matchingVertexList[0]);
                            }
                        }
                    }
                    else if (ClassName == "AcDb3dPolyline")
                    {
                        Polyline3d acPline3d = (Polyline3d)acEntity;
                        // The loop steps by whole parameters and includes EndParam, so an open
                        // three-vertex 3D polyline with EndParam 2 reads parameters 0, 1 and 2.
                        for (int i = 0; i <= acPline3d.EndParam; i++)
                        {
                            matchingVertexList.Add(acPline3d.GetPointAtParameter(i));
                        }
                    }
                    else if (ClassName == "AcDbLine")
                    {
                        Line acLine = (Line)acEntity;
                        if (acLine != null)
                        {
                            Point3d acPoint1 = acLine.StartPoint;
                            Point3d acPoint2 = acLine.EndPoint;

                            // Unlike the polyline branches, both line ends are stored with Z set
                            // to 0.
                            matchingVertexList.Add(new Point3d(acPoint1.X, acPoint1.Y, 0));
                            matchingVertexList.Add(new Point3d(acPoint2.X, acPoint2.Y, 0));
                        }
                    }
                    else if (ClassName == "AcDbBlockReference")
                    {
                        BlockReference acBlk = (BlockReference)acEntity;

                        if (acBlk != null)
                        {
                            // A block reference contributes only its insertion point, with Z set
                            // to 0.
                            Point3d acPoint1 = new Point3d(acBlk.Position.X, acBlk.Position.Y, 0);

                            matchingVertexList.Add(acPoint1);
                        }
                    }
                    else if (ClassName == "AcDbPoint")
                    {
                        DBPoint acPoint = (DBPoint)acEntity;
                        if (acPoint != null)
                        {
                            Point3d acPoint1 = new Point3d(acPoint.Position.X, acPoint.Position.Y, 0);
                            matchingVertexList.Add(acPoint1);
                        }
                    }

                    else if (ClassName == "AcDbText")
                    {
                        DBText acText = (DBText)acEntity;
                        if (acText != null)
                        {
                            // The justification enum is compared by its name. The two
                            // left-baseline justifications take their anchor from Position, and
                            // every other justification uses AlignmentPoint.
                            if (acText.Justify.ToString() != "BottomLeft" && acText.Justify.ToString() != "BaseLeft")
                            {
                                Point3d acPoint1 = new Point3d(acText.AlignmentPoint.X, acText.AlignmentPoint.Y, 0);
                                matchingVertexList.Add(acPoint1);
                            }
                            else
                            {
                                Point3d acPoint1 = new Point3d(acText.Position.X, acText.Position.Y, 0);
                                matchingVertexList.Add(acPoint1);
                            }
                        }
                    }
                    else if (ClassName == "AcDbMText")
                    {
                        MText acText = (MText)acEntity;
                        if (acText != null)
                        {
                            // MText contributes its Location with Z dropped.
                            Point3d acPoint1 = new Point3d(acText.Location.X, acText.Location.Y, 0);
                            matchingVertexList.Add(acPoint1);
                        }
                    }
                    return matchingVertexList;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\nError in fucntion GetCoordinates", "VALVANIX Toolbar");
            }
            // Reached for a null entity or after a caught exception.
            return matchingVertexList;
        }

        /// <summary>
        /// Maps each location key to the entity handles found there, each paired with a tag: S for
        /// a start, E for an end, V for an interior vertex. All ids are opened read-only in one
        /// transaction. Any exception discards the partly built dictionary and returns null,
        /// including the case where an id does not open as an Entity.
        /// </summary>
        public static Dictionary<string, List<KeyValuePair<Handle, string>>> GetPointList(List<ObjectId> ObjIds, Document Doc)
        {
            try
            {
                using (Transaction Tx = Doc.TransactionManager.StartTransaction())
                {
                    Dictionary<string, List<KeyValuePair<Handle, string>>> Pnts = new Dictionary<string, List<KeyValuePair<Handle, string>>>();

                    foreach (ObjectId id in ObjIds)
                    {
                        Entity Ent = Tx.GetObject(id, OpenMode.ForRead) as Entity;
                        // Matching uses the exact runtime type name, so a subclass of these types
                        // is not picked up by any branch.
                        if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.BlockReference")
                        {
                            BlockReference Blk = Ent as BlockReference;
                            // Key example: a position of (12.5, 3, 0) becomes
                            // "12.5000-3.0000-0.0000". A negative coordinate adds its own minus
                            // sign, as in "-1.0000-3.0000-0.0000".
                            string Coordinates = Blk.Position.X.ToString("0.0000") + '-' + Blk.Position.Y.ToString("0.0000") + '-' + Blk.Position.Z.ToString("0.0000");
                            Handle hnd = Blk.Handle;
                            string Position = "E"; //E=End
                            Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.DBPoint")
                        {
                            DBPoint Pnt = Ent as DBPoint;
                            string Coordinates = Pnt.Position.X.ToString("0.0000") + '-' + Pnt.Position.Y.ToString("0.0000") + '-' + Pnt.Position.Z.ToString("0.0000");
                            Handle hnd = Pnt.Handle;
                            string Position = "E"; // E=End
                            Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.Polyline")
                        {
                            Polyline Plin = Ent as Polyline;
                            for (int i = 0; i < Plin.NumberOfVertices; i++)
                            {
                                // A lightweight polyline's key uses its 2D vertex with a literal Z
                                // of 0.0000. It therefore matches a block or point only when that
                                // object lies at Z 0.
                                string Coordinates = Plin.GetPoint2dAt(i).X.ToString("0.0000") + '-' + Plin.GetPoint2dAt(i).Y.ToString("0.0000") + "-0.0000";
                                Handle hnd = Plin.Handle;
                                string Position = "";
                                // A single-vertex polyline gets only S, and a two-vertex one gets
                                // S and E. A closed polyline is not given a repeated start, so its
                                // last listed vertex is the E.
                                if (i == 0) Position = "S"; //S=Start
                                else if (i == Plin.NumberOfVertices - 1) Position = "E";  //E=End
                                else Position = "V";  //V=Vertex
                                Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                            }
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.Polyline3d")
                        {
                            Polyline3d Plin = Ent as Polyline3d;
                            for (int i = 0; i <= Plin.EndParam; i++)
                            {
                                // Unlike the 2D branch, the key keeps the vertex's real Z. The
                                // parameter is evaluated once per coordinate.
                                string Coordinates = Plin.GetPointAtParameter(i).X.ToString("0.0000") + '-' + Plin.GetPointAtParameter(i).Y.ToString("0.0000") + '-' + Plin.GetPointAtParameter(i).Z.ToString("0.0000");
                                Handle hnd = Plin.Handle;
                                string Position = "";
                                if (i == 0) Position = "S"; //S=Start
                                else if (i == Plin.EndParam) Position = "E";  //E=End
                                else Position = "V";  //V=Vertex
                                Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                            }
                        }
                    }
                    // Nothing is modified, so the commit only ends the read transaction.
                    Tx.Commit();
                    return Pnts;
                }
            }
            catch (System.Exception Ex)
            {
                string msg = Ex.Message;
                return null;

            }
        }

        /// <summary>
        /// Works like the overload above, but polyline vertices are added only when their tag
        /// appears in EdgeList. Block references and points are always added as E. For example, an
        /// EdgeList of {"S","E"} keeps polyline ends and drops interior vertices.
        /// </summary>
        public static Dictionary<string, List<KeyValuePair<Handle, string>>> GetPointList(List<ObjectId> ObjIds, Document Doc, List<string> EdgeList)
        {
            try
            {
                using (Transaction Tx = Doc.TransactionManager.StartTransaction())
                {
                    Dictionary<string, List<KeyValuePair<Handle, string>>> Pnts = new Dictionary<string, List<KeyValuePair<Handle, string>>>();

                    foreach (ObjectId id in ObjIds)
                    {
                        Entity Ent = Tx.GetObject(id, OpenMode.ForRead) as Entity;
                        if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.BlockReference")
                        {
                            BlockReference Blk = Ent as BlockReference;
                            string Coordinates = Blk.Position.X.ToString("0.0000") + '-' + Blk.Position.Y.ToString("0.0000") + '-' + Blk.Position.Z.ToString("0.0000");
                            Handle hnd = Blk.Handle;
                            string Position = "E"; //E=End
                            Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.DBPoint")
                        {
                            DBPoint Pnt = Ent as DBPoint;
                            string Coordinates = Pnt.Position.X.ToString("0.0000") + '-' + Pnt.Position.Y.ToString("0.0000") + '-' + Pnt.Position.Z.ToString("0.0000");
                            Handle hnd = Pnt.Handle;
                            string Position = "E"; // E=End
                            Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.Polyline")
                        {
                            Polyline Plin = Ent as Polyline;
                            for (int i = 0; i < Plin.NumberOfVertices; i++)
                            {
                                string Coordinates = Plin.GetPoint2dAt(i).X.ToString("0.0000") + '-' + Plin.GetPoint2dAt(i).Y.ToString("0.0000") + "-0.0000";
                                Handle hnd = Plin.Handle;
                                string Position = "";
                                if (i == 0) Position = "S"; //S=Start
                                else if (i == Plin.NumberOfVertices - 1) Position = "E";  //E=End
                                else Position = "V";  //V=Vertex
                                // The tag is worked out before filtering, so skipping a vertex
                                // does not shift the S, E or V labels of the others.
                                if (EdgeList.Contains(Position))
                                    Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                            }
                        }
                        else if (Ent.GetType().ToString() == "Autodesk.AutoCAD.DatabaseServices.Polyline3d")
                        {
                            Polyline3d Plin = Ent as Polyline3d;
                            for (int i = 0; i <= Plin.EndParam; i++)
                            {
                                string Coordinates = Plin.GetPointAtParameter(i).X.ToString("0.0000") + '-' + Plin.GetPointAtParameter(i).Y.ToString("0.0000") + '-' + Plin.GetPointAtParameter(i).Z.ToString("0.0000");
                                Handle hnd = Plin.Handle;
                                string Position = "";
                                if (i == 0) Position = "S"; //S=Start
                                else if (i == Plin.EndParam) Position = "E";  //E=End
                                else Position = "V";  //V=Vertex
                                if (EdgeList.Contains(Position))
                                    Pnts = AppendPoint(Pnts, Coordinates, hnd, Position);
                            }
                        }
                    }
                    Tx.Commit();
                    return Pnts;
                }
            }
            catch (System.Exception Ex)
            {
                string msg = Ex.Message;
                return null;

            }
        }
        /// <summary>
        /// Changes the passed dictionary in place and returns that same dictionary. A new key gets
        /// a one-item list. At an existing key, the pair is added only if this handle is not
        /// already listed there under S, E or V, so a handle appears at most once per location and
        /// the first tag wins. For example, a polyline whose last vertex falls on its first keeps
        /// only the S entry at that key. An exception returns the dictionary unchanged.
        /// </summary>
        public static Dictionary<string, List<KeyValuePair<Handle, string>>> AppendPoint(Dictionary<string, List<KeyValuePair<Handle, string>>> MainPnt, string Pnt, Handle Hnd, string Pos)
        {
            try
            {
                if (MainPnt.ContainsKey(Pnt))
                {
                    List<KeyValuePair<Handle, string>> Lst = MainPnt[Pnt];
                    if (!Lst.Contains(new KeyValuePair<Handle, string>(Hnd, "S")))
                        if (!Lst.Contains(new KeyValuePair<Handle, string>(Hnd, "E")))
                            if (!Lst.Contains(new KeyValuePair<Handle, string>(Hnd, "V")))
                            {
                                Lst.Add(new KeyValuePair<Handle, string>(Hnd, Pos));
                                MainPnt[Pnt] = Lst;
                            }
                    Lst = null;
                    return MainPnt;
                }
                else
                {
                    List<KeyValuePair<Handle, string>> Points = new List<KeyValuePair<Handle, string>>();
                    Points.Add(new KeyValuePair<Handle, string>(Hnd, Pos));
                    MainPnt.Add(Pnt, Points);
                    Points = null;
                    return MainPnt;
                }
            }
            catch (System.Exception Ex)
            {
                string msg = Ex.Message;
                return MainPnt;
            }
        }


        /// <summary>
        /// Offsets a point by dDist along angle dAng, in radians, in the XY plane and keeps its Z.
        /// Example: (0,0,5) at π/2 with distance 10 gives about (0,10,5).
        /// </summary>
        public static Point3d PolarPoints(Point3d pPt, double dAng, double dDist)
        {
            return new Point3d(
                pPt.X + dDist * Math.Cos(dAng),
                pPt.Y + dDist * Math.Sin(dAng),
                pPt.Z);
        }

        /// <summary>
        /// Reopens the entity for write through its ObjectId in a fresh transaction, so the passed
        /// object only has to carry a valid id. A null entity does nothing, and errors appear in a
        /// message box.
        /// </summary>
        public static void changeLineStyle(ObjectId LineStId, Entity enty, Document Adoc)
        {
            try
            {
                if (enty != null)
                {
                    using (Transaction AcTransaction = Adoc.TransactionManager.StartTransaction())
                    {
                        Entity Ent = AcTransaction.GetObject(enty.ObjectId, OpenMode.ForWrite) as Entity;
                        Ent.LinetypeId = LineStId;
                        AcTransaction.Commit();
                    }

                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns ObjectId.Null when no linetype matches or when anything throws.
        /// </summary>
        public static ObjectId LineTypeObjId(String lineTypeName, Database db)
        {
            //loop through all line type records in line type record table return the object id of the matching record

            ObjectId linetypeObjId = ObjectId.Null;

            try
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    LinetypeTable acLineTypeTbl;
                    acLineTypeTbl = acTrans.GetObject(db.LinetypeTableId,
                                                       OpenMode.ForRead) as LinetypeTable;
                    foreach (ObjectId linetypeId in acLineTypeTbl)
                    {
                        using (LinetypeTableRecord linetypeRecord = acTrans.GetObject(linetypeId, OpenMode.ForRead) as LinetypeTableRecord)
                        {

                            // The comparison upper-cases both names, so "dashed" matches "DASHED".
                            if (linetypeRecord.Name.ToUpper() == lineTypeName.ToUpper())
                            {
                                linetypeObjId = linetypeRecord.ObjectId;
                                break;
                            }
                        }
                    }
                }

                return linetypeObjId;
            }
            catch
            {
                return linetypeObjId;
            }
        }
        /// <summary>
        /// Adds a point to model space on the given layer, with color and lineweight set to
        /// ByLayer, and returns the new point.
        /// </summary>
        public static DBPoint CreatePoint(Document Doc, string Lay, Point3d Pnt)
        {
            DBPoint ExPnt = null;
            try
            {
                // If a step fails, the transaction is not committed and null is returned.
                using (Transaction AcTrans = Doc.Database.TransactionManager.StartTransaction())
                {
                    BlockTable AcBlkTbl = (BlockTable)AcTrans.GetObject(Doc.Database.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord AcBlkTblRec = (BlockTableRecord)AcTrans.GetObject(AcBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    ExPnt = new DBPoint();
                    ExPnt.Position = Pnt;
                    ExPnt.Layer = Lay;
                    // Color index 256 combined with ColorMethod.ByLayer makes the point take its
                    // color from its layer.
                    ExPnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256);
                    ExPnt.LineWeight = LineWeight.ByLayer;
                    AcBlkTblRec.AppendEntity(ExPnt);
                    // Must follow AppendEntity so the transaction takes charge of the new object
                    // before the commit.
                    AcTrans.AddNewlyCreatedDBObject(ExPnt, true);
                    AcTrans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                ExPnt = null;
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ExPnt;
        }
        /// <summary>
        /// Takes the entity's extents, moves them into the current UCS, then pushes each corner 25
        /// units further outward along the diagonal before zooming. Example: extents (0,0)-(30,40)
        /// have a diagonal with cosine 0.6 and sine 0.8. The max corner becomes (45,60), the min
        /// corner becomes (-15,-20), and the view gets center (15,20), width 60 and height 80. The
        /// object must be an Entity, because the cast is unguarded and the method has no catch.
        /// </summary>
        public static void ZoomToEntity(DBObject obj, Document Doc)
        {
            if (obj != null)
            {
                Editor ed = Doc.Editor;
                Autodesk.AutoCAD.DatabaseServices.Entity ent = (Entity)obj;
                Extents3d ext = ent.GeometricExtents;
                ext.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                Point3d MinPoint = ext.MinPoint;
                Point3d MaxPoint = ext.MaxPoint;
                // These lines are never added to the database and serve only to supply the
                // diagonal's angle in each direction.
                Line line = new Line(MinPoint, MaxPoint);
                Point3d EndPoint = PolarPoints(MaxPoint, line.Angle, 25.0000);
                line = null;
                line = new Line(MaxPoint, MinPoint);
                Point3d StartPoint = PolarPoints(MinPoint, line.Angle, 25.0000);
                ZoomWin(ed, StartPoint, EndPoint);
            }
        }
        /// <summary>
        /// Sets the current view to the rectangle between the two points, ignoring Z. The center is
        /// the midpoint, and the width and height are the coordinate differences.
        /// </summary>
        public static void ZoomWin(Editor ed, Point3d min, Point3d max)
        {
            Point2d Pmin = new Point2d(min.X, min.Y);
            Point2d Pmax = new Point2d(max.X, max.Y);

            ViewTableRecord view = new ViewTableRecord();
            view.CenterPoint = Pmin + ((Pmax - Pmin) / 2.0);
            view.Height = Pmax.Y - Pmin.Y;
            view.Width = Pmax.X - Pmin.X;
            ed.SetCurrentView(view);
        }
        /// <summary>
        /// Opens the object read-only and returns it after the transaction commits. ObjectId.Null
        /// and any exception both give null.
        /// </summary>
        public static DBObject ObjectIdToDbObject(Document doc, ObjectId cObjectID)
        {
            //declare variables
            DBObject Obj = null;

            try
            {
                //check if null was passed
                if (cObjectID == ObjectId.Null)
                {
                    return null; //exit
                }

                //start transaction
                using (Transaction cTransAction = doc.TransactionManager.StartTransaction())
                {
                    //get dbObject
                    Obj = cTransAction.GetObject(cObjectID, OpenMode.ForRead);

                    //stop transaction
                    cTransAction.Commit();
                }
            }
            catch
            {
                // The element index was out of range, 
                // or the object is not a valid database object.
            }

            //return
            return Obj;
        }
        /// <summary>
        /// Locks the document before opening the object for write. An id that is already erased
        /// returns with no change, and other failures show a message tagged " - DelEnt".
        /// </summary>
        public static void DelEnt(ObjectId objID, Document Doc)
        {
            try
            {
                using (DocumentLock loc = Doc.LockDocument())
                {
                    if (objID.IsErased)
                    {
                        return;
                    }
                    using (Transaction tx = Doc.TransactionManager.StartTransaction())
                    {
                        DBObject obj = tx.GetObject(objID, OpenMode.ForWrite);
                        obj.Erase();
                        tx.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + " - DelEnt", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns the polyline's vertices in order with their Z, without the extra closing point
        /// GetCoordinates adds. Returns null on an exception.
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3dCollection GetPoints(Polyline Pln)
        {

            try
            {

                Point3dCollection Pnts = new Point3dCollection();
                for (int i = 0; i <= Pln.NumberOfVertices - 1; i++)
                {
                    Pnts.Add(Pln.GetPoint3dAt(i));
                }
                return Pnts;
            }
            catch (System.Exception Ex)
            {
                string msg = Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Converts degrees to radians after subtracting 360 once from values of 360 or more.
        /// Example: 380 becomes 20, about 0.349 radians, while 720 becomes 360, giving 2π. Negative
        /// angles are converted unchanged.
        /// </summary>
        public static double DtoR(double ang)
        {
            double dDeg = (ang >= 360) ? (ang - 360) : ang;

            return (dDeg != 0) ? ((dDeg * Math.PI) / 180) : 0;

        }

        /// <summary>
        /// Builds 19 points at radius BufVal around BasePnt, keeping its Z. The angles run 20°, 40°
        /// up to 380°, where 360 maps to 0 and 380 maps to 20. The last point therefore repeats the
        /// first, which DelDupPoints would remove.
        /// </summary>
        public static Point3dCollection GetCirBuffer(Point3d BasePnt, double BufVal)
        {
            int i = 1;
            Point3dCollection Pnts = new Point3dCollection();
            for (short x = 0; x <= 18; x++)
            {
                Point3d Pnt = PolarPoints(BasePnt, DtoR(i * 20), BufVal);
                Pnts.Add(Pnt);
                i += 1;
            }
            return Pnts;
        }

        /// <summary>
        /// Keeps the first point for each X and Y rounded to four decimals, preserving the input
        /// order. Z is ignored, so (1.00001,2,0) and (1.00004,2,5) share the key
        /// "1.0000-2.0000-0.0000" and the second is dropped. On an exception it shows a message and
        /// returns the points kept so far.
        /// </summary>
        public static Point3dCollection DelDupPoints(Point3dCollection Pnts)
        {
            Point3dCollection pnts = new Point3dCollection();
            try
            {
                List<string> Lst = new List<string>();
                foreach (Point3d pnt in Pnts)
                {
                    string Key = pnt.X.ToString("0.0000") + '-' + pnt.Y.ToString("0.0000") + '-' + "0.0000";
                    if (!Lst.Contains(Key))
                    {
                        Lst.Add(Key);
                        pnts.Add(pnt);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "DelDupPoints", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return pnts;
        }
    }

}
