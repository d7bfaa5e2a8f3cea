// Stand-in for the CAD host's managed API (DatabaseServices points, texts, block references, MPolygon loops): only the members this plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBPoint : Entity
    {
        public Point3d Position { get; set; }
        public override void TransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);
        internal override Entity NewCopy() => new DBPoint { Position = Position };
        internal override string DxfName => "POINT";
        internal override string ClassName => "AcDbPoint";
        internal override List<Point3d[]> Outline() => new List<Point3d[]> { new[] { Position } };
        internal override IEnumerable<Point3d> Grips() { yield return Position; }
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Position", Position); }
        internal override void Load(DrawingReader r) { base.Load(r); Position = r.Point("Position"); }
    }

    public class DBText : Entity
    {
        string style = "Standard";
        ObjectId styleId;
        public Point3d Position { get; set; }
        // Used as the location when Justify is not BaseLeft.
        public Point3d AlignmentPoint { get; set; }
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
        public double Height { get; set; } = 0.2;
        public string TextString { get; set; } = "";
        public ObjectId TextStyleId
        {
            get => Resolve(ref styleId, d => d.TextStyleTableId, style);
            set { styleId = value; style = NameOf(value) ?? style; }
        }

        public override void SetDatabaseDefaults()
        {
            base.SetDatabaseDefaults();
            var db = HostApplicationServices.WorkingDatabase;
            if (db != null) TextStyleId = db.Textstyle;
        }

        // Text box: 0.8 * Height per character wide, Height tall, placed by the justification.
        internal static Point3d[] Box(Point3d at, double w, double h, string j)
        {
            double x = at.X - (j.EndsWith("Right") ? w : j.EndsWith("Left") ? 0 : w / 2);
            double y = at.Y - (j.StartsWith("Top") ? h : j.StartsWith("Middle") ? h / 2 : 0);
            return new[] { new Point3d(x, y, at.Z), new Point3d(x + w, y, at.Z), new Point3d(x + w, y + h, at.Z), new Point3d(x, y + h, at.Z), new Point3d(x, y, at.Z) };
        }
        internal override List<Point3d[]> Outline()
        {
            var at = Justify == AttachmentPoint.BaseLeft ? Position : AlignmentPoint;
            return new List<Point3d[]> { Box(at, 0.8 * Height * TextString.Length, Height, Justify.ToString()) };
        }
        internal override IEnumerable<Point3d> Grips() { yield return Position; }
        /// <summary>
        /// Any rotation in the matrix only moves the two points, so the text keeps its orientation,
        /// whereas AutoCAD also turns the text's Rotation. The height takes the scale of the Y
        /// axis.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            Height *= new Vector3d(0, 1, 0).TransformBy(transform).Length;
            Position = Position.TransformBy(transform);
            AlignmentPoint = AlignmentPoint.TransformBy(transform);
        }
        internal override Entity NewCopy() =>
            new DBText { Position = Position, AlignmentPoint = AlignmentPoint, Justify = Justify, Height = Height, TextString = TextString, style = style };
        internal override string DxfName => "TEXT";
        internal override string ClassName => "AcDbText";
        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Text", TextString); w.Set("Height", Height); w.Set("Position", Position);
            w.Set("Alignment", AlignmentPoint); w.Set("Justify", Justify.ToString()); w.Set("Style", NameOf(TextStyleId) ?? style);
        }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            TextString = r.Get("Text") ?? ""; Height = r.Double("Height", 0.2); Position = r.Point("Position");
            AlignmentPoint = r.Point("Alignment");
            Justify = Enum.TryParse(r.Get("Justify"), out AttachmentPoint j) ? j : AttachmentPoint.BaseLeft;
            style = r.Get("Style") ?? "Standard"; styleId = ObjectId.Null;
        }
    }

    // Multiline text attached at its top left corner; lines are separated by "\P".
    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        // The contents as plain text, one line per "\P".
        public string Text => Contents.Replace("\\P", "\r\n");
        public double TextHeight { get; set; } = 0.2;
        public double Width { get; set; }

        internal override List<Point3d[]> Outline()
        {
            var lines = Contents.Split(new[] { "\\P", "\n" }, StringSplitOptions.None);
            double w = Width > 0 ? Width : 0.8 * TextHeight * lines.Max(l => l.Length);
            return new List<Point3d[]> { DBText.Box(Location, w, TextHeight * lines.Length, "TopLeft") };
        }
        internal override IEnumerable<Point3d> Grips() { yield return Location; }
        public override void TransformBy(Matrix3d transform)
        {
            double s = new Vector3d(0, 1, 0).TransformBy(transform).Length;
            TextHeight *= s; Width *= s; Location = Location.TransformBy(transform);
        }
        internal override Entity NewCopy() => new MText { Location = Location, Contents = Contents, TextHeight = TextHeight, Width = Width };
        internal override string DxfName => "MTEXT";
        internal override string ClassName => "AcDbMText";
        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Location", Location); w.Set("Text", Contents); w.Set("Height", TextHeight); w.Set("Width", Width);
        }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            Location = r.Point("Location"); Contents = r.Get("Text") ?? ""; TextHeight = r.Double("Height", 0.2); Width = r.Double("Width");
        }
    }

    // Insert of a block definition at Position, rotated about Z by Rotation (the definition's base point is its origin).
    public class BlockReference : Entity
    {
        string block = "";
        ObjectId blockId;
        double rotation;
        internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; blockId = blockTableRecord; block = NameOf(blockTableRecord) ?? ""; }
        public Point3d Position { get; set; }
        // Radians, kept in [0, 2pi).
        public double Rotation { get => rotation; set { Touch(); rotation = Vector2d.Norm(value); } }
        public ObjectId BlockTableRecord => Resolve(ref blockId, d => d.BlockTableId, block);
        public string Name => NameOf(BlockTableRecord) ?? block;

        internal Matrix3d BlockTransform =>
            Matrix3d.Displacement(Position - Point3d.Origin) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin);

        // Transformed non-resident copies of the definition's entities.
        internal List<Entity> Exploded()
        {
            var r = new List<Entity>();
            if (!(BlockTableRecord.Object is BlockTableRecord btr)) return r;
            var m = BlockTransform;
            foreach (ObjectId id in btr)
            {
                if (!(id.Object is Entity e) || e.erased) continue;
                var c = e.CopyEntity();
                c.TransformBy(m);
                r.Add(c);
            }
            return r;
        }
        public override void Explode(DBObjectCollection entitySet) { foreach (var e in Exploded()) entitySet.Add(e); }
        public override Extents3d GeometricExtents
        {
            get
            {
                var pts = new List<Point3d>();
                foreach (var e in Exploded())
                    try { var x = e.GeometricExtents; pts.Add(x.MinPoint); pts.Add(x.MaxPoint); } catch (Runtime.Exception) { }
                return Extents3d.Of(pts.Count > 0 ? pts : new List<Point3d> { Position });
            }
        }
        internal override List<Point3d[]> Outline()
        {
            var l = Exploded().SelectMany(e => e.Outline()).ToList();
            return l.Count > 0 ? l : new List<Point3d[]> { new[] { Position } };
        }
        internal override IEnumerable<Point3d> Grips() { yield return Position; }
        /// <summary>
        /// Only the insertion point and the direction of the X axis follow the matrix, so any scale
        /// in it is dropped, whereas AutoCAD carries the scale into the reference's ScaleFactors.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            var x = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0).TransformBy(transform);
            Position = Position.TransformBy(transform);
            Rotation = Math.Atan2(x.Y, x.X);
        }
        internal override Entity NewCopy() => new BlockReference { Position = Position, rotation = rotation, block = Name, blockId = BlockTableRecord };
        internal override string DxfName => "INSERT";
        internal override string ClassName => "AcDbBlockReference";
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Position", Position); w.Set("Rotation", rotation); w.Set("Block", Name); }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            Position = r.Point("Position"); rotation = Vector2d.Norm(r.Double("Rotation")); block = r.Get("Block") ?? ""; blockId = ObjectId.Null;
        }
    }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }
        public Point2d Vertex { get; }
        public double Bulge { get; }
    }

    public class MPolygonCrossing
    {
        internal MPolygonCrossing(Point2d p) { CrossingPoint = p; }
        public Point2d CrossingPoint { get; }
    }

    public class MPolygonCrossingCollection
    {
        internal readonly List<MPolygonCrossing> Items = new List<MPolygonCrossing>();
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    // A closed loop of bulge vertices (the last vertex joins the first).
    public class MPolygonLoop
    {
        readonly List<BulgeVertex> v = new List<BulgeVertex>();
        public void Add(BulgeVertex vertex) => v.Add(vertex);

        // Every point where two edges of the loop cross or touch, apart from the vertex two neighbouring edges share.
        public MPolygonCrossingCollection LoopCrossesItself(MPolygonLoop loop, double tolerance, bool excludeCoincident)
        {
            double eps = Math.Max(tolerance, 1e-9);
            var pts = new List<BulgeVertex>();
            for (int i = 0; i < loop.v.Count; i++)   // drop the start of zero-length edges
                if (loop.v[i].Vertex.GetDistanceTo(loop.v[(i + 1) % loop.v.Count].Vertex) > eps) pts.Add(loop.v[i]);
            int n = pts.Count;
            var e = Enumerable.Range(0, n).Select(i => new Seg(P3(pts[i].Vertex), P3(pts[(i + 1) % n].Vertex), pts[i].Bulge)).ToArray();
            var res = new MPolygonCrossingCollection();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                    foreach (var p in Intersect(e[i], e[j], eps))
                    {
                        if (j == i + 1 && p.DistanceTo(e[i].B) <= eps) continue;   // shared vertex of neighbours
                        if (i == 0 && j == n - 1 && p.DistanceTo(e[i].A) <= eps) continue;
                        if (!res.Items.Any(c => c.CrossingPoint.GetDistanceTo(new Point2d(p.X, p.Y)) <= eps))
                            res.Items.Add(new MPolygonCrossing(new Point2d(p.X, p.Y)));
                    }
            return res;
        }

        static Point3d P3(Point2d p) => new Point3d(p.X, p.Y, 0);

        // Points common to two segments (straight or arc), in the XY plane.
        static IEnumerable<Point3d> Intersect(Seg a, Seg b, double eps)
        {
            if (a.IsArc && !b.IsArc) { var t = a; a = b; b = t; }
            var cand = new List<Point3d>();
            if (!a.IsArc && !b.IsArc)
            {
                Vector3d r = a.B - a.A, s = b.B - b.A, q = b.A - a.A;
                double d = r.X * s.Y - r.Y * s.X;
                if (Math.Abs(d) > 1e-12 * r.Length * s.Length)
                    cand.Add(a.At((q.X * s.Y - q.Y * s.X) / d));
                else if (Math.Abs(q.X * r.Y - q.Y * r.X) <= eps * r.Length)   // collinear overlap: its end points
                    cand.AddRange(new[] { a.A, a.B, b.A, b.B });
            }
            else if (!a.IsArc)
            {
                // Line A + t(B-A) against the circle of b.
                double dx = a.B.X - a.A.X, dy = a.B.Y - a.A.Y, fx = a.A.X - b.Cx, fy = a.A.Y - b.Cy;
                double qa = dx * dx + dy * dy, qb = 2 * (fx * dx + fy * dy), qc = fx * fx + fy * fy - b.R * b.R, disc = qb * qb - 4 * qa * qc;
                if (disc >= -eps * qa)
                {
                    double sq = Math.Sqrt(Math.Max(0, disc));
                    foreach (var t in new[] { (-qb - sq) / (2 * qa), (-qb + sq) / (2 * qa) }) cand.Add(a.At(t));
                }
            }
            else
            {
                double dx = b.Cx - a.Cx, dy = b.Cy - a.Cy, d = Math.Sqrt(dx * dx + dy * dy);
                if (d > eps && d <= a.R + b.R + eps && d >= Math.Abs(a.R - b.R) - eps)
                {
                    double x = (d * d + a.R * a.R - b.R * b.R) / (2 * d), h = Math.Sqrt(Math.Max(0, a.R * a.R - x * x));
                    double mx = a.Cx + dx * x / d, my = a.Cy + dy * x / d;
                    cand.Add(new Point3d(mx - dy * h / d, my + dx * h / d, 0));
                    cand.Add(new Point3d(mx + dy * h / d, my - dx * h / d, 0));
                }
            }
            foreach (var p in cand)
                if (OnSeg(a, p, eps) && OnSeg(b, p, eps)) yield return p;
        }

        static bool OnSeg(Seg s, Point3d p, double eps) => s.At(s.Nearest(p, false, false)).DistanceTo(p) <= eps * 10;
    }
}
