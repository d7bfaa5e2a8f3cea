// Stand-in for the CAD host's managed API (Geometry): only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d p) => (this - p).Length;
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.X + v.X, a.Y + v.Y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        // Angle from +X, in [0, 2pi).
        public double Angle => Norm(Math.Atan2(Y, X));
        internal static double Norm(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        public static Vector2d operator /(Vector2d v, double d) => new Vector2d(v.X / d, v.Y / d);
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (this - p).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        // Equal within the global point tolerance, as the host compares points.
        public static bool operator ==(Point3d a, Point3d b) => a.DistanceTo(b) <= 1e-10;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public bool Equals(Point3d p) => this == p;
        public override bool Equals(object o) => o is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 17);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d GetNormal() { double l = Length; return l == 0 ? this : this / l; }
        // Unsigned angle in [0, pi].
        public double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        public Vector3d TransformBy(Matrix3d m) { var p = m.Apply(X, Y, Z, 0); return new Vector3d(p.X, p.Y, p.Z); }
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
    }

    // 4x4 row-major affine matrix acting on column vectors; the default value is the identity.
    public struct Matrix3d
    {
        double[] m;
        Matrix3d(double[] v) { m = v; }
        double[] M => m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public static Matrix3d Identity => new Matrix3d(null);
        public double this[int row, int col] => M[row * 4 + col];

        internal Point3d Apply(double x, double y, double z, double w)
        {
            var a = M;
            return new Point3d(a[0] * x + a[1] * y + a[2] * z + a[3] * w,
                               a[4] * x + a[5] * y + a[6] * z + a[7] * w,
                               a[8] * x + a[9] * y + a[10] * z + a[11] * w);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.M, y = b.M, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            double[] a = (double[])M.Clone(), r = Identity.M;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new InvalidOperationException("Matrix is singular.");
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            return new Matrix3d(r);
        }

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        // Rotation by angle (radians, right-handed) about an axis through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = u.X, y = u.Y, z = u.Z;
            var r = new Matrix3d(new double[] {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0, 0, 0, 0, 1 });
            return Displacement(center - Point3d.Origin) * r * Displacement(Point3d.Origin - center);
        }
    }

    public class Point3dCollection
    {
        readonly List<Point3d> items = new List<Point3d>();
        public int Count => items.Count;
        public Point3d this[int i] => items[i];
        public int Add(Point3d p) { items.Add(p); return items.Count - 1; }
        public IEnumerator<Point3d> GetEnumerator() => items.GetEnumerator();
    }

    public class LineSegment2d
    {
        public LineSegment2d(Point2d start, Point2d end) { StartPoint = start; EndPoint = end; }
        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }
        // Unit vector from start to end.
        public Vector2d Direction { get { var d = EndPoint - StartPoint; return d.Length == 0 ? d : d / d.Length; } }
    }

    // Parameter = angle travelled from the start point along the arc's direction (0 at start, |sweep| at end).
    public class CircularArc2d
    {
        readonly Point2d Center;
        readonly double Radius, a0, sweep;
        /// <summary>
        /// Internal here, while the host's CircularArc2d has public constructors, such as one
        /// taking a centre and radius; code outside this assembly cannot build one.
        /// </summary>
        internal CircularArc2d(Point2d center, double radius, double startAngle, double signedSweep)
        { Center = center; Radius = radius; a0 = startAngle; sweep = signedSweep; }
        public Point2d StartPoint => PointAt(0);
        public Point2d EndPoint => PointAt(Math.Abs(sweep));
        Point2d PointAt(double t)
        {
            double a = a0 + Math.Sign(sweep) * t;
            return new Point2d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a));
        }
        public double GetParameterOf(Point2d p)
        {
            double a = Vector2d.Norm((Math.Atan2(p.Y - Center.Y, p.X - Center.X) - a0) * Math.Sign(sweep));
            double s = Math.Abs(sweep);
            if (a > s && a > Math.PI + s / 2) a -= 2 * Math.PI; // just before the start
            return Math.Abs(a) < 1e-12 ? 0 : Math.Abs(a - s) < 1e-12 ? s : a;
        }
        public double GetLength(double fromParameter, double toParameter) => Radius * Math.Abs(toParameter - fromParameter);
        // n points equally spaced in parameter, both ends included.
        public Point2d[] GetSamplePoints(int numSample)
        {
            var r = new Point2d[Math.Max(0, numSample)];
            for (int i = 0; i < r.Length; i++) r[i] = PointAt(r.Length == 1 ? 0 : Math.Abs(sweep) * i / (r.Length - 1));
            return r;
        }
    }
}
