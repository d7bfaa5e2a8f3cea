// Stand-in for the CAD host's managed API (Internal): only the members this plug-in calls.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        // Makes the objects the pick-first selection of the active drawing.
        public static void SelectObjects(ObjectId[] ids) =>
            ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.SetImpliedSelection(ids);

        public static void SetFocusToDwgView() { }
    }
}
