// Stand-in for the CAD host's managed API: namespaces the plug-in imports without using any of their members.
namespace Autodesk.AutoCAD.PlottingServices
{
    public static class PlotFactory { }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    public static class SpatialFilter { }
}
