/*
 * Interpolates a pose along a chain of key frames, parameterised by the arc length through their
 * origins. The constructor copies the frames and stores cumulative origin distances. FindInterval
 * binary-searches that table for the segment holding a length, and GetFrameAtLength blends that
 * segment's two frames, rotating the orientation and linearly mixing the position. Fraction-based
 * calls scale by the total length, which is the table's last entry.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRABEVIA.VirtualRobot.Core
{
    public class FrameInterpolator
    {
        public readonly Plane[] keyFrames;
        public readonly double[] intervalValues;

        public FrameInterpolator(List<Plane> keyFrames)
        {
            if (keyFrames.Count < 2)
            {
                throw new Exception("Interpolation requires at least 2 frames");
            }
            this.keyFrames = new Plane[keyFrames.Count];
            for (int i = 0; i < keyFrames.Count; i++)
            {
                this.keyFrames[i] = keyFrames[i];
            }

            // Cumulative distances: origins (0,0,0), (3,4,0), (3,4,12) give 0, 5, 17, so the total
            // length is 17.
            intervalValues = new double[keyFrames.Count];
            intervalValues[0] = 0;
            for (int i = 1; i < keyFrames.Count; i++)
            {
                intervalValues[i] = intervalValues[i - 1] + keyFrames[i].Origin.DistanceTo(keyFrames[i - 1].Origin);
            }
        }

        public Plane GetKeyFrame(int i)
        {
            return keyFrames[i];
        }

        /// <returns>
        /// Input length that is within [0, Length] returns [0.0, 1.0]
        /// </returns>
        public double GetFraction(double length)
        {
            return length / intervalValues.Last();
        }

        /// <returns>
        /// Input fraction that is within [0.0, 1.0] returns [0, Length]
        /// </returns>
        public double GetLength(double fraction)
        {
            return fraction * intervalValues.Last();
        }

        /// <param name="fraction">
        /// at t = 0, frame == KeyFrames[0]
        /// at t = 1, frame == KeyFrames[KeyFrames.Length - 1]
        /// </param>
        /// <param name="currentKeyFrameIndex">A number i such that KeyFrames[i] origin is at current frame's origin</param>
        /// <returns>A frame that is interpolated based on fraction</returns>
        public Plane GetFrameAtFraction(double fraction, out int currentKeyFrameIndex)
        {
            return GetFrameAtLength(fraction * intervalValues.Last(), out currentKeyFrameIndex);
        }

        public Plane GetFrameAtLength(double length, out int currentKeyFrameIndex)
        {
            // interval index that contains the given t
            currentKeyFrameIndex = FindInterval(length);
            // -1 means the length was outside [0, total length]; Plane.Unset is returned for it.
            if (currentKeyFrameIndex == -1)
            {
                return Plane.Unset;
            }

            Plane frame1 = keyFrames[currentKeyFrameIndex];
            Plane frame2 = keyFrames[currentKeyFrameIndex + 1];
            // position interpolation
            double intervalLength = intervalValues[currentKeyFrameIndex + 1] - intervalValues[currentKeyFrameIndex];
            // With the example table, length 10 falls in segment 1, giving (10 - 5) / 12 ≈ 0.417.
            // A zero-length segment from coincident origins yields 0, the segment's first frame,
            // without dividing by zero.
            double interpolationFraction = intervalLength > 0 ? (length - intervalValues[currentKeyFrameIndex]) / intervalLength : 0;
            Vector3d rotationVector = Util.ComputeRotationVector(frame1, frame2);
            Plane pl = frame1;
            // The vector from Util.ComputeRotationVector gives the axis by its direction and the
            // full angle by its length; Plane.Rotate turns about the plane's own origin, which the
            // next line overwrites.
            pl.Rotate(rotationVector.Length * interpolationFraction, rotationVector);
            pl.Origin = (1 - interpolationFraction) * frame1.Origin + interpolationFraction * frame2.Origin;
            return pl;
        }

        private int FindInterval(double value)
        {
            // fast track
            if (value < 0 || value > intervalValues.Last())
            {
                return -1;
            }

            // binary search
            int lowIndex = 0, highIndex = keyFrames.Length;
            // lowIndex only moves to entries below value, and the loop stops when the indices are
            // adjacent, so the result lies in 0..Length-2 and index+1 is a valid frame. A value
            // exactly on a key frame, e.g. 5, returns the segment ending there (0), giving
            // fraction 1.
            while (lowIndex + 1 < highIndex)
            {
                int midIndex = (lowIndex + highIndex) / 2;
                if (value <= intervalValues[midIndex])
                {
                    highIndex = midIndex;
                }
                else
                {
                    lowIndex = midIndex;
                }
            }

            return lowIndex;
        }
    }
}
