/*
 * Holds a robot and a linear axis, and a second robot and axis under the Col-prefixed properties,
 * as one platform with its own root frame. It only stores these references and does not compute
 * any pose.
 */
using Rhino.Geometry;

namespace BRABEVIA.VirtualRobot.Core
{
    public class RoboticPlatform
    {
        public Plane RootFrame { get => rootFrame; set => rootFrame = value; }
        public SphericalWrist6AxisRobot Robot { get => robot; }
        public SphericalWrist6AxisRobot ColRobot { get => colRobot; }
        public LinearAxis LinAxis { get => linAxis; }
        public LinearAxis ColLinAxis { get => colLinAxis; }
        private Plane rootFrame = Plane.WorldXY;
        private SphericalWrist6AxisRobot robot = null;
        private SphericalWrist6AxisRobot colRobot = null;
        private LinearAxis linAxis = null;
        private LinearAxis colLinAxis = null;

        /// <summary>
        /// Stores the four references as given; RootFrame is not set here and stays WorldXY until
        /// assigned.
        /// </summary>
        public RoboticPlatform(SphericalWrist6AxisRobot robot, SphericalWrist6AxisRobot colRobot, LinearAxis linAxis, LinearAxis colLinAxis)
        {
            this.robot = robot;
            this.colRobot = colRobot;
            this.linAxis = linAxis;
            this.colLinAxis = colLinAxis;
        }
        /// <summary>
        /// Leaves the robots and axes null.
        /// </summary>
        public RoboticPlatform() { }
    }
}
