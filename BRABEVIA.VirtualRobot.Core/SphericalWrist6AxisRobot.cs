using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Linq;

namespace BRABEVIA.VirtualRobot.Core
{
    /// <summary>
    /// Holds the arm's home layout; after construction nothing in the class moves the pivots,
    /// frames or stored geometry, so every pose is built on copies.
    /// </summary>
    public class SphericalWrist6AxisRobot
    {
        /// <summary>
        /// Joint pivots in the arm's own base coordinates at the home pose; forward kinematics
        /// rotates about them unchanged, and inverse kinematics derives link lengths from the
        /// distances between them.
        /// </summary>
        private Point3d pivotA1;
        private Point3d pivotA2;
        private Point3d pivotA3;
        private Point3d pivotA4;
        private Point3d pivotA5;
        private Point3d pivotA6;

        /// <summary>
        /// One plane per joint, built once at its pivot, whose normal lies along that joint's
        /// rotation axis at home: Z for A1, -Y for A2, A3 and A5, +X for A4 and A6.
        /// </summary>
        private Plane frameA1;
        private Plane frameA2;
        private Plane frameA3;
        private Plane frameA4;
        private Plane frameA5;
        private Plane frameA6;

        /// <summary>
        /// Display geometry per link in home-pose coordinates: the base list follows only RobRoot,
        /// A1 moves with joint 1, and each later list also follows all earlier joints. The lists
        /// are stored by reference.
        /// </summary>
        private List<GeometryBase> geometryBase;
        private List<GeometryBase> geometryA1;
        private List<GeometryBase> geometryA2;
        private List<GeometryBase> geometryA3;
        private List<GeometryBase> geometryA4;
        private List<GeometryBase> geometryA5;
        private List<GeometryBase> geometryA6;
        /// <summary>
        /// Colors paired by index with the geometry list of the same link.
        /// </summary>
        private List<Color> colorBase;
        private List<Color> colorA1;
        private List<Color> colorA2;
        private List<Color> colorA3;
        private List<Color> colorA4;
        private List<Color> colorA5;
        private List<Color> colorA6;

        /// <summary>
        /// Display materials flattened in link order Base, A1 to A6, one per color entry; the pose
        /// methods append posed geometry in the same order, so index i of both refers to the same
        /// part as long as no color list is longer than its geometry list.
        /// </summary>
        private List<DisplayMaterial> materials;
        /// <summary>
        /// Optional tool; when null, the pose and inverse-kinematics methods use the bare flange
        /// plane at pivotA6 as the TCP.
        /// </summary>
        private EndEffector endEffector;
        /// <summary>
        /// Placement of the arm base in world coordinates; pose methods map WorldXY onto it first,
        /// and inverse kinematics maps targets back out of it before solving.
        /// </summary>
        private Plane robRootFrame = Plane.WorldXY;

        /// <summary>
        /// Shared color constants used by the factory methods for link parts.
        /// </summary>
        public readonly static Color ColorKUKAOrange = Color.FromArgb(255, 255, 128, 32);
        public readonly static Color ColorKUKABlack = Color.FromArgb(255, 64, 64, 64);
        public readonly static Color ColorKUKAGrey = Color.FromArgb(255, 200, 200, 200);

        #region Static Constructors

        /// <summary>
        /// Reads position and three angles in degrees from a frame's rotation relative to WorldXY:
        /// A about Z, then B about the turned Y, then C about the twice-turned X, the same
        /// intrinsic order ComputeFrameFromXYZABC applies, so the two round-trip up to rounding.
        /// </summary>
        public static double[] ComputeXYZABCFromFrame(Plane frame, int roundingDigitCount = 3)
        {
            // RhinoCommon's Quaternion keeps the scalar part in A and the i, j, k parts in B, C,
            // D, which the formulas below rely on.
            Quaternion rotation = Quaternion.Rotation(Plane.WorldXY, frame);

            // Angle A about Z from the standard atan2 form with numerator and denominator both
            // halved, which leaves the ratio unchanged. Example: a frame turned 90° about Z gives
            // A = D ≈ 0.7071 and B = C = 0, so atan2(0.5, 0) = 90.
            double angle1 = (180.0 / Math.PI) * Math.Atan2((rotation.B * rotation.C + rotation.A * rotation.D), (0.5 - rotation.C * rotation.C - rotation.D * rotation.D));
            // Angle B about Y; at B = ±90 the sine reaches ±1 and A and C no longer separate
            // uniquely, only their combination is fixed there.
            double angle2 = (180.0 / Math.PI) * Math.Asin(2.0 * (rotation.A * rotation.C - rotation.B * rotation.D));
            // Angle C about X; for the 90° Z turn above, both B and C come out 0.
            double angle3 = (180.0 / Math.PI) * Math.Atan2((rotation.C * rotation.D + rotation.A * rotation.B), (0.5 - rotation.B * rotation.B - rotation.C * rotation.C));

            // Order is X, Y, Z, A, B, C, each rounded to roundingDigitCount decimals; with the
            // default 3, 12.34567 becomes 12.346.
            return new double[]
            {
                Math.Round(frame.Origin.X, roundingDigitCount),
                Math.Round(frame.Origin.Y, roundingDigitCount),
                Math.Round(frame.Origin.Z, roundingDigitCount),
                Math.Round(angle1, roundingDigitCount),
                Math.Round(angle2, roundingDigitCount),
                Math.Round(angle3, roundingDigitCount)
            };
        }

