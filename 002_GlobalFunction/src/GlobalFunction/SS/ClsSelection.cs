/*
 * Collects object ids from the active drawing that lie on a given layer, optionally narrowed to
 * one entity type, either across the whole drawing or relative to a polygon. Each method builds a
 * selection filter from a layer entry and, when the type string is not empty, an entity type
 * entry. It then runs one Editor selection and copies the selected ids into a new list. The
 * polygon variants first replace the vertex collection with the result of FN_Globle.DelDupPoints.
 * A selection that finds nothing or is not OK yields an empty list, while an exception yields
 * null, so callers must handle both.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace GlobalFunction.SS
{
    public class ClsSelection
    {       
        /// <summary>
        /// Selects without prompting the user, from the whole drawing rather than the visible area,
        /// so no view setup is needed before calling.
        /// </summary>
        public static List<ObjectId> GetDrawingSel(string Lay,string ShapeType)
        {            
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                List<ObjectId> objlist = new List<ObjectId>();
                TypedValue[] filterlist=null;
                // An empty ShapeType means any entity type on the layer is accepted; only the
                // layer entry goes into the filter.
                if (ShapeType != string.Empty)
                {
                    filterlist = new TypedValue[2];
                    // AutoCAD matches group code 8 against layer names and accepts wildcard
                    // patterns, so Lay may match several layers.
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                    // Group code 0 holds the entity type name, for example "LINE" or "LWPOLYLINE";
                    // a comma-separated list matches any of the listed types.
                    filterlist[1] = new TypedValue((int)DxfCode.Start, ShapeType);
                }
                else
                {
                    filterlist = new TypedValue[1];
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                }
                SelectionFilter filter = new SelectionFilter(filterlist);
                PromptSelectionResult res = ed.SelectAll(filter);
                // When nothing matches, SelectAll returns a non-OK status, so the method returns
                // the empty list created above.
                if (res.Status == PromptStatus.OK)
                {
                    SelectionSet master_set = res.Value;
                    foreach (SelectedObject so in master_set)
                    {                        
                        objlist.Add(so.ObjectId);
                    }
                }
                return objlist;
            }
            catch (System.Exception ex)
            {
                string msg=ex.Message;
                // Null rather than an empty list tells the caller that the selection itself threw,
                // as opposed to finding nothing.
                return null;
                
                
            }
        }
        /// <summary>
        /// Collects objects on Lay that lie inside the polygon or cross its edge, limited to
        /// entity type ShapeType unless ShapeType is empty.
        /// </summary>
        public static List<ObjectId> GetDrawingSel_CP(string Lay, string ShapeType,Point3dCollection Pntlist)
        {
            try
            {
                // The parameter is reassigned, so the polygon sent to the editor is the collection
                // returned by DelDupPoints, not the caller's original one.
                Pntlist = FN_Globle.DelDupPoints(Pntlist);
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                List<ObjectId> objlist = new List<ObjectId>();                
                TypedValue[] filterlist = null;
                if (ShapeType != "")
                {
                    filterlist = new TypedValue[2];
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                    filterlist[1] = new TypedValue((int)DxfCode.Start, ShapeType);
                }
                else
                {
                    filterlist = new TypedValue[1];
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                }
                SelectionFilter filter = new SelectionFilter(filterlist);
                // Like an interactive crossing-polygon pick, this considers what is shown in the
                // current view, so the polygon should lie on screen, which zoomwindow can arrange.
                PromptSelectionResult res = ed.SelectCrossingPolygon(Pntlist,filter);
                if (res.Status == PromptStatus.OK)
                {
                    SelectionSet master_set = res.Value;
                    foreach (SelectedObject so in master_set)
                    {
                        objlist.Add(so.ObjectId);
                    }
                }
                return objlist;
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                return null;


            }
        }
        /// <summary>
        /// Collects objects on Lay that lie entirely inside the polygon, limited to entity type
        /// ShapeType unless ShapeType is empty; objects that only cross the edge are left out.
        /// </summary>
        public static List<ObjectId> GetDrawingSel_WP(string Lay, string ShapeType, Point3dCollection Pntlist)
        {
            try
            {
                Pntlist = FN_Globle.DelDupPoints(Pntlist);
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                List<ObjectId> objlist = new List<ObjectId>();
                TypedValue[] filterlist = null;
                if (ShapeType != "")
                {
                    filterlist = new TypedValue[2];
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                    filterlist[1] = new TypedValue((int)DxfCode.Start, ShapeType);
                }
                else
                {
                    filterlist = new TypedValue[1];
                    filterlist[0] = new TypedValue((int)DxfCode.LayerName, Lay);
                }
                SelectionFilter filter = new SelectionFilter(filterlist);
                // A window polygon works on the current view like the crossing variant, so objects
                // outside the displayed area are not found.
                PromptSelectionResult res = ed.SelectWindowPolygon(Pntlist, filter);
                if (res.Status == PromptStatus.OK)
                {
                    SelectionSet master_set = res.Value;
                    foreach (SelectedObject so in master_set)
                    {
                        objlist.Add(so.ObjectId);
                    }
                }
                return objlist;
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                return null;


            }
        }
    }
}
