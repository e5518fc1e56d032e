/*
 * Checks that inverse kinematics gives back the axis values that forward kinematics started from,
 * for a robot built by Create_KR_10_R1100 and one built by Create_UR10. Each case places the robot
 * on a shared offset root frame and fits a tool. It computes the TCP plane from six axis values
 * and feeds that plane back with three configuration flags. It then compares all six results
 * within 1e-6. A separate fact checks that a distant target yields NaN for every axis.
 */
using System.Collections.Generic;
using System.Linq;
using BRABEVIA.VirtualRobot.Core;
using Rhino.Geometry;
using Xunit;

namespace BRABEVIA.VirtualRobot.Tests
{
    public class KinematicsTests
    {
        /// <summary>
        /// Offset and tilted off the world axes, so the round trip runs through a real base
        /// transform instead of the identity.
        /// </summary>
        private static readonly Plane RootFrame = new Plane(new Point3d(300, -200, 50), new Vector3d(1, 1, 0), new Vector3d(-1, 1, 0.2));

        /// <summary>
        /// The tool carries no geometry, only two offset, rotated planes, so the tests exercise the
        /// tool offsets without any meshes.
        /// </summary>
        private static EndEffector Tool() => new EndEffector(new List<GeometryBase>(),
            new Plane(new Point3d(20, 10, 180), new Vector3d(1, 0, 0.3), Vector3d.YAxis), new Plane(new Point3d(0, 0, 5), Vector3d.YAxis, -Vector3d.XAxis));

        /// <summary>
        /// Fails unless there are exactly six values and each differs from its expected value by
        /// less than 1e-6; the message counts axes from one.
        /// </summary>
        private static void AssertAxisValues(double[] expected, List<double> actual)
        {
            Assert.Equal(6, actual.Count);
            for (int i = 0; i < 6; i++)
            {
                Assert.True(System.Math.Abs(expected[i] - actual[i]) < 1e-6, $"axis {i + 1}: expected {expected[i]}, got {actual[i]}");
            }
        }

        /// <summary>
        /// Each row gives six axis values and the shoulder, elbow and wrist flags, passed in that
        /// order, for the configuration that should lead back to them.
        /// </summary>
        [Theory]
        [InlineData(new double[] { 10, -80, 100, 20, 30, 40 }, false, false, false)]
        [InlineData(new double[] { 30, -100, -40, 60, 50, 10 }, true, false, false)]
        [InlineData(new double[] { 10, 10, -90, 10, 120, 60 }, false, true, false)]
        [InlineData(new double[] { -120, -60, 60, -50, -40, 70 }, false, false, true)]
        public void SphericalWristInverseKinematicsReturnsTheForwardKinematicsAxisValues(double[] axisValues, bool shoulder, bool elbow, bool wrist)
        {
            SphericalWrist6AxisRobot robot = SphericalWrist6AxisRobot.Create_KR_10_R1100();
            robot.RobRootFrame = RootFrame;
            robot.EndEffector = Tool();

            // The TCP plane from this call is the only input given to the inverse solve.
            robot.ComputePoseFromAxisValues(axisValues.ToList(), out Plane tcp, out List<Plane> axisFrames);

            AssertAxisValues(axisValues, robot.ComputeAxisValuesFromTargetTcpFrame(tcp, new List<bool> { shoulder, elbow, wrist }));
        }

        [Theory]
        [InlineData(new double[] { 10, -80, 100, 20, 30, 40 }, true, false, false)]
        [InlineData(new double[] { 10, 20, -100, 120, 30, 40 }, true, true, false)]
        [InlineData(new double[] { -120, -60, 60, -50, -40, 70 }, true, false, true)]
        [InlineData(new double[] { 30, -100, -40, 60, 50, 10 }, false, false, true)]
        public void NonSphericalWristInverseKinematicsReturnsTheForwardKinematicsAxisValues(double[] axisValues, bool shoulder, bool elbow, bool wrist)
        {
            NonSphericalWrist6AxisRobot robot = NonSphericalWrist6AxisRobot.Create_UR10();
            // This robot type takes its placement through BaseFrame rather than RobRootFrame.
            robot.BaseFrame = RootFrame;
            robot.EndEffector = Tool();

            robot.ComputePoseFromAxisValues(axisValues.ToList(), out Plane tcp);

            AssertAxisValues(axisValues, robot.ComputeAxisValuesFromTargetTcpFrame(tcp, new List<bool> { shoulder, elbow, wrist }));
        }

        [Fact]
        public void AnUnreachableTargetGivesNaNAxisValues()
        {
            // No root frame or tool is set for these robots, so each one solves with whatever its
            // factory method sets up.
            Plane farAway = new Plane(new Point3d(10000, 0, 500), Vector3d.XAxis, Vector3d.YAxis);
            List<bool> toggles = new List<bool> { false, false, false };

            Assert.All(SphericalWrist6AxisRobot.Create_KR_10_R1100().ComputeAxisValuesFromTargetTcpFrame(farAway, toggles), value => Assert.True(double.IsNaN(value)));
            Assert.All(NonSphericalWrist6AxisRobot.Create_UR10().ComputeAxisValuesFromTargetTcpFrame(farAway, toggles), value => Assert.True(double.IsNaN(value)));
        }
    }
}