        public static double[] ComputeXYZABCFromFrame(Plane frame, Plane referenceFrame, int roundingDigitCount = 3)
        {
            // Mapping referenceFrame onto WorldXY carries the frame into reference coordinates;
            // Plane is a value type, so only this local copy changes and the caller's frame is
            // left as it was.
            frame.Transform(Transform.PlaneToPlane(referenceFrame, Plane.WorldXY));
            return ComputeXYZABCFromFrame(frame, roundingDigitCount);
        }

        /// <summary>
        /// Builds a frame at offset (x, y, z) along referenceFrame's axes and turns it by A, B, C
        /// degrees; it inverts ComputeXYZABCFromFrame for the same reference.
        /// </summary>
        public static Plane ComputeFrameFromXYZABC(double x, double y, double z, double a, double b, double c, Plane referenceFrame)
        {
            double deg2rad = Math.PI / 180.0;

            // Starts parallel to referenceFrame, so zero angles give the reference orientation
            // moved by the offset; x = 100 on WorldXY gives origin (100, 0, 0).
            Plane frame = new Plane(referenceFrame.Origin + x * referenceFrame.XAxis + y * referenceFrame.YAxis + z * referenceFrame.ZAxis, referenceFrame.XAxis, referenceFrame.YAxis);
            // Each rotation reads the plane's current axes, so B turns about the Y left by A and C
            // about the X left by both; swapping these three lines changes the result for non-zero
            // angles.
            frame.Rotate(deg2rad * a, frame.ZAxis, frame.Origin);
            frame.Rotate(deg2rad * b, frame.YAxis, frame.Origin);
            frame.Rotate(deg2rad * c, frame.XAxis, frame.Origin);

            return frame;
        }

        /// <summary>
        /// Shorthand with WorldXY as the reference.
        /// </summary>
        public static Plane ComputeFrameFromXYZABC(double x, double y, double z, double a, double b, double c)
        {
            return ComputeFrameFromXYZABC(x, y, z, a, b, c, Plane.WorldXY);
        }

