/*
 * Zooms the active document's view so that a rectangle given by its lower-left and upper-right
 * corners fills the screen with a margin around it; any exception is caught and ignored, leaving
 * the view unchanged.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace GlobalFunction.HC
{
    public class GlobelUtility
    {
        public static void zoomwindow(Point3d lowerleft, Point3d upperright)
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                ViewTableRecord acView = new ViewTableRecord();

                // The margin adds a third of the span plus 4 units; for example, corners (0,0) and
                // (30,15) give a width of 30+2+10+2 = 44, a height of 15+2+5+2 = 24 and a centre
                // of (15, 7.5).
                acView.Width = Math.Abs(upperright.X - lowerleft.X) + 2 + ((upperright.X - lowerleft.X) / 3) + 2;
                acView.Height = Math.Abs(upperright.Y - lowerleft.Y) + 2 + ((upperright.Y - lowerleft.Y) / 3) + 2;
                acView.CenterPoint = new Point2d((lowerleft.X + (Math.Abs(upperright.X - lowerleft.X) / 2)), (lowerleft.Y + (Math.Abs(upperright.Y - lowerleft.Y) / 2)));
                ed.SetCurrentView(acView);
                acView.Dispose();
                GC.Collect();
            }
            catch (Exception)
            {


            }
        }
    }
}
