using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;

using Grasshopper.Kernel;

using BRABEVIA.VirtualRobot.Core;

using System.Linq;


namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    /// <summary>
    /// Represents a component for interpolating frame positions.
    /// </summary>
    public class GhcInterpolateMotion : GH_Component
    {
        #region Construction/Destruction
        /// <summary>
        /// Initializes a new instance of the GhcInterpolateMotion class.
        /// </summary>
        public GhcInterpolateMotion()
          : base("Interpolate Motion", "Motion",
              "Interpolates TCP and base frames to simulate robot motion",
              "VirtualRobot", "Utilities")
        { }
        /// <summary>
        /// Provides an Icon for every component instance.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Icon_Interpolate_Motion;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{c2e419c9-358a-4cd4-9d4b-88be774a53eb}");
        #endregion

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        #region Protected Methods
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("TCP Frames", "TCP", "TCP frame sequence", GH_ParamAccess.list);
            pManager.AddPlaneParameter("RobRoot Frames", "RR", "RobRoot frame sequence", GH_ParamAccess.list);

            pManager.AddNumberParameter("Max. TCP Rotation Rate", "Max. R", "The maximum rotation per unit distance that the TCP travels. " +
                "If neccesary, The TCP travelling speed will be automatically reduced so that the rotation does not exceed this maximum rate",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Max. Linear Axis Rate", "Max. L", "The maximum distance that the linear axis can travel per unit distance that the TCP travels. " +
                "If neccesary,  The TCP travelling speed will be automatically reduced so that the rotation does not exceed this maximum rate",
                GH_ParamAccess.item);

            pManager.AddNumberParameter("Fraction", "f", "The (normalized) position along the path, value must be between 0.0 and 1.0", GH_ParamAccess.item);
            pManager.AddNumberParameter("Stepsize", "S", "Stepsize for animation", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Reset", "R", "Reset the animation", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Current TCP Frame", "TCP", "The current TCP frame", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Current RobRoot Frame", "RR", "The current RobRoot frame", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Current Index", "I", "The Index of the current interpolation interval", GH_ParamAccess.item);
        }

        /// <summary>
        /// Called when all the required input has been supplied.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Read reset input
            bool reset = true;
            // If Reset is not read it stays true, and the simulator is rebuilt on every solve.
            DA.GetData("Reset", ref reset);

            // Read fraction input
            double fraction = double.NaN;
            DA.GetData("Fraction", ref fraction);

            Plane tcpFrame;
            Plane robRootFrame;
            int idx;

            // ===== On reset =====
            if (reset || motionSimulator == null)
            {
                // Read tcp frame path input
                List<Plane> keyTcpFrameList = new List<Plane>();
                DA.GetDataList("TCP Frames", keyTcpFrameList);

                // Read robroot frame path input
                List<Plane> keyRobRootFrameList = new List<Plane>();
                DA.GetDataList("RobRoot Frames", keyRobRootFrameList);

                // Read agility factors
                double maxTcpRotationRate = double.NaN;
                DA.GetData("Max. TCP Rotation Rate", ref maxTcpRotationRate);
                double maxLinearAxisRate = double.NaN;
                DA.GetData("Max. Linear Axis Rate", ref maxLinearAxisRate);

                // Initialize object
                motionSimulator = new MotionSimulator(keyTcpFrameList, keyRobRootFrameList, maxTcpRotationRate, maxLinearAxisRate);
                // Clears the accumulated step offset so the animation restarts at the Fraction
                // position.
                currentLength = 0;
            }


            // Read stepsize input
            double step = double.NaN;
            DA.GetData("Stepsize", ref step);

            // Compute frame at the updated length
            motionSimulator.GetFrameAtLength(motionSimulator.GetLength(fraction) + currentLength, out tcpFrame, out robRootFrame, out idx);

            // Increment the current length
            currentLength += step;

            // Output resulting frame and key frame index
            DA.SetData("Current TCP Frame", tcpFrame);
            DA.SetData("Current RobRoot Frame", robRootFrame);
            DA.SetData("Current Index", idx);
        }
        #endregion

        #region Private Fields
        // MotionSimulator object
        MotionSimulator motionSimulator;

        // Current length
        double currentLength;
        #endregion
    }

    /// <summary>
    /// Holds key TCP and RobRoot frames and one cumulative parameter per key, so both sequences are
    /// interpolated in sync over the same parameter.
    /// </summary>
    public class MotionSimulator
    {
        public readonly Plane[] keyTcpFrames;
        public readonly Plane[] keyRobRootFrames;
        private readonly int keyValueCount;
        private readonly double[] intervalValues;

        /// <summary>
        /// Returns a new MotionSimulator instance.
        /// </summary>
        /// <param name="keyTcpFrames">The key TCP frames that describe the path</param>
        /// <param name="keyRobRootFrames">The key RobRoot frames that describe the path</param>
        public MotionSimulator(List<Plane> keyTcpFrames, List<Plane> keyRobRootFrames, double maxTcpRotationRate, double maxLinearAxisRate)
        {
            if (keyTcpFrames.Count < 2)
            {
                throw new Exception("Interpolation requires at least 2 key TCP frames");
            }
            if (keyRobRootFrames.Count < 2)
            {
                throw new Exception("Interpolation requires at least 2 key RobRoot frames");
            }
            if (keyTcpFrames.Count != keyRobRootFrames.Count)
            {
                throw new Exception("The number of key TCP frames and key RobRoot frames must be the same");
            }

            // Initialize number of key frames
            this.keyValueCount = keyTcpFrames.Count;

            // Initialize key frames for TCP and RobRoot
            this.keyTcpFrames = new Plane[keyTcpFrames.Count];
            this.keyRobRootFrames = new Plane[keyRobRootFrames.Count];
            // Copies into arrays so later changes to the input lists do not affect the simulator.
            // Plane is a struct, so each element is copied.
            for (int i = 0; i < keyValueCount; i++)
            {
                this.keyTcpFrames[i] = keyTcpFrames[i];
                this.keyRobRootFrames[i] = keyRobRootFrames[i];
            }

            // Initialize array with internal values
            intervalValues = new double[keyValueCount];

            // The first interval value starts at 0
            intervalValues[0] = 0.0;

            // For the remaining keyframes, the interval length is the TCP travel distance,
            // extended where needed so that neither of the following exceeds its maximum rate:
            // 1) the rotation TCP needs to make to reach the next key orientation
            // 2) the distance the RobRoot needs to travel to reach the next key position
            for (int i = 1; i < keyValueCount; i++)
            {
                // Compute distances and rotations
                double tcpTransDist = keyTcpFrames[i].Origin.DistanceTo(keyTcpFrames[i - 1].Origin);
                double tcpRot = Util.ComputeRotationVector(keyTcpFrames[i - 1], keyTcpFrames[i]).Length;
                double robRootTransDist = keyRobRootFrames[i].Origin.DistanceTo(keyRobRootFrames[i - 1].Origin);

                // Divide length by maximum rotation rate
                if (tcpTransDist * maxTcpRotationRate < tcpRot)
                {
                    tcpTransDist = tcpRot / maxTcpRotationRate;
                }
                if (tcpTransDist * maxLinearAxisRate < robRootTransDist)
                {
                    tcpTransDist = robRootTransDist / maxLinearAxisRate;
                }

                // Values are cumulative and non-decreasing. The last entry is the total parameter
                // length used by GetFraction, GetLength and the clamp.
                intervalValues[i] = intervalValues[i - 1] + tcpTransDist;
            }
        }

        /// <summary>
        /// Returns the tool frame of a key frame given its index
        /// </summary>
        /// <param name="i">Index of key frame</param>
        /// <returns></returns>
        public Plane GetKeyFrame(int i)
        {
            return keyTcpFrames[i];
        }

        /// <summary>
        /// Returns the fraction for a given distance.
        /// </summary>
        public double GetFraction(double length)
        {
            return length / intervalValues.Last();
        }

        /// <summary>
        /// Returns the length for a given fraction.
        /// </summary>
        public double GetLength(double fraction)
        {
            return fraction * intervalValues.Last();
        }

        /// <summary>
        /// Returns the frames at a specified length.
        /// </summary>
        public bool GetFrameAtLength(double length, out Plane tcpFrame, out Plane robRootFrame, out int currentKeyFrameIndex)
        {
            // Clamp length
            if (length < 0)
            {
                length = 0.0;
            }
            else if (length > intervalValues.Last())
            {
                length = intervalValues.Last();
            }

            // Find which key frame is edge of current length
            currentKeyFrameIndex = FindInterval(length);

            tcpFrame = Plane.Unset;
            robRootFrame = Plane.Unset;

            if (currentKeyFrameIndex == -1)
            {
                return false;
            }

            // Compute normalized dist within interval
            double intervalLength = intervalValues[currentKeyFrameIndex + 1] - intervalValues[currentKeyFrameIndex];
            // Coinciding key values give a zero-length interval. Using 0 there avoids dividing by
            // zero and returns the first frame of the interval.
            double intervalDist = intervalLength > 0 ? (length - intervalValues[currentKeyFrameIndex]) / intervalLength : 0.0;

            // Interpolate frames to compute the final frame
            Plane frame1;
            Plane frame2;


            // For TCP
            frame1 = keyTcpFrames[currentKeyFrameIndex];
            frame2 = keyTcpFrames[currentKeyFrameIndex + 1];
            Vector3d rotVector = Util.ComputeRotationVector(frame1, frame2);
            // Interpolate rotation
            tcpFrame = frame1;
            // Plane.Rotate turns the frame about its own origin by the same fraction of the total
            // rotation. The origin is then replaced by the linear blend below.
            tcpFrame.Rotate(rotVector.Length * intervalDist, rotVector);
            // Interpolate translation
            tcpFrame.Origin = (1.0 - intervalDist) * frame1.Origin + intervalDist * frame2.Origin;


            // For robRoot frame
            frame1 = keyRobRootFrames[currentKeyFrameIndex];
            frame2 = keyRobRootFrames[currentKeyFrameIndex + 1];
            rotVector = Util.ComputeRotationVector(frame1, frame2);
            // Interpolate rotation
            robRootFrame = frame1;
            robRootFrame.Rotate(rotVector.Length * intervalDist, rotVector);
            // Interpolate translation
            robRootFrame.Origin = (1.0 - intervalDist) * frame1.Origin + intervalDist * frame2.Origin;

            return true;
        }

        /// <summary>
        /// Binary search over the cumulative values. For 0 &lt;= value &lt;= last it returns i with
        /// intervalValues[i] &lt; value &lt;= intervalValues[i + 1], or 0 for value 0. The result
        /// is at most Length - 2, so i + 1 is always a valid key index. With values [0, 5, 10] and
        /// value 10, it returns 1.
        /// </summary>
        private int FindInterval(double value)
        {
            if (value < 0 || value > intervalValues.Last())
            {
                return -1;
            }

            int min = 0;
            // max starts one past the last index. The loop keeps value <= intervalValues[max]
            // whenever max is in range, and stops when min and max are adjacent.
            int max = keyTcpFrames.Length;
            while (min + 1 < max)
            {
                int mid = (min + max) / 2;
                if (value <= intervalValues[mid])
                {
                    max = mid;
                }
                else
                {
                    min = mid;
                }
            }

            return min;
        }
    }
}