        /// <summary>
        /// Each factory call decodes its Base64 resource strings again and deserializes them with
        /// GH_Convert, so robots from separate calls hold separate geometry objects; arguments are
        /// pivots A1 to A6, then geometry for base and A1 to A6, then colors in the same order.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_10_R1100()
        {
            // All pivots lie at Y = 0, so the sideways shoulder correction in inverse kinematics
            // is zero for this arm; each color list matches its geometry list in length, so no
            // padding occurs.
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(25.0, 0.0, 400.0),
                new Point3d(25.0, 0.0, 960),
                new Point3d(25, 0.0, 995),
                new Point3d(540.0, 0.0, 995),
                new Point3d(620.0, 0.0, 995),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A1_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A2_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A2_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A3_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_10_R1100_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// A5 lies 145 above A3 and 820 along X, so the geometric angle at A3 between A2 and A5,
        /// which inverse kinematics adds to A3, is not a right angle here; link A3 has five parts,
        /// the first orange and the rest dark grey.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_30_HA()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(350.0, 0.0, 815.0),
                new Point3d(350.0, 0.0, 1665.0),
                new Point3d(815, 0.0, 1810.0),
                new Point3d(1170.0, 0.0, 1810.0),
                new Point3d(1340.0, 0.0, 1810.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A1_01)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A1_02)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A3_01)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A3_02)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A3_03)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A3_04)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A4_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_30_HA_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// A4 (Z 2290) lies 55 below A3 (Z 2345), a downward step of the forearm that enters
        /// inverse kinematics through LO and the A3 angle offset.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_500_3()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(500.0, 0.0, 1045.0),
                new Point3d(500.0, 0.0, 2345),
                new Point3d(500, 0.0, 2290.0),
                new Point3d(1525.0, 0.0, 2290.0),
                new Point3d(1815.0, 0.0, 2290.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A5_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A5_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_500_3_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// A4 sits 944.5 along X from A3 but at A5's height; A4 turns about X, so its X position
        /// leaves the kinematics unchanged, and inverse kinematics uses A4 only for the forearm
        /// direction towards A5.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_120_R2700()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(350.0, 0.0, 675.0),
                new Point3d(350.0, 0.0, 1825),
                new Point3d(1294.5, 0.0, 1784.0),
                new Point3d(1550.0, 0.0, 1784.0),
                new Point3d(1765.0, 0.0, 1784.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A4_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R2700_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// A1's pivot sits at Z 215; joint 1 turns about a vertical axis, so only its X and Y enter
        /// forward and inverse kinematics.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_120_R3900()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 215.0),
                new Point3d(750.0, 0.0, 590.0),
                new Point3d(750.0, 0.0, 1940),
                new Point3d(750, 0.0, 1899.0),
                new Point3d(2550.0, 0.0, 1899.0),
                new Point3d(2765.0, 0.0, 1899.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A4_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_120_R3900_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// Links A3 and A4 are split into five parts each, so their color lists carry five entries
        /// and get no LightGray padding.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_125_2()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 477.0),
                new Point3d(410.0, 0.0, 865.0),
                new Point3d(410.0, 0.0, 1865),
                new Point3d(900, 0.0, 1910.0),
                new Point3d(1410.0, 0.0, 1910.0),
                new Point3d(1640.0, 0.0, 1910.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A1_01)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A1_02)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A3_01)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A3_02)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A3_03)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A3_04)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A4_01)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A4_02)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A4_03)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A4_04)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_125_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// Here LN, from A2 to A3, is 1250 and J, from A5 to A6, is 230; J is the distance inverse
        /// kinematics steps back from the flange to reach the wrist center.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_210_R2700()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(350.0, 0.0, 750.0),
                new Point3d(350.0, 0.0, 2000),
                new Point3d(1200, 0.0, 1945.0),
                new Point3d(1450.0, 0.0, 1945.0),
                new Point3d(1680.0, 0.0, 1945.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R2700_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// A4 shares X with A3 (350) while A5 is 1400 further along X and 41 lower, so LO in
        /// inverse kinematics is sqrt(1400² + 41²) ≈ 1400.6.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_210_R3100()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(350.0, 0.0, 675.0),
                new Point3d(350.0, 0.0, 2025),
                new Point3d(350, 0.0, 1984.0),
                new Point3d(1750.0, 0.0, 1984.0),
                new Point3d(1990.0, 0.0, 1984.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A2_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A2_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_210_R3100_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        /// <summary>
        /// Uses the same A1 to A3 pivots as Create_KR_500_3 but puts A4 to A6 further out along X,
        /// with J = 2065 - 1775 = 290.
        /// </summary>
        public static SphericalWrist6AxisRobot Create_KR_420_R3080()
        {
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(500.0, 0.0, 1045.0),
                new Point3d(500.0, 0.0, 2345),
                new Point3d(700, 0.0, 2290.0),
                new Point3d(1775.0, 0.0, 2290.0),
                new Point3d(2065.0, 0.0, 2290.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A1_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A1_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A2_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A2_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A3_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A3_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.KUKA_KR_420_R3080_A6_00)) },
                new List<Color>() { ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange, ColorKUKABlack },
                new List<Color>() { ColorKUKAOrange },
                new List<Color>() { ColorKUKABlack }
                );
        }

        //from rhino copy paste from robotstudio exported json
        public static SphericalWrist6AxisRobot Create_Staubli_TX60L()
        {
            // A3 to A6 sit at Y = 20, so inverse kinematics computes a non-zero shoulder
            // correction for joint 1; every link is WhiteSmoke except A6, which uses the dark grey
            // constant.
            return new SphericalWrist6AxisRobot(
                new Point3d(0.0, 0.0, 0.0),
                new Point3d(0.0, 0.0, 375.0),
                new Point3d(0.0, 20.0, 775),
                new Point3d(0, 20.0, 775.0),
                new Point3d(450.0, 20.0, 775.0),
                new Point3d(520.0, 20.0, 775.0),
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A0_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A1_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A2_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A3_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A4_00)), GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A4_01)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A5_00)) },
                new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Properties.Resources.Staubli_TX60L_A6_00)) },
                new List<Color>() { Color.WhiteSmoke },
                new List<Color>() { Color.WhiteSmoke },
                new List<Color>() { Color.WhiteSmoke },
                new List<Color>() { Color.WhiteSmoke },
                new List<Color>() { Color.WhiteSmoke, Color.WhiteSmoke },
                new List<Color>() { Color.WhiteSmoke },
                new List<Color>() { ColorKUKABlack }
                );
        }

        #endregion Static Constructors

        /// <summary>
        /// Read on each pose and inverse-kinematics call; nothing derived from it is cached, so a
        /// new value takes effect on the next call.
        /// </summary>
        public EndEffector EndEffector
        {
            get { return endEffector; }
            set { endEffector = value; }
        }

        /// <summary>
        /// Read on each pose and inverse-kinematics call, so changing it moves the whole arm
        /// without rebuilding any geometry.
        /// </summary>
        public Plane RobRootFrame
        {
            get { return robRootFrame; }
            set { robRootFrame = value; }
        }

        /// <summary>
        /// Returns the stored list itself; editing it changes what later pose calls produce, and
        /// after Duplicate the edit shows in both robots.
        /// </summary>
        public List<GeometryBase> GeometryBase
        {
            get { return geometryBase; }
        }

        public List<GeometryBase> GeometryA1
        {
            get { return geometryA1; }
        }

        public List<GeometryBase> GeometryA2
        {
            get { return geometryA2; }
        }

        public List<GeometryBase> GeometryA3
        {
            get { return geometryA3; }
        }

        public List<GeometryBase> GeometryA4
        {
            get { return geometryA4; }
        }

        public List<GeometryBase> GeometryA5
        {
            get { return geometryA5; }
        }

        public List<GeometryBase> GeometryA6
        {
            get { return geometryA6; }
        }

        /// <summary>
        /// Returns the padded list; materials were built from these colors in the constructor, so
        /// later edits here do not reach Materials.
        /// </summary>
        public List<Color> ColorBase
        {
            get { return colorBase; }
        }

        public List<Color> ColorA1
        {
            get { return colorA1; }
        }

        public List<Color> ColorA2
        {
            get { return colorA2; }
        }

        public List<Color> ColorA3
        {
            get { return colorA3; }
        }

        public List<Color> ColorA4
        {
            get { return colorA4; }
        }

        public List<Color> ColorA5
        {
            get { return colorA5; }
        }

        public List<Color> ColorA6
        {
            get { return colorA6; }
        }

        /// <summary>
        /// Entries follow the order in which the pose methods append posed geometry; end-effector
        /// geometry, appended after A6, has no entry here.
        /// </summary>
        public List<DisplayMaterial> Materials
        {
            get { return materials; }
        }

        #region Constructors

        private SphericalWrist6AxisRobot()
        {
        }

        /// <summary>
        /// Geometry lists must be non-null because their Count is read below, while any color list
        /// may be null and then starts empty.
        /// </summary>
        public SphericalWrist6AxisRobot(Point3d pivotA1, Point3d pivotA2, Point3d pivotA3, Point3d pivotA4, Point3d pivotA5, Point3d pivotA6,
            List<GeometryBase> geometryBase, List<GeometryBase> geometryA1, List<GeometryBase> geometryA2, List<GeometryBase> geometryA3,
            List<GeometryBase> geometryA4, List<GeometryBase> geometryA5, List<GeometryBase> geometryA6,
            List<Color> colorBase = null, List<Color> colorA1 = null, List<Color> colorA2 = null, List<Color> colorA3 = null,
            List<Color> colorA4 = null, List<Color> colorA5 = null, List<Color> colorA6 = null)
        {
            this.pivotA1 = pivotA1;
            this.pivotA2 = pivotA2;
            this.pivotA3 = pivotA3;
            this.pivotA4 = pivotA4;
            this.pivotA5 = pivotA5;
            this.pivotA6 = pivotA6;

            // Home axis frames; A2, A3 and A5 share the XZ orientation because all three turn
            // about Y in forward kinematics, and A4 and A6 share YZ because both turn about X.
            this.frameA1 = new Plane(pivotA1, Vector3d.XAxis, Vector3d.YAxis);
            this.frameA2 = new Plane(pivotA2, Vector3d.XAxis, Vector3d.ZAxis);
            this.frameA3 = new Plane(pivotA3, Vector3d.XAxis, Vector3d.ZAxis);
            this.frameA4 = new Plane(pivotA4, Vector3d.YAxis, Vector3d.ZAxis);
            this.frameA5 = new Plane(pivotA5, Vector3d.XAxis, Vector3d.ZAxis);
            this.frameA6 = new Plane(pivotA6, Vector3d.YAxis, Vector3d.ZAxis);

            this.geometryBase = geometryBase;
            this.geometryA1 = geometryA1;
            this.geometryA2 = geometryA2;
            this.geometryA3 = geometryA3;
            this.geometryA4 = geometryA4;
            this.geometryA5 = geometryA5;
            this.geometryA6 = geometryA6;

            this.colorBase = colorBase;
            this.colorA1 = colorA1;
            this.colorA2 = colorA2;
            this.colorA3 = colorA3;
            this.colorA4 = colorA4;
            this.colorA5 = colorA5;
            this.colorA6 = colorA6;
            // A null list is replaced by a new empty one; a list passed in is used as is, so the
            // padding below appends to the caller's list.
            if (this.colorBase == null)
            {
                this.colorBase = new List<Color>();
            }
            if (this.colorA1 == null)
            {
                this.colorA1 = new List<Color>();
            }
            if (this.colorA2 == null)
            {
                this.colorA2 = new List<Color>();
            }
            if (this.colorA3 == null)
            {
                this.colorA3 = new List<Color>();
            }
            if (this.colorA4 == null)
            {
                this.colorA4 = new List<Color>();
            }
            if (this.colorA5 == null)
            {
                this.colorA5 = new List<Color>();
            }
            if (this.colorA6 == null)
            {
                this.colorA6 = new List<Color>();
            }

            // Appends LightGray from the current color count up to the geometry count; one color
            // for three geometries adds two. A longer color list stays as it is and yields extra
            // materials, shifting the pairing of later links.
            for (int i = this.colorBase.Count; i < this.geometryBase.Count; i++)
            {
                this.colorBase.Add(Color.LightGray);
            }

            for (int i = this.colorA1.Count; i < this.geometryA1.Count; i++)
            {
                this.colorA1.Add(Color.LightGray);
            }

            for (int i = this.colorA2.Count; i < this.geometryA2.Count; i++)
            {
                this.colorA2.Add(Color.LightGray);
            }

            for (int i = this.colorA3.Count; i < this.geometryA3.Count; i++)
            {
                this.colorA3.Add(Color.LightGray);
            }

            for (int i = this.colorA4.Count; i < this.geometryA4.Count; i++)
            {
                this.colorA4.Add(Color.LightGray);
            }

            for (int i = this.colorA5.Count; i < this.geometryA5.Count; i++)
            {
                this.colorA5.Add(Color.LightGray);
            }

            for (int i = this.colorA6.Count; i < this.geometryA6.Count; i++)
            {
                this.colorA6.Add(Color.LightGray);
            }

            // Materials are flattened in the order Base, A1 to A6, the same order as the
            // TransformGeometries calls in the pose methods.
            this.materials = new List<DisplayMaterial>();
            // Every material takes the link color as its first color, LightGray second, black for
            // the next two, this shine and 0.0 as the last argument.
            double shine = 20.0;
            foreach (Color color in this.colorBase)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA1)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA2)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA3)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA4)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA5)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }

            foreach (Color color in this.colorA6)
            {
                materials.Add(new DisplayMaterial(color, Color.LightGray, Color.Black, Color.Black, shine, 0.0));
            }
        }

        #endregion Constructors

        #region Instance Methods

        /// <summary>
        /// A copy of this robot that shares its geometry and materials, whose end effector and RobRoot frame are set apart from this one's.
        /// </summary>
        public SphericalWrist6AxisRobot Duplicate()
        {
            // Value fields such as pivots, frames and RobRoot are copied, while the lists and the
            // end effector object are shared by reference, so editing list contents through one
            // robot shows in the other.
            return (SphericalWrist6AxisRobot)MemberwiseClone();
        }

        /// <summary>
        /// Same forward kinematics as the overload with axisFrames, without that output; the
        /// attribute makes callers get an obsolete warning.
        /// </summary>
        [Obsolete]
        public List<GeometryBase> ComputePoseFromAxisValues(List<double> axisValues, out Plane tcpFrame)
        {
            // Exactly six values, in degrees for A1 to A6 in order; each is converted with
            // Util.ToRadian below.
            if (axisValues.Count != 6)
            {
                throw new Exception("The number of input axis values must be 6");
            }

            // Only the first value is checked; the inverse solver fills all six with NaN when a
            // target is out of reach, so passing that result here yields null and an unset TCP
            // frame.
            if (double.IsNaN(axisValues[0]))
            {
                tcpFrame = Plane.Unset;
                return null;
            }

            List<GeometryBase> posedGeometries = new List<GeometryBase>();
            // Every later step multiplies on the right, so a point is first rotated by the latest
            // joint, then by each earlier one, then placed by RobRoot; that is why each rotation
            // can use its pivot at the home position.
            Transform transform = Transform.PlaneToPlane(Plane.WorldXY, robRootFrame);
            TransformGeometries(geometryBase, transform, posedGeometries);

            // A1 turns about Z through pivotA1 with the sign negated, so a positive value turns
            // clockwise when viewed from above.
            transform *= Transform.Rotation(Util.ToRadian(-axisValues[0]), Vector3d.ZAxis, pivotA1);
            TransformGeometries(geometryA1, transform, posedGeometries);

            // The +90 on A2 and -90 on A3 mean that axis values (0, -90, 90, 0, 0, 0) make both
            // rotations zero and the arm stays exactly as modeled.
            transform *= Transform.Rotation(Util.ToRadian(axisValues[1] + 90), Vector3d.YAxis, pivotA2);
            TransformGeometries(geometryA2, transform, posedGeometries);

            transform *= Transform.Rotation(Util.ToRadian(axisValues[2] - 90), Vector3d.YAxis, pivotA3);
            TransformGeometries(geometryA3, transform, posedGeometries);

            // A4 and A6 turn about X with negated sign and A5 about Y without; the inverse solver
            // undoes these same signs.
            transform *= Transform.Rotation(Util.ToRadian(-axisValues[3]), Vector3d.XAxis, pivotA4);
            TransformGeometries(geometryA4, transform, posedGeometries);

            transform *= Transform.Rotation(Util.ToRadian(axisValues[4]), Vector3d.YAxis, pivotA5);
            TransformGeometries(geometryA5, transform, posedGeometries);

            transform *= Transform.Rotation(Util.ToRadian(-axisValues[5]), Vector3d.XAxis, pivotA6);
            TransformGeometries(geometryA6, transform, posedGeometries);

            // Without a tool the TCP is the flange plane at pivotA6 with X = -Z and Y = Y, whose
            // normal points along +X, out of the wrist at home.
            if (endEffector == null)
            {
                tcpFrame = new Plane(pivotA6, -Vector3d.ZAxis, Vector3d.YAxis);
                tcpFrame.Transform(transform);
            }
            else
            {
                // Maps the tool's MountingFrame onto that flange plane and applies it before the
                // arm transform, so tool geometry and TCP are taken in the tool's own coordinates.
                transform = Transform.Multiply(transform, Transform.PlaneToPlane(endEffector.MountingFrame, new Plane(pivotA6, -Vector3d.ZAxis, Vector3d.YAxis)));
                TransformGeometries(endEffector.Geometry, transform, posedGeometries);

                // The TCP frame is a copy of the Plane value, so transforming it here leaves the
                // end effector's stored frame unchanged.
                tcpFrame = endEffector.TcpFrame;
                tcpFrame.Transform(transform);
            }

            return posedGeometries;
        }

        /// <summary>
        /// Returns posed copies of all geometry, base first, then A1 to A6, then any tool, plus the
        /// TCP frame and one posed frame per joint.
        /// </summary>
        public List<GeometryBase> ComputePoseFromAxisValues(List<double> axisValues, out Plane tcpFrame, out List<Plane> axisFrames)
        {
            if (axisValues.Count != 6)
            {
                throw new Exception("The number of input axis values must be 6");
            }

            if (double.IsNaN(axisValues[0]))
            {
                tcpFrame = Plane.Unset;
                axisFrames = null;
                return null;
            }

            List<GeometryBase> posedGeometries = new List<GeometryBase>();
            // Starts from the home frames; each is replaced by its posed copy right after its
            // joint's rotation is added. Because a frame's normal is its joint's axis through its
            // origin, origin and normal follow only earlier joints while the in-plane axes also
            // show the joint's own angle.
            axisFrames = new List<Plane>() { frameA1, frameA2, frameA3, frameA4, frameA5, frameA6 };
            Transform transform = Transform.PlaneToPlane(Plane.WorldXY, robRootFrame);
            TransformGeometries(geometryBase, transform, posedGeometries);

            transform *= Transform.Rotation(Util.ToRadian(-axisValues[0]), Vector3d.ZAxis, pivotA1);
            TransformGeometries(geometryA1, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 0, transform);

            transform *= Transform.Rotation(Util.ToRadian(axisValues[1] + 90), Vector3d.YAxis, pivotA2);
            TransformGeometries(geometryA2, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 1, transform);

            transform *= Transform.Rotation(Util.ToRadian(axisValues[2] - 90), Vector3d.YAxis, pivotA3);
            TransformGeometries(geometryA3, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 2, transform);

            transform *= Transform.Rotation(Util.ToRadian(-axisValues[3]), Vector3d.XAxis, pivotA4);
            TransformGeometries(geometryA4, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 3, transform);

            transform *= Transform.Rotation(Util.ToRadian(axisValues[4]), Vector3d.YAxis, pivotA5);
            TransformGeometries(geometryA5, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 4, transform);

            transform *= Transform.Rotation(Util.ToRadian(-axisValues[5]), Vector3d.XAxis, pivotA6);
            TransformGeometries(geometryA6, transform, posedGeometries);
            TransformAxisFrame(axisFrames, 5, transform);

            if (endEffector == null)
            {
                tcpFrame = new Plane(pivotA6, -Vector3d.ZAxis, Vector3d.YAxis);
                tcpFrame.Transform(transform);
            }
            else
            {
                transform = Transform.Multiply(transform, Transform.PlaneToPlane(endEffector.MountingFrame, new Plane(pivotA6, -Vector3d.ZAxis, Vector3d.YAxis)));
                TransformGeometries(endEffector.Geometry, transform, posedGeometries);

                tcpFrame = endEffector.TcpFrame;
                tcpFrame.Transform(transform);
            }

            return posedGeometries;
        }

        public List<GeometryBase> ComputePoseFromAxisValues(List<double> axisValues)
        {
            // Both frame outputs are discarded; a NaN first value still returns null.
            return ComputePoseFromAxisValues(axisValues, out Plane dummyFrame, out List<Plane> dummyFrames);
        }

        /// <summary>
        /// Inverse kinematics: six axis values in degrees that bring the TCP, or the bare flange,
        /// to targetTcpFrame, or six NaN when the wrist center is out of reach. axisToggles needs
        /// at least three entries: [0] turns A1 by 180 to reach over the back, [1] picks the other
        /// triangle solution for A2 and A3, [2] flips the wrist.
        /// </summary>
        public List<double> ComputeAxisValuesFromTargetTcpFrame(Plane targetTcpFrame, List<bool> axisToggles)
        {
            // Every entry is overwritten on the success path; the unreachable case returns a fresh
            // NaN list instead.
            List<double> axisValues = new List<double>()
            {
                double.NaN,
                double.NaN,
                double.NaN,
                double.NaN,
                double.NaN,
                double.NaN
            };

            // Link lengths from the home pivots: LN from A2 to A3, LO from A3 to the wrist center
            // A5, J from A5 to the flange A6. For Create_KR_10_R1100 these are 560, about 516.19
            // and 80.
            double LN = pivotA2.DistanceTo(pivotA3);
            double LO = pivotA3.DistanceTo(pivotA5);
            double J = pivotA5.DistanceTo(pivotA6);
            // Angle at A3 between the directions to A2 and to A5, in degrees; it is added with 90
            // to the A3 result so a bent home forearm is accounted for.
            double A3_90offset = Util.ToDegree(Util.GetAngleBetweenTwoVectors(pivotA2 - pivotA3, pivotA5 - pivotA3));


            // Expresses the target in the arm's base coordinates, undoing the RobRoot placement of
            // forward kinematics; targetTcpFrame is a local copy, so the caller's plane is
            // untouched.
            targetTcpFrame.Transform(Transform.PlaneToPlane(robRootFrame, Plane.WorldXY));
            Plane wristFrame;
            // With a tool, the required flange pose is the mounting frame moved by the rigid
            // motion that carries the tool's TCP frame onto the target.
            if (endEffector != null)
            {
                wristFrame = endEffector.MountingFrame;
                wristFrame.Transform(Transform.PlaneToPlane(endEffector.TcpFrame, targetTcpFrame));
            }
            else
            {
                wristFrame = targetTcpFrame;
            }

            // Steps back J along the flange Z axis to the wrist center; in forward kinematics the
            // flange normal points from A5 towards A6, so J = 80 lands the origin on A5.
            wristFrame.Origin = wristFrame.Origin - wristFrame.ZAxis * J;

            // Horizontal vector from the A1 axis to the wrist center; only X and Y of pivotA1
            // enter.
            Vector3d v = new Vector3d(wristFrame.OriginX - pivotA1.X, wristFrame.OriginY - pivotA1.Y, 0.0);
            // Shoulder correction for A3 sitting sideways off the A1 axis: zero when pivotA3.Y
            // equals pivotA1.Y; for an offset of 20 and |v| = 500 it is asin(0.04) ≈ 2.29°. If |v|
            // is below the offset, Asin yields NaN.
            double ax = Math.Asin((pivotA3.Y - pivotA1.Y) / v.Length);
            if (!axisToggles[0])
            {
                ax = -ax;
            }
            v.Rotate(ax, Vector3d.ZAxis);
            // A1 is the angle from X to the corrected direction measured about -Z, matching the
            // negated A1 rotation of forward kinematics.
            axisValues[0] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, v, -Vector3d.ZAxis));
            // The back-over branch adds or subtracts 180 to stay within ±180; 30 becomes -150 and
            // -30 becomes 150.
            if (axisToggles[0])
            {
                axisValues[0] += axisValues[0] < 0 ? 180 : -180;
            }

            // Undoes A1 on the wrist frame, turning the wrist center into the home XZ plane so A2
            // and A3 reduce to a planar triangle.
            wristFrame.Rotate(Util.ToRadian(axisValues[0]), Vector3d.ZAxis, pivotA1);    //ROTATE


            // Vector from the A2 pivot to the wrist center; its length LP is the third side of the
            // triangle with LN and LO.
            Vector3d vAxisA2A4 = wristFrame.Origin - pivotA2;

            double LP = vAxisA2A4.Length;
            // Law of cosines for the angle at A2 between the upper arm and the line to the wrist
            // center. When LP > LN + LO or LP < |LN - LO| the argument leaves [-1, 1] and Acos
            // returns NaN; with the lengths above, LP must lie between about 43.81 and 1076.19.
            double A1_2Offset = Math.Acos((LN * LN + LP * LP - LO * LO) / (2.0 * LN * LP));

            // Unreachable target: all six are NaN, the value the pose methods check for.
            if (double.IsNaN(A1_2Offset))
            {
                return new List<double>()
                {
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    double.NaN
                };
            }
            // A2 is the elevation of the A2-to-wrist line, measured about -Y, plus or minus the
            // triangle angle, negated for the forward sign; toggle 0 swaps which sign toggle 1
            // selects.
            if (axisToggles[0])
            {
                if (axisToggles[1])
                {
                    axisValues[1] = -Util.ToDegree(A1_2Offset + Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, vAxisA2A4, -Vector3d.YAxis));
                }
                else
                {
                    axisValues[1] = -Util.ToDegree(-A1_2Offset + Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, vAxisA2A4, -Vector3d.YAxis));
                }
            }
            else
            {
                if (axisToggles[1])
                {
                    axisValues[1] = -Util.ToDegree(-A1_2Offset + Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, vAxisA2A4, -Vector3d.YAxis));
                }
                else
                {
                    axisValues[1] = -Util.ToDegree(A1_2Offset + Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, vAxisA2A4, -Vector3d.YAxis));
                }
            }
            // A3 from the interior angle at A3 opposite LP, plus 90 and A3_90offset, with the same
            // toggle pairing as A2 so both pick the same elbow; a fully stretched arm, LP = LN +
            // LO, gives an interior angle of 180.
            if (axisToggles[0])
            {
                if (axisToggles[1])
                {
                    axisValues[2] = 90 + A3_90offset - Util.ToDegree(Math.Acos((LN * LN + LO * LO - LP * LP) / (2.0 * LN * LO)));
                }
                else
                {
                    axisValues[2] = 90 + A3_90offset + Util.ToDegree(Math.Acos((LN * LN + LO * LO - LP * LP) / (2.0 * LN * LO)));
                }
            }
            else
            {
                if (axisToggles[1])
                {
                    axisValues[2] = 90 + A3_90offset + Util.ToDegree(Math.Acos((LN * LN + LO * LO - LP * LP) / (2.0 * LN * LO)));
                }
                else
                {
                    axisValues[2] = 90 + A3_90offset - Util.ToDegree(Math.Acos((LN * LN + LO * LO - LP * LP) / (2.0 * LN * LO)));
                }
            }

            // Forearm direction from A4 to A5, used to build a frame at the wrist center that
            // moves with A2 and A3.
            Vector3d v24 = pivotA5 - pivotA4;
            v24.Unitize();
            // With the forearm along +X, as in every factory layout here, X = Y × X = -Z and the
            // normal is +X, the same orientation as the bare flange plane of forward kinematics.
            Plane triPlane = new Plane(pivotA5, Vector3d.CrossProduct(Vector3d.YAxis, v24), Vector3d.YAxis);
            // Applies the A3 then A2 rotations with the forward offsets, giving the forearm frame
            // for the solved angles; A1 is left out because the wrist frame was already turned
            // back by A1.
            triPlane.Rotate(Util.ToRadian(axisValues[2] - 90), Vector3d.YAxis, pivotA3);
            triPlane.Rotate(Util.ToRadian(axisValues[1] + 90), Vector3d.YAxis, pivotA2);


            // Re-expresses the wrist frame relative to that forearm frame, so what remains is the
            // rotation A4, A5 and A6 must produce.
            wristFrame.Transform(Transform.PlaneToPlane(triPlane, Plane.WorldXY));
            // A4 from the wrist Z axis projected onto the local XY plane, measured against local
            // X.
            axisValues[3] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(new Vector3d(wristFrame.ZAxis.X, wristFrame.ZAxis.Y, 0), Vector3d.XAxis));

            // Sign taken from the Y component, matching the negated A4 rotation of forward
            // kinematics.
            if (wristFrame.ZAxis.Y > 0)
            {
                axisValues[3] = -axisValues[3];
            }

            // A5 is the tilt of the wrist Z axis away from local Z, the forearm direction.
            axisValues[4] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(wristFrame.ZAxis, Vector3d.ZAxis));

            // Rebuilds the frame A4 and A5 alone would give, turning -A4 about Z and then A5 about
            // the turned Y, so the leftover twist of wrist X about that frame's Z is A6.
            Plane refA4_5Plane = Plane.WorldXY;
            refA4_5Plane.Rotate(Util.ToRadian(-axisValues[3]), Vector3d.ZAxis);
            refA4_5Plane.Rotate(Util.ToRadian(axisValues[4]), refA4_5Plane.YAxis);

            // Negated to match the negated A6 rotation of forward kinematics.
            axisValues[5] = -Util.ToDegree(Util.GetAngleBetweenTwoVectors(refA4_5Plane.XAxis, wristFrame.XAxis, refA4_5Plane.ZAxis, true));

            // Wrist flip: a half turn about X reverses Y, so (A4 + 180, -A5, A6 - 180) gives the
            // same flange orientation as (A4, A5, A6).
            if (axisToggles[2])
            {
                axisValues[3] += 180;
                axisValues[4] *= -1;
                axisValues[5] -= 180;
            }

            // Wraps each value once by 360 into [-180, 180]; a flipped A4 of 350 becomes -10 and
            // an A6 of -200 becomes 160.
            for (int i = 0; i < 6; i++)
            {
                if (axisValues[i] > 180)
                {
                    axisValues[i] -= 360;
                }
                else if (axisValues[i] < -180)
                {
                    axisValues[i] += 360;
                }
            }

            return axisValues;
        }

        #endregion Instance Methods

        #region Helper Methods

        // Transform a collection of geometries by a transformation
        private static void TransformGeometries(List<GeometryBase> geometries, Transform transform, List<GeometryBase> transformedGeometries)
        {
            // Appends a transformed duplicate of each geometry in list order, so the stored home
            // geometry is never moved and repeated pose calls start from the same shapes.
            foreach (GeometryBase geometry in geometries)
            {
                GeometryBase copyGeometry = geometry.Duplicate();
                copyGeometry.Transform(transform);
                transformedGeometries.Add(copyGeometry);
            }
        }

        /// <summary>
        /// Plane is a value type and the list indexer returns a copy, so the frame is read out,
        /// transformed and written back; transforming axisFrames[index] directly would leave the
        /// list unchanged.
        /// </summary>
        private static void TransformAxisFrame(List<Plane> axisFrames, int index, Transform transform)
        {
            Plane pl = axisFrames[index];
            pl.Transform(transform);
            axisFrames[index] = pl;
        }

        #endregion Helper Methods
    }
}
