/*
 * Defines a plain point, a point tagged with an ID and a layer name, and a comparer that treats
 * two points as equal when X and Y agree after rounding to Configuration.Instance().Tolerance
 * decimal places.
 */
using System;
using System.Collections.Generic;

namespace LANLEFEN
{
    public class PointComparer : IEqualityComparer<XYPoint>
    {
        public bool Equals(XYPoint a, XYPoint b)
        {
            // With Tolerance 2, X values 1.234 and 1.2349 both round to 1.23 and match, while
            // 1.234 and 1.236 do not.
            return Math.Round(a.X, Configuration.Instance().Tolerance) == Math.Round(b.X, Configuration.Instance().Tolerance)
                && Math.Round(a.Y, Configuration.Instance().Tolerance) == Math.Round(b.Y, Configuration.Instance().Tolerance);
        }

        public int GetHashCode(XYPoint point)
        {
            // Hashing the same rounded values as Equals gives equal points the same hash code.
            return Math.Round(point.X, Configuration.Instance().Tolerance).GetHashCode()
             ^ Math.Round(point.Y, Configuration.Instance().Tolerance).GetHashCode();
        }
    }

    public class XYPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class UPoint
    {
        public string ID { get; set; }
        public string LayerName { get; set; }
        public XYPoint XYPoint { get; set; }
    }
}
