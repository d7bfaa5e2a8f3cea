// Stand-in for the CAD host's managed API (EditorInput): command-line prompts, messages, views and the selection engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Prompts here read typed lines from the console host, and selections come from typed handles,
    /// so nothing is picked on screen; this PromptStatus lacks the Keyword, Modeless and Other
    /// values that AutoCAD's has.
    /// </summary>
    public enum PromptStatus { Error = -5001, Cancel = -5002, None = 5000, OK = 5100 }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptPointOptions : PromptOptions { public PromptPointOptions(string message) : base(message) { } }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AllowNone { get; set; }
    }

    public class KeywordCollection
    {
        internal readonly List<string> items = new List<string>();
        public void Add(string globalAndLocalName) => items.Add(globalAndLocalName);
        public string Default { get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
        public bool AllowDuplicates { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectionFilter
    {
        internal readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet
    {
        readonly List<SelectedObject> items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(i => new SelectedObject(i)).ToList(); }
        public int Count => items.Count;
        public SelectedObject this[int index] => items[index];
        public ObjectId[] GetObjectIds() => items.Select(o => o.ObjectId).ToArray();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Editor
    {
        readonly Document doc;
        List<ObjectId> implied = new List<ObjectId>();
        internal List<ObjectId> previous = new List<ObjectId>();   // the last selection made at a prompt, by SELECT or by ROTATE
        Point2d viewCenter = new Point2d(0, 0);
        double viewWidth = 100, viewHeight = 100;

        internal Editor(Document document) { doc = document; }

        public void WriteMessage(string message, params object[] parameter) =>
            Host.Write(parameter != null && parameter.Length > 0 ? string.Format(message, parameter) : message);

        /// <summary>
        /// Always the identity matrix in this stub, while AutoCAD returns the matrix of the current
        /// UCS, so UCS-to-WCS conversions pass points through unchanged.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem => Matrix3d.Identity;
        /// <summary>
        /// Regen and UpdateScreen do nothing in this stub, while AutoCAD regenerates and redraws
        /// the drawing; DrawVector and DrawVectors likewise draw nothing, where AutoCAD shows
        /// temporary vectors.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public void DrawVector(Point3d from, Point3d to, int color, bool drawHighlighted) { }
        public void DrawVectors(ResultBuffer rb, Matrix3d transform) { }
        public void SwitchToPaperSpace() => doc.Database.TileMode = false;

        /// <summary>
        /// The view returned here has only the stored centre, width and height set, while AutoCAD's
        /// current view also carries the view direction, target and twist.
        /// </summary>
        public ViewTableRecord GetCurrentView() => new ViewTableRecord { CenterPoint = viewCenter, Width = viewWidth, Height = viewHeight };

        public void SetCurrentView(ViewTableRecord value)
        {
            viewCenter = value.CenterPoint; viewWidth = value.Width; viewHeight = value.Height;
            // AutoCAD changes the view without printing anything; this stub stores the three
            // values and prints them.
            Host.Write(string.Format(CultureInfo.InvariantCulture, "\nView: centre ({0:0.####},{1:0.####}), width {2:0.####}, height {3:0.####}",
                viewCenter.X, viewCenter.Y, viewWidth, viewHeight));
        }

        // Zooms to the box around every entity of the current space.
        internal void ZoomExtents()
        {
            var pts = doc.Database.Entities(doc.Database.CurrentSpaceId).SelectMany(e => e.Outline()).SelectMany(c => c).ToList();
            if (pts.Count == 0) return;
            var x = Extents3d.Of(pts);
            Point3d a = x.MinPoint, b = x.MaxPoint;
            SetCurrentView(new ViewTableRecord { CenterPoint = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2), Width = b.X - a.X, Height = b.Y - a.Y });
        }

        // ---- prompts: the answer is the next input line; null from Host.Ask means Esc ----

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>
        /// Only a typed absolute x,y or x,y,z is accepted; AutoCAD also takes an on-screen pick and
        /// relative or polar input, which this stub rejects as an invalid point.
        /// </summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string s = Host.Ask(options.Message);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (s.Trim() == "") return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                if (TryPoint(s, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                Host.Write("\nInvalid point.");
            }
        }

        internal static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var parts = s.Split(',');
            var v = new double[3];
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        // Enter gives OK with an empty string, as the host does.
        public PromptResult GetString(PromptStringOptions options)
        {
            string s = Host.Ask(options.Message);
            if (s == null) return new PromptResult(PromptStatus.Cancel, null);
            if (!options.AllowSpaces) s = s.Trim().Split(' ')[0];
            return new PromptResult(PromptStatus.OK, s);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var kw = options.Keywords;
            string message = options.Message + " [" + string.Join("/", kw.items) + "]" + (kw.Default != null ? " <" + kw.Default + ">" : "") + ": ";
            while (true)
            {
                string s = Host.Ask(message);
                if (s == null) return new PromptResult(PromptStatus.Cancel, null);
                s = s.Trim();
                if (s == "") return kw.Default != null ? new PromptResult(PromptStatus.OK, kw.Default) : new PromptResult(PromptStatus.None, "");
                string k = kw.items.FirstOrDefault(x => x.StartsWith(s, StringComparison.OrdinalIgnoreCase));
                if (k != null) return new PromptResult(PromptStatus.OK, k);
                Host.Write("\nInvalid option keyword.");
            }
        }

        // ---- selections ----

        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        // The answer is a list of handles separated by spaces or commas.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            // Objects are chosen by typing hexadecimal handles, whereas AutoCAD lets the user pick
            // or window objects on screen.
            string s = Host.Ask(string.IsNullOrEmpty(options.MessageForAdding) ? "Select objects: " : options.MessageForAdding);
            if (s == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var found = ReadHandles(s);
            if (!options.AllowDuplicates) found = found.Distinct().ToList();
            var ids = found.Where(id => Matches((Entity)id.Object, filter)).ToList();
            if (found.Count > 0)
                Host.Write("\n" + found.Count + " found" + (found.Count > ids.Count ? ", " + (found.Count - ids.Count) + " filtered out" : ""));
            if (ids.Count > 0) previous = ids;
            return Result(ids);   // one answer is one pick or window: SingleOnly ends the prompt there, with all it found
        }

        internal List<ObjectId> ReadHandles(string s)
        {
            var ids = new List<ObjectId>();
            foreach (var h in s.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    var id = doc.Database.GetObjectId(false, new Handle(Convert.ToInt64(h, 16)), 0);
                    if (id.Object is Entity e && !e.erased) { ids.Add(id); continue; }
                }
                catch (System.Exception) { }
                Host.Write("\n*Invalid selection*: " + h);
            }
            return ids;
        }

        static PromptSelectionResult Result(IEnumerable<ObjectId> ids)
        {
            var list = ids.ToList();
            return list.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(list));
        }

        public PromptSelectionResult SelectImplied() => Result(implied.Where(id => id.Object != null && !id.IsErased));
        public void SetImpliedSelection(ObjectId[] selectedObjects) => implied = selectedObjects.ToList();
        internal void ClearImplied() => implied = new List<ObjectId>();

        public PromptSelectionResult SelectPrevious() => Result(previous.Where(id => id.Object != null && !id.IsErased));

        public PromptSelectionResult SelectLast()
        {
            var id = doc.Database.LastEntityId;
            return Result(id.Object != null && !id.IsErased ? new[] { id } : new ObjectId[0]);
        }

        // Every entity of the database (model space and every layout).
        public PromptSelectionResult SelectAll(SelectionFilter filter) =>
            Result(doc.Database.AllEntities().Where(e => Matches(e, filter)).Select(e => e.ObjectId));

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);

        /// <summary>
        /// AutoCAD's crossing and window selections only find objects visible in the current view;
        /// this stub ignores the view and tests every entity of the current space.
        /// </summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            double x0 = Math.Min(pt1.X, pt2.X), x1 = Math.Max(pt1.X, pt2.X), y0 = Math.Min(pt1.Y, pt2.Y), y1 = Math.Max(pt1.Y, pt2.Y);
            return Spatial(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0) }, filter, false);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) => Spatial(Polygon(polygon), filter, false);
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter) => Spatial(Polygon(polygon), filter, true);

        static Point3d[] Polygon(Point3dCollection points)
        {
            var list = new List<Point3d>();
            foreach (Point3d p in points) if (list.Count == 0 || list[list.Count - 1] != p) list.Add(p);
            if (list.Count > 1 && list[0] == list[list.Count - 1]) list.RemoveAt(list.Count - 1);
            return list.ToArray();
        }

        // Entities of the current space whose outline crosses (or, for a window, lies inside) the polygon.
        PromptSelectionResult Spatial(Point3d[] poly, SelectionFilter filter, bool window)
        {
            if (poly.Length == 0) return Result(new ObjectId[0]);
            var db = doc.Database;
            return Result(db.Entities(db.CurrentSpaceId).Where(e => Matches(e, filter)).Where(e =>
            {
                var chains = e.Outline().Where(c => c.Length > 0).ToList();
                if (chains.Count == 0) return false;
                var segs = chains.SelectMany(c => c.Zip(c.Skip(1), (a, b) => new[] { a, b })).ToList();
                var edges = poly.Select((p, i) => new[] { p, poly[(i + 1) % poly.Length] }).ToList();
                if (window)
                    return chains.All(c => c.All(p => InPolygon(p, poly))) && !segs.Any(s => edges.Any(g => Proper(s[0], s[1], g[0], g[1])));
                return chains.Any(c => c.Any(p => InPolygon(p, poly))) || segs.Any(s => edges.Any(g => Touch(s[0], s[1], g[0], g[1])))
                    || e.DxfName.EndsWith("TEXT") && chains.Any(c => c.Length > 2 && poly.Any(q => InPolygon(q, c)));   // a text is picked anywhere in its box
            }).Select(e => e.ObjectId));
        }

        const double Tol = 1e-6;

        static bool InPolygon(Point3d p, Point3d[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Point3d a = poly[i], b = poly[j];
                if (SegDist(p, a, b) <= Tol) return true;
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        static double SegDist(Point3d p, Point3d a, Point3d b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, l = dx * dx + dy * dy;
            double t = l == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / l));
            double ex = p.X - a.X - t * dx, ey = p.Y - a.Y - t * dy;
            return Math.Sqrt(ex * ex + ey * ey);
        }

        static double Cross(Point3d o, Point3d a, Point3d b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        static bool Proper(Point3d a, Point3d b, Point3d c, Point3d d) => Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;
        static bool Touch(Point3d a, Point3d b, Point3d c, Point3d d) =>
            Proper(a, b, c, d) || SegDist(c, a, b) <= Tol || SegDist(d, a, b) <= Tol || SegDist(a, c, d) <= Tol || SegDist(b, c, d) <= Tol;

        // ---- filters: -4 groups (<or <and <not <xor), 0 = DXF name, 8 = layer, 70 = polyline flags ----

        internal static bool Matches(Entity e, SelectionFilter filter)
        {
            var f = filter?.values;
            if (f == null || f.Length == 0) return true;
            int i = 0;
            return Group(e, f, ref i, "and");
        }

        static bool Group(Entity e, TypedValue[] f, ref int i, string op)
        {
            var r = new List<bool>();
            while (i < f.Length)
            {
                var tv = f[i++];
                if (tv.TypeCode != -4) { r.Add(Test(e, tv)); continue; }
                string s = Convert.ToString(tv.Value).Trim().ToLowerInvariant();
                if (s.StartsWith("<")) r.Add(Group(e, f, ref i, s.Substring(1)));
                else if (s.EndsWith(">")) break;
            }
            switch (op)
            {
                case "or": return r.Any(x => x);
                case "not": return !r.All(x => x);
                case "xor": return r.Count(x => x) == 1;
                default: return r.All(x => x);
            }
        }

        /// <summary>
        /// Only group codes 0, 8 and 70 are tested, and any other code fails, whereas AutoCAD
        /// honours filters on many more properties.
        /// </summary>
        static bool Test(Entity e, TypedValue tv)
        {
            switch (tv.TypeCode)
            {
                case 0: return WcMatch(e.DxfName, Convert.ToString(tv.Value));
                case 8: return WcMatch(e.Layer, Convert.ToString(tv.Value));
                case 70:
                    if (e.DxfName != "LWPOLYLINE" && e.DxfName != "POLYLINE") return false;
                    return ((e.IsClosedFlag ? 1 : 0) | (e is Polyline3d ? 8 : 0)) == Convert.ToInt32(tv.Value);
                default: return false;
            }
        }

        // The host's wildcard match: case-insensitive, comma lists, ~ negation, * ? # @ . [...] and ` escape.
        internal static bool WcMatch(string s, string pattern)
        {
            if (s == null || pattern == null) return false;
            var alts = new List<KeyValuePair<string, bool>>();
            var sb = new StringBuilder();
            bool neg = false, start = true, inClass = false;
            for (int i = 0; i <= pattern.Length; i++)
            {
                if (i == pattern.Length || (pattern[i] == ',' && !inClass))
                {
                    alts.Add(new KeyValuePair<string, bool>(sb.ToString(), neg));
                    sb.Clear(); neg = false; start = true;
                    continue;
                }
                char c = pattern[i];
                if (start && c == '~') { neg = true; start = false; continue; }
                start = false;
                if (inClass)
                {
                    if (c == ']') inClass = false;
                    sb.Append(c == ']' ? "]" : c == '~' && pattern[i - 1] == '[' ? "^" : c == '-' ? "-" : Regex.Escape(c.ToString()));
                    continue;
                }
                switch (c)
                {
                    case '`': if (i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString())); break;
                    case '*': sb.Append(".*"); break;
                    case '?': sb.Append('.'); break;
                    case '#': sb.Append("[0-9]"); break;
                    case '@': sb.Append("[A-Za-z]"); break;
                    case '.': sb.Append("[^A-Za-z0-9]"); break;
                    case '[': sb.Append('['); inClass = true; break;
                    default: sb.Append(Regex.Escape(c.ToString())); break;
                }
            }
            if (inClass) return false;
            return alts.Any(a => Regex.IsMatch(s, "^(?:" + a.Key + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) != a.Value);
        }
    }
}
