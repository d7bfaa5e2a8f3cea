// Stand-in for the CAD host's managed API (DatabaseServices curves): only the members this plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Line : Curve
    {
        Point3d start, end;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        internal override Point3d[] Pts => new[] { start, end };
        // Angle of End-Start in the XY plane, in [0, 2pi).
        public double Angle => new Vector2d(end.X - start.X, end.Y - start.Y).Angle;
        public double Length => start.DistanceTo(end);

        public override void TransformBy(Matrix3d transform) { start = start.TransformBy(transform); end = end.TransformBy(transform); }
        internal override Curve MakePiece(List<ChainVertex> c) => new Line(c[0].P, c[c.Count - 1].P);
        internal override Entity NewCopy() => new Line(start, end);
        internal override string DxfName => "LINE";
        internal override string ClassName => "AcDbLine";
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Start", start); w.Set("End", end); }
        internal override void Load(DrawingReader r) { base.Load(r); start = r.Point("Start"); end = r.Point("End"); }
    }

    // Lightweight polyline: 2D vertices (OCS = WCS here) at one elevation, with bulges and widths.
    public class Polyline : Curve
    {
        internal sealed class Vx { public Point2d P; public double Bulge, W0, W1; }
        List<Vx> v = new List<Vx>();

        public Polyline() { }
        public Polyline(int vertices) { v.Capacity = Math.Max(0, vertices); }

        internal override Point3d[] Pts => v.Select(x => new Point3d(x.P.X, x.P.Y, Elevation)).ToArray();
        internal override double BulgeAt(int i) => v[i].Bulge;
        Vx At(int i) { if (i < 0 || i >= v.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex); return v[i]; }

        public new bool Closed { get => closed; set { Touch(); closed = value; } }
        public double Elevation { get; set; }
        public int NumberOfVertices => v.Count;
        public double Length => Len;
        public bool HasBulges => v.Any(x => x.Bulge != 0);

        // Inserts before index; later vertices shift up.
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > v.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            Touch();
            v.Insert(index, new Vx { P = pt, Bulge = bulge, W0 = startWidth, W1 = endWidth });
        }
        public Point2d GetPoint2dAt(int index) => At(index).P;
        public Point3d GetPoint3dAt(int index) => new Point3d(At(index).P.X, v[index].P.Y, Elevation);
        public double GetBulgeAt(int index) => At(index).Bulge;
        public void SetBulgeAt(int index, double bulge) { At(index); Touch(); v[index].Bulge = bulge; }

        // Throws when the segment widths differ.
        public double ConstantWidth
        {
            get
            {
                if (v.Count == 0) return 0;
                double w = v[0].W0;
                if (v.Any(x => x.W0 != w || x.W1 != w)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                return w;
            }
            set { Touch(); foreach (var x in v) x.W0 = x.W1 = value; }
        }

        Seg Segment(int index)
        {
            At(index);
            if (index >= SegCount) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return SegAt(index, Pts);
        }
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            var s = Segment(index);
            if (!s.IsArc) throw new Runtime.Exception(ErrorStatus.NotApplicable);
            return s.Arc;
        }
        public LineSegment2d GetLineSegment2dAt(int index)
        {
            var s = Segment(index);
            if (s.IsArc) throw new Runtime.Exception(ErrorStatus.NotApplicable);
            return new LineSegment2d(new Point2d(s.A.X, s.A.Y), new Point2d(s.B.X, s.B.Y));
        }

        /// <summary>
        /// Vertex widths keep their values under any scale here, whereas AutoCAD scales a
        /// polyline's widths along with its geometry.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = transform[0, 0] * transform[1, 1] - transform[0, 1] * transform[1, 0] < 0;
            var p = Pts.Select(x => x.TransformBy(transform)).ToArray();
            for (int i = 0; i < v.Count; i++) { v[i].P = new Point2d(p[i].X, p[i].Y); if (mirror) v[i].Bulge = -v[i].Bulge; }
            if (p.Length > 0) Elevation = p[0].Z;
        }

        internal override Curve MakePiece(List<ChainVertex> c)
        {
            var pl = new Polyline { Elevation = Elevation };
            foreach (var x in c) pl.v.Add(new Vx { P = new Point2d(x.P.X, x.P.Y), Bulge = x.Bulge, W0 = v[x.Src].W0, W1 = v[x.Src].W1 });
            return pl;
        }
        internal override Entity NewCopy() =>
            new Polyline { closed = closed, Elevation = Elevation, v = v.Select(x => new Vx { P = x.P, Bulge = x.Bulge, W0 = x.W0, W1 = x.W1 }).ToList() };
        internal override string DxfName => "LWPOLYLINE";
        internal override string ClassName => "AcDbPolyline";
        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Closed", closed ? 1 : 0);
            w.Set("Elevation", Elevation);
            w.Set("Vertices", Rows(v.Select(x => new[] { x.P.X, x.P.Y, x.Bulge, x.W0, x.W1 })));
        }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            closed = r.Int("Closed") != 0;
            Elevation = r.Double("Elevation");
            v = Rows(r.Get("Vertices")).Select(a => new Vx { P = new Point2d(a[0], a[1]), Bulge = a[2], W0 = a[3], W1 = a[4] }).ToList();
        }
    }

    // Old-style 3D polyline: straight segments between 3D vertices.
    public class Polyline3d : Curve
    {
        List<Point3d> v = new List<Point3d>();
        internal override Point3d[] Pts => v.ToArray();

        public override void TransformBy(Matrix3d transform) { v = v.Select(p => p.TransformBy(transform)).ToList(); }
        internal override Curve MakePiece(List<ChainVertex> c) => new Polyline3d { v = c.Select(x => x.P).ToList() };
        internal override Entity NewCopy() => new Polyline3d { closed = closed, v = v.ToList() };
        internal override string DxfName => "POLYLINE";
        internal override string ClassName => "AcDb3dPolyline";
        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Closed", closed ? 1 : 0);
            w.Set("Vertices", Rows(v.Select(p => new[] { p.X, p.Y, p.Z })));
        }
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            closed = r.Int("Closed") != 0;
            v = Rows(r.Get("Vertices")).Select(a => new Point3d(a[0], a[1], a[2])).ToList();
        }
    }

    // Old-style 2D polyline; its vertices are Vertex2d objects owned by the polyline.
    public class Polyline2d : Curve
    {
        internal List<Vertex2d> Vertices = new List<Vertex2d>();
        internal override Point3d[] Pts => Vertices.Select(x => x.Position).ToArray();
        internal override double BulgeAt(int i) => Vertices[i].Bulge;
        public double Length => Len;

        // Ids of the vertex objects, in order.
        public IEnumerator GetEnumerator() { RegisterVertices(); return Vertices.Select(x => x.ObjectId).ToList().GetEnumerator(); }
        internal void RegisterVertices()
        {
            if (db == null) return;
            foreach (var x in Vertices) if (x.ObjectId.IsNull) db.AddSubObject(x, ObjectId);
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool mirror = transform[0, 0] * transform[1, 1] - transform[0, 1] * transform[1, 0] < 0;
            foreach (var x in Vertices) { x.TransformBy(transform); if (mirror) x.Bulge = -x.Bulge; }
        }
        static Polyline2d Of(IEnumerable<Vertex2d> vs, bool closed) => new Polyline2d { closed = closed, Vertices = vs.ToList() };
        internal override Curve MakePiece(List<ChainVertex> c) => Of(c.Select(x => new Vertex2d { Position = x.P, Bulge = x.Bulge }), false);
        internal override Entity NewCopy() => Of(Vertices.Select(x => new Vertex2d { Position = x.Position, Bulge = x.Bulge }), closed);
        internal override string DxfName => "POLYLINE";
        internal override string ClassName => "AcDb2dPolyline";
        internal override void Save(DrawingWriter w)
        {
            base.Save(w);
            w.Set("Closed", closed ? 1 : 0);
            w.Set("Vertices", Rows(Vertices.Select(x => new[] { x.Position.X, x.Position.Y, x.Position.Z, x.Bulge })));
        }
        // Existing vertex objects are reused in order so that their ids survive a rollback.
        internal override void Load(DrawingReader r)
        {
            base.Load(r);
            closed = r.Int("Closed") != 0;
            var rows = Rows(r.Get("Vertices")).ToList();
            while (Vertices.Count > rows.Count) Vertices.RemoveAt(Vertices.Count - 1);
            for (int i = 0; i < rows.Count; i++)
            {
                if (i == Vertices.Count) Vertices.Add(new Vertex2d());
                Vertices[i].Position = new Point3d(rows[i][0], rows[i][1], rows[i][2]);
                Vertices[i].Bulge = rows[i][3];
            }
        }
    }

    public class Vertex2d : Entity
    {
        public Point3d Position { get; set; }
        // Bulge of the segment starting at this vertex.
        public double Bulge { get; set; }
        public override void TransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);
        internal override Entity NewCopy() => new Vertex2d { Position = Position, Bulge = Bulge };
        internal override string DxfName => "VERTEX";
        internal override string ClassName => "AcDb2dVertex";
        internal override List<Point3d[]> Outline() => new List<Point3d[]> { new[] { Position } };
        internal override IEnumerable<Point3d> Grips() { yield return Position; }
        // Saved with its polyline.
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Position", Position); w.Set("Bulge", Bulge); }
        internal override void Load(DrawingReader r) { base.Load(r); Position = r.Point("Position"); Bulge = r.Double("Bulge"); }
    }

    // Parameter = angle from +X, counter-clockwise; built from two half-circle arcs.
    public class Circle : Curve
    {
        public Circle() { closed = true; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        internal override Point3d[] Pts => new[] { Center + new Vector3d(Radius, 0, 0), Center - new Vector3d(Radius, 0, 0) };
        internal override double BulgeAt(int i) => 1;
        internal override double ParamScale => Math.PI;
        internal override bool IsClosedFlag => false;
        public override Point3d EndPoint => StartPoint;

        /// <summary>
        /// The scale is taken from the X axis alone, so a non-uniform matrix still yields a circle
        /// here, whereas AutoCAD throws eCannotScaleNonUniformly when a circle is scaled
        /// non-uniformly.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            Radius *= Vector3d.XAxis.TransformBy(transform).Length;
            Center = Center.TransformBy(transform);
        }
        internal override Curve MakePiece(List<ChainVertex> c) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        internal override Entity NewCopy() => new Circle { Center = Center, Radius = Radius };
        internal override string DxfName => "CIRCLE";
        internal override string ClassName => "AcDbCircle";
        internal override void Save(DrawingWriter w) { base.Save(w); w.Set("Center", Center); w.Set("Radius", Radius); }
        internal override void Load(DrawingReader r) { base.Load(r); Center = r.Point("Center"); Radius = r.Double("Radius"); }
    }
}
