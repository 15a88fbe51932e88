// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.Geometry.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1, p => new Point3d(p[0], p[1], p[2]));
        public double DistanceTo(Point3d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z));
        public double[] ToArray() => new[] { X, Y, Z };
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => p.Add(v);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public bool Equals(Point3d p) => X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 31);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0, p => new Vector3d(p[0], p[1], p[2]));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>A 4x4 matrix (row-major); default(Matrix3d) is the zero matrix.</summary>
    public struct Matrix3d
    {
        readonly double[] m;

        Matrix3d(double[] values) { m = values; }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        double this[int r, int c] => m == null ? 0 : m[r * 4 + c];

        internal T Apply<T>(double x, double y, double z, double w, Func<double[], T> make)
        {
            var p = new double[3];
            for (int r = 0; r < 3; r++) p[r] = this[r, 0] * x + this[r, 1] * y + this[r, 2] * z + this[r, 3] * w;
            return make(p);
        }

        /// <summary>General inverse by Gauss-Jordan elimination; a singular matrix throws.</summary>
        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) { a[r, c] = this[r, c]; a[r, c + 4] = r == c ? 1 : 0; }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-300) throw new Runtime.Exception("eInvalidInput: the matrix has no inverse");
                for (int c = 0; c < 8; c++) { var t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t; }
                var d = a[col, col];
                for (int c = 0; c < 8; c++) a[col, c] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col || a[r, col] == 0) continue;
                    var f = a[r, col];
                    for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                }
            }
            var result = new double[16];
            for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) result[r * 4 + c] = a[r, c + 4];
            return new Matrix3d(result);
        }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
    }

    /// <summary>
    /// Only EqualPoint is kept, and there is no public constructor. The host's Tolerance also
    /// carries EqualVector and can be built from both values.
    /// </summary>
    public sealed class Tolerance
    {
        Tolerance(double equalPoint) { EqualPoint = equalPoint; }

        public static Tolerance Global { get; } = new Tolerance(1e-10);
        public double EqualPoint { get; }
    }

    public struct Scale3d
    {
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
