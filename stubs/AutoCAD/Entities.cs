// Stand-in for the CAD host's managed API (DatabaseServices entities): only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Entities here keep their layer and linetype by name, and curves are built from straight or
    /// bulged segments, with a curve's parameter given by its segment position.
    /// </summary>
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
        LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15,
        LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35,
        LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
        LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120,
        LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight,
        BaseLeft, BaseCenter, BaseRight, BaseAlign, BottomAlign, MiddleAlign, TopAlign, BaseFit, BottomFit, MiddleFit,
        TopFit, BaseMid, BottomMid, MiddleMid, TopMid
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        internal static Extents3d Of(IEnumerable<Point3d> pts)
        {
            double x0 = double.MaxValue, y0 = x0, z0 = x0, x1 = double.MinValue, y1 = x1, z1 = x1;
            foreach (var p in pts)
            {
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            if (x0 > x1) throw new Runtime.Exception(ErrorStatus.NullExtents);
            return new Extents3d(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
        }

        // Box of the transformed corners.
        public void TransformBy(Matrix3d transform)
        {
            Point3d a = MinPoint, b = MaxPoint;
            var c = new List<Point3d>();
            for (int i = 0; i < 8; i++)
                c.Add(new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z).TransformBy(transform));
            this = Of(c);
        }
    }

    public abstract class Entity : DBObject
    {
        string layer = "0", linetype = "ByLayer";
        ObjectId layerId, linetypeId;
        Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        LineWeight lineWeight = LineWeight.ByLayer;
        bool visible = true;
        internal bool Highlighted;

        // Symbol table references are kept by name and resolved in the entity's database when asked.
        static ObjectId Lookup(Database db, Func<Database, ObjectId> table, string name)
        {
            var t = db == null || string.IsNullOrEmpty(name) ? null : table(db).Object as SymbolTable;
            return t != null && t.Has(name) ? t[name] : ObjectId.Null;
        }
        internal ObjectId Resolve(ref ObjectId id, Func<Database, ObjectId> table, string name)
        {
            if (id.IsNull || id.Object == null || id.Object.erased) id = Lookup(db, table, name);
            return id;
        }
        internal static string NameOf(ObjectId id) => (id.Object as SymbolTableRecord)?.Name;

        public string Layer
        {
            get => NameOf(Resolve(ref layerId, d => d.LayerTableId, layer)) ?? layer;
            set { Touch(); layer = value; layerId = ObjectId.Null; }
        }
        public ObjectId LinetypeId
        {
            get => Resolve(ref linetypeId, d => d.LinetypeTableId, linetype);
            set { Touch(); linetypeId = value; linetype = NameOf(value) ?? linetype; }
        }
        public Color Color { get => color; set { Touch(); color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256); } }
        public int ColorIndex
        {
            get => color.ColorIndex;
            set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
        }
        public LineWeight LineWeight { get => lineWeight; set { Touch(); lineWeight = value; } }
        public bool Visible { get => visible; set { Touch(); visible = value; } }

        /// <summary>
        /// Only sets a flag in this stub, while AutoCAD's Highlight shows the entity highlighted on
        /// screen.
        /// </summary>
        public void Highlight() => Highlighted = true;

        // Current layer, colour and linetype of the working database.
        public virtual void SetDatabaseDefaults()
        {
            var db = HostApplicationServices.WorkingDatabase;
            if (db == null) return;
            Touch();
            layerId = db.Clayer; layer = NameOf(layerId) ?? layer;
            Color = db.Cecolor;
            // Linetype and lineweight are reset to ByLayer here, while AutoCAD takes them from the
            // database's current linetype and lineweight settings.
            linetype = "ByLayer"; linetypeId = ObjectId.Null;
            LineWeight = LineWeight.ByLayer;
        }

        public virtual Extents3d GeometricExtents => Extents3d.Of(Outline().SelectMany(c => c));
        public abstract void TransformBy(Matrix3d transform);
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        /// <summary>
        /// Only the grip points are filled in; snapModes and geometryIds are left untouched here,
        /// while AutoCAD fills them as well.
        /// </summary>
        public void GetGripPoints(Point3dCollection gripPoints, IntegerCollection snapModes, IntegerCollection geometryIds)
        {
            foreach (var p in Grips()) gripPoints.Add(p);
        }

        internal abstract string DxfName { get; }
        internal abstract List<Point3d[]> Outline();
        internal abstract IEnumerable<Point3d> Grips();
        internal virtual bool IsClosedFlag => false;
        // A new, non-resident copy of the geometry only.
        internal abstract Entity NewCopy();
        internal Entity CopyEntity() => NewCopy().CopyPropsFrom(this);
        internal Entity CopyPropsFrom(Entity e)
        {
            layer = e.Layer; linetype = NameOf(e.LinetypeId) ?? e.linetype; color = e.color; LineWeight = e.LineWeight; Visible = e.Visible;
            return this;
        }

        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Layer", Layer);
            w.Set("Color", (int)color.ColorIndex);
            w.Set("Linetype", NameOf(LinetypeId) ?? linetype);
            w.Set("LineWeight", (int)LineWeight);
            w.Set("Visible", Visible ? 1 : 0);
        }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            layer = r.Get("Layer") ?? "0"; layerId = ObjectId.Null;
            linetype = r.Get("Linetype") ?? "ByLayer"; linetypeId = ObjectId.Null;
            color = Color.FromColorIndex(ColorMethod.ByAci, (short)r.Int("Color", 256));
            lineWeight = (LineWeight)r.Int("LineWeight", -1);
            visible = r.Int("Visible", 1) != 0;
        }

        // Encodes lists of numbers as "a,b,c;d,e,f" in one value.
        internal static string Rows(IEnumerable<double[]> rows) => string.Join(";", rows.Select(r => string.Join(",", r.Select(DrawingWriter.Num))));
        internal static IEnumerable<double[]> Rows(string s) =>
            string.IsNullOrEmpty(s) ? Enumerable.Empty<double[]>() : s.Split(';').Select(r => r.Split(',').Select(DrawingReader.Num).ToArray());
    }

    // One curve segment: a straight line, or an arc in the plane z = A.Z given by its bulge.
    internal struct Seg
    {
        public readonly Point3d A, B;
        public readonly double Bulge, Cx, Cy, R, A0, Th; // arc centre, radius, start angle, signed sweep

        public Seg(Point3d a, Point3d b, double bulge)
        {
            A = a; B = b; Bulge = bulge; Cx = Cy = R = A0 = Th = 0;
            double dx = b.X - a.X, dy = b.Y - a.Y, c = Math.Sqrt(dx * dx + dy * dy);
            if (bulge == 0 || c == 0) { Bulge = 0; return; }
            Th = 4 * Math.Atan(bulge);
            double k = 0.5 / Math.Tan(Th / 2); // centre offset from the chord midpoint along the left normal
            Cx = (a.X + b.X) / 2 - dy * k; Cy = (a.Y + b.Y) / 2 + dx * k;
            R = c / (2 * Math.Abs(Math.Sin(Th / 2)));
            A0 = Math.Atan2(a.Y - Cy, a.X - Cx);
        }

        public bool IsArc => Bulge != 0;
        public double Length => IsArc ? R * Math.Abs(Th) : A.DistanceTo(B);
        public CircularArc2d Arc => new CircularArc2d(new Point2d(Cx, Cy), R, A0, Th);
        double Z(double f) => A.Z + (B.Z - A.Z) * f;

        public Point3d At(double f)
        {
            if (f == 0) return A;
            if (f == 1) return B;
            if (!IsArc) return A + (B - A) * f;
            double t = A0 + Th * f;
            return new Point3d(Cx + R * Math.Cos(t), Cy + R * Math.Sin(t), Z(f));
        }

        // Fraction of the point nearest to p; a straight segment may run past its start/end when ext0/ext1.
        public double Nearest(Point3d p, bool ext0, bool ext1)
        {
            if (!IsArc)
            {
                var d = B - A; double l2 = d.DotProduct(d);
                double f = l2 == 0 ? 0 : (p - A).DotProduct(d) / l2;
                return !ext0 && f < 0 ? 0 : !ext1 && f > 1 ? 1 : f;
            }
            double s = Math.Abs(Th), a = Vector2d.Norm((Math.Atan2(p.Y - Cy, p.X - Cx) - A0) * Math.Sign(Th));
            return a <= s ? a / s : 2 * Math.PI - a < a - s ? 0 : 1;
        }

        public double SubBulge(double f0, double f1) => IsArc ? Math.Tan(Th * (f1 - f0) / 4) : 0;

        // End points plus the arc's extreme points on the axes.
        public IEnumerable<Point3d> ExtentPoints()
        {
            yield return A; yield return B;
            if (!IsArc) yield break;
            for (int k = 0; k < 4; k++)
            {
                double a = Vector2d.Norm((k * Math.PI / 2 - A0) * Math.Sign(Th));
                if (a < Math.Abs(Th)) yield return At(a / Math.Abs(Th));
            }
        }

        // Points after A up to B, arcs in steps of at most 2 degrees.
        public void SampleInto(List<Point3d> pts)
        {
            int n = IsArc ? Math.Max(2, (int)Math.Ceiling(Math.Abs(Th) / (Math.PI / 90))) : 1;
            for (int i = 1; i <= n; i++) pts.Add(At((double)i / n));
        }
    }

    // A vertex of a split piece: point, bulge of the following segment, source segment index.
    internal struct ChainVertex
    {
        public Point3d P; public double Bulge; public int Src;
        public ChainVertex(Point3d p, double bulge, int src) { P = p; Bulge = bulge; Src = src; }
    }

    public abstract class Curve : Entity
    {
        internal const double OnCurveTol = 1e-6;
        internal bool closed;

        // Vertices in WCS; segment i runs from vertex i to vertex i+1 (the last back to 0 when closed).
        internal abstract Point3d[] Pts { get; }
        internal virtual double BulgeAt(int i) => 0;
        // Parameter units per segment (a circle's parameter is its angle).
        internal virtual double ParamScale => 1;
        internal int SegCount { get { int n = Pts.Length; return n == 0 ? 0 : closed ? n : n - 1; } }
        internal Seg SegAt(int i, Point3d[] p) => new Seg(p[i], p[(i + 1) % p.Length], BulgeAt(i));
        internal Seg[] Segs() { var p = Pts; return Enumerable.Range(0, SegCount).Select(i => SegAt(i, p)).ToArray(); }
        static Runtime.Exception Invalid() => new Runtime.Exception(ErrorStatus.InvalidInput);

        public bool Closed => closed;
        public double StartParam => 0;
        public double EndParam => SegCount * ParamScale;
        public Point3d StartPoint { get { var p = Pts; if (p.Length == 0) throw Invalid(); return p[0]; } }
        // The last vertex, also for a closed polyline (whose parameter EndParam is back at the start).
        public virtual Point3d EndPoint { get { var p = Pts; if (p.Length == 0) throw Invalid(); return p[p.Length - 1]; } }
        internal double Len => Segs().Sum(s => s.Length);

        Point3d AtU(double u, Point3d[] p)
        {
            int n = SegCount;
            if (n == 0) return p[0];
            if (closed && u > n) u -= n;
            int i = Math.Max(0, Math.Min(n - 1, (int)Math.Floor(u)));
            return SegAt(i, p).At(u - i);
        }

        public Point3d GetPointAtParameter(double value)
        {
            var p = Pts; double u = value / ParamScale;
            if (p.Length == 0 || u < -1e-9 || u > SegCount + 1e-9) throw Invalid();
            return AtU(Math.Max(0, Math.Min(SegCount, u)), p);
        }

        // Segment index + fraction; vertices give whole numbers. Throws for a point off the curve.
        public double GetParameterAtPoint(Point3d point)
        {
            var p = Pts;
            for (int k = 0; k < p.Length; k++) if (p[k].DistanceTo(point) <= OnCurveTol) return k * ParamScale;
            double best = double.MaxValue, u = 0;
            for (int i = 0; i < SegCount; i++)
            {
                var s = SegAt(i, p); double f = s.Nearest(point, false, false), d = s.At(f).DistanceTo(point);
                if (d < best) { best = d; u = i + f; }
            }
            if (best > OnCurveTol) throw Invalid();
            return u * ParamScale;
        }

        public double GetDistanceAtParameter(double value)
        {
            double u = value / ParamScale;
            if (Pts.Length == 0 || u < -1e-9 || u > SegCount + 1e-9) throw Invalid();
            var segs = Segs(); double d = 0;
            for (int i = 0; i < segs.Length && u > i; i++) d += segs[i].Length * Math.Min(1, u - i);
            return d;
        }

        public Point3d GetPointAtDist(double value)
        {
            var segs = Segs();
            if (Pts.Length == 0 || value < -1e-9 || value > segs.Sum(s => s.Length) + 1e-9) throw Invalid();
            if (segs.Length == 0) return Pts[0];
            foreach (var s in segs)
            {
                if (value <= s.Length) return s.At(s.Length == 0 ? 0 : value / s.Length);
                value -= s.Length;
            }
            return segs[segs.Length - 1].B;
        }

        // Nearest point on the curve; with extend the open curve's first and last segments run on.
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            var p = Pts; int n = SegCount;
            if (p.Length == 0) throw Invalid();
            Point3d best = p[0];
            for (int i = 0; i < n; i++)
            {
                var s = SegAt(i, p);
                double f = s.Nearest(givenPoint, extend && !closed && i == 0, extend && !closed && i == n - 1);
                var q = s.At(f);
                if (q.DistanceTo(givenPoint) < best.DistanceTo(givenPoint)) best = q;
            }
            return best;
        }

        // Pieces between the split points, ordered from the start, as new non-resident curves.
        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            int n = SegCount;
            var us = new List<double>();
            foreach (var pt in points)
            {
                double u = GetParameterAtPoint(pt) / ParamScale;
                if (closed && u >= n - 1e-9) u = 0;
                if ((closed || (u > 1e-9 && u < n - 1e-9)) && !us.Any(x => Math.Abs(x - u) < 1e-9)) us.Add(u);
            }
            us.Sort();
            var res = new DBObjectCollection();
            if (closed && us.Count == 0) { res.Add(CopyEntity()); return res; }
            var bounds = closed ? us.Concat(new[] { us[0] + n }).ToList() : new[] { 0.0 }.Concat(us).Concat(new[] { (double)n }).ToList();
            for (int k = 0; k + 1 < bounds.Count; k++)
                res.Add(MakePiece(Chain(bounds[k], bounds[k + 1])).CopyPropsFrom(this));
            return res;
        }

        // The curve between segment positions u0 < u1 (u1 may pass the end of a closed curve).
        internal List<ChainVertex> Chain(double u0, double u1)
        {
            var p = Pts; int n = SegCount; var r = new List<ChainVertex>();
            for (double u = u0; u1 - u > 1e-12;)
            {
                int i = (int)Math.Floor(u + 1e-12); double next = Math.Min(i + 1, u1);
                var s = SegAt(i % n, p);
                r.Add(new ChainVertex(s.At(Math.Max(0, u - i)), s.SubBulge(Math.Max(0, u - i), next - i), i % n));
                u = next;
            }
            r.Add(new ChainVertex(AtU(u1, p), 0, n == 0 ? 0 : (int)Math.Min(n - 1, Math.Floor(u1 - 1e-12)) % n));
            return r;
        }
        internal abstract Curve MakePiece(List<ChainVertex> chain);

        public override Extents3d GeometricExtents =>
            Pts.Length == 1 ? Extents3d.Of(Pts) : Extents3d.Of(Segs().SelectMany(s => s.ExtentPoints()));
        internal override List<Point3d[]> Outline()
        {
            var p = Pts; if (p.Length == 0) return new List<Point3d[]>();
            var l = new List<Point3d> { p[0] };
            foreach (var s in Segs()) s.SampleInto(l);
            return new List<Point3d[]> { l.ToArray() };
        }
        internal override IEnumerable<Point3d> Grips() => Pts;
        internal override bool IsClosedFlag => closed;
    }
}
