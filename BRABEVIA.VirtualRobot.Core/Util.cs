using Rhino.Geometry;
using System;

namespace BRABEVIA.VirtualRobot.Core
{
    public static class Util
    {
        public static double ToRadian(double degree)
        {
            return degree * Math.PI / 180.0;
        }

        public static double ToDegree(double radian)
        {
            return radian * 180.0 / Math.PI;
        }

        /// <returns>The angle between a and b in radians, within [0, PI]</returns>
        public static double GetAngleBetweenTwoVectors(Vector3d a, Vector3d b)
        {
            // Atan2 of the cross length and the dot product yields [0, PI] without the precision
            // loss of Acos near 0 and PI. Two zero vectors give 0.
            return Math.Atan2(Vector3d.CrossProduct(a, b).Length, a * b);
        }

        /// <returns>The angle that turns a onto b about the normal in radians, within (-PI, PI]</returns>
        public static double GetAngleBetweenTwoVectors(Vector3d a, Vector3d b, Vector3d normal)
        {
            return GetAngleBetweenTwoVectors(a, b, normal, false);
        }

        /// <param name="fullCircle">If true, the angle is within [0, 2 PI) instead of (-PI, PI]</param>
        /// <returns>The angle that turns a onto b about the normal in radians</returns>
        public static double GetAngleBetweenTwoVectors(Vector3d a, Vector3d b, Vector3d normal, bool fullCircle)
        {
            // Dividing by the normal length makes the signed sine term independent of the normal's
            // magnitude. The normal must be nonzero.
            double angle = Math.Atan2(Vector3d.CrossProduct(a, b) * normal / normal.Length, a * b);
            // For example, -PI/2 becomes 3 PI/2.
            return fullCircle && angle < 0 ? angle + 2.0 * Math.PI : angle;
        }

        /// <param name="fullCircle">If true, the angle is within [0, 2 PI) instead of (-PI, PI]</param>
        /// <returns>The angle that turns the unit vector a onto the unit vector b about the normal in radians</returns>
        public static double GetAngleBetweenTwoUnitVectors(Vector3d a, Vector3d b, Vector3d normal, bool fullCircle)
        {
            return GetAngleBetweenTwoVectors(a, b, normal, fullCircle);
        }

        /// <returns>The rotation axis scaled by the angle (in radians) that turns the axes of frame "from" onto those of frame "to"</returns>
        public static Vector3d ComputeRotationVector(Plane from, Plane to)
        {
            Quaternion.Rotation(from, to).GetRotation(out double angle, out Vector3d axis);
            // Angles above PI are mapped to the equivalent negative turn about the same axis. For
            // example, 270 degrees becomes -90 degrees.
            if (angle > Math.PI)
            {
                angle -= 2.0 * Math.PI;
            }
            // The axis is unitized so that the vector's length equals the angle.
            axis.Unitize();
            return axis * angle;
        }
    }
}
