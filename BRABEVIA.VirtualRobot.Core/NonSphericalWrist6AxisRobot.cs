/*
 * Models a six-axis arm whose wrist axes do not meet in one point: it poses copies of each link's
 * geometry from joint angles, and it solves joint angles that bring the tool to a target frame.
 * The constructor stores the pivots and geometry, and from them derives two arm lengths and one
 * display material per color. ComputePoseFromAxisValues chains one rotation per axis about the
 * pivots. ComputeAxisValuesFromTargetTcpFrame works the other way and returns angles in degrees
 * under the same convention. Both methods read BaseFrame and the optional EndEffector, and
 * Create_UR10 builds a preset from embedded geometry.
 */
using System;
using System.Collections.Generic;

using Rhino.Display;
using Rhino.Geometry;

using Grasshopper.Kernel;

namespace BRABEVIA.VirtualRobot.Core
{
    /// <summary>
    /// The pivots, lengths and geometry describe the arm in its rest pose, where every joint
    /// rotation is zero. That pose corresponds to axis values 0, -90, -90, 180, -90, 0 because of
    /// the offsets applied in ComputePoseFromAxisValues.
    /// </summary>
    public class NonSphericalWrist6AxisRobot
    {
        /// <summary>
        /// Joint pivot points in rest-pose model coordinates. Each rotation in the pose chain turns
        /// about one of these points, and the inverse solution reads their coordinate differences
        /// as arm and wrist offsets.
        /// </summary>
        private Point3d pivotA1;
        private Point3d pivotA2;
        private Point3d pivotA3;
        private Point3d pivotA4;
        private Point3d pivotA5;
        private Point3d pivotA6;

        private Plane frameA1;
        private Plane frameA2;
        private Plane frameA3;
        private Plane frameA4;
        private Plane frameA5;
        private Plane frameA6;

        /// <summary>
        /// One geometry list for the base and one for each moving link. The lists are stored by
        /// reference, so editing them through the properties changes every later pose.
        /// </summary>
        private List<GeometryBase> geometryBase;
        private List<GeometryBase> geometryA1;
        private List<GeometryBase> geometryA2;
        private List<GeometryBase> geometryA3;
        private List<GeometryBase> geometryA4;
        private List<GeometryBase> geometryA5;
        private List<GeometryBase> geometryA6;

        /// <summary>
        /// Display colors parallel to the geometry lists, padded in the constructor so each list is
        /// at least as long as its geometry list.
        /// </summary>
        private List<System.Drawing.Color> colorBase;
        private List<System.Drawing.Color> colorA1;
        private List<System.Drawing.Color> colorA2;
        private List<System.Drawing.Color> colorA3;
        private List<System.Drawing.Color> colorA4;
        private List<System.Drawing.Color> colorA5;
        private List<System.Drawing.Color> colorA6;

        /// <summary>
        /// Optional tool. When set, its MountingFrame is placed on the flange and its TcpFrame
        /// becomes the reported tool frame in both directions of the solution.
        /// </summary>
        private EndEffector endEffector;

        #region properties
        public EndEffector EndEffector { get { return endEffector; } set { endEffector = value; } }
        /// <summary>
        /// Placement of the robot base in the world. Poses are mapped from WorldXY to this plane,
        /// and targets are mapped back from it before solving.
        /// </summary>
        public Plane BaseFrame { get { return baseFrame; } set { baseFrame = value; } }
        public List<GeometryBase> GeometryBase { get { return geometryBase; } }
        public List<GeometryBase> GeometryA1 { get { return geometryA1; } }
        public List<GeometryBase> GeometryA2 { get { return geometryA2; } }
        public List<GeometryBase> GeometryA3 { get { return geometryA3; } }
        public List<GeometryBase> GeometryA4 { get { return geometryA4; } }
        public List<GeometryBase> GeometryA5 { get { return geometryA5; } }
        public List<GeometryBase> GeometryA6 { get { return geometryA6; } }
        public List<System.Drawing.Color> ColorBase { get { return colorBase; } }
        public List<System.Drawing.Color> ColorA1 { get { return colorA1; } }
        public List<System.Drawing.Color> ColorA2 { get { return colorA2; } }
        public List<System.Drawing.Color> ColorA3 { get { return colorA3; } }
        public List<System.Drawing.Color> ColorA4 { get { return colorA4; } }
        public List<System.Drawing.Color> ColorA5 { get { return colorA5; } }
        public List<System.Drawing.Color> ColorA6 { get { return colorA6; } }
        /// <summary>
        /// Built once in the constructor. Changing a color list afterwards does not rebuild these
        /// materials.
        /// </summary>
        public List<DisplayMaterial> Materials { get { return materials; } }
        #endregion

        /// <summary>
        /// The constructor replaces this list, so this initializer only matters until the
        /// constructor runs.
        /// </summary>
        List<DisplayMaterial> materials = new List<DisplayMaterial>();

        private Plane baseFrame = Plane.WorldXY;

        /// <summary>
        /// Arm lengths used in the law-of-cosines solution. They stay NaN until the constructor
        /// derives them from the pivots.
        /// </summary>
        private double d23 = double.NaN;
        private double d34 = double.NaN;

        /// <summary>
        /// The geometry lists must not be null, because their Count is read when the colors are
        /// padded. Color lists that are passed in are padded in place, so the caller's lists gain
        /// entries.
        /// </summary>
        public NonSphericalWrist6AxisRobot(Point3d pivotA1,
                                           Point3d pivotA2,
                                           Point3d pivotA3,
                                           Point3d pivotA4,
                                           Point3d pivotA5,
                                           Point3d pivotA6,
                                           List<GeometryBase> geometryBase,
                                           List<GeometryBase> geometryA1,
                                           List<GeometryBase> geometryA2,
                                           List<GeometryBase> geometryA3,
                                           List<GeometryBase> geometryA4,
                                           List<GeometryBase> geometryA5,
                                           List<GeometryBase> geometryA6,
                                           List<System.Drawing.Color> colorBase = null,
                                           List<System.Drawing.Color> colorA1 = null,
                                           List<System.Drawing.Color> colorA2 = null,
                                           List<System.Drawing.Color> colorA3 = null,
                                           List<System.Drawing.Color> colorA4 = null,
                                           List<System.Drawing.Color> colorA5 = null,
                                           List<System.Drawing.Color> colorA6 = null)
        {
            this.pivotA1 = pivotA1;
            this.pivotA2 = pivotA2;
            this.pivotA3 = pivotA3;
            this.pivotA4 = pivotA4;
            this.pivotA5 = pivotA5;
            this.pivotA6 = pivotA6;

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

            // A missing color list becomes empty, so the padding below fills it entirely with
            // LightGray.
            if (this.colorBase == null) this.colorBase = new List<System.Drawing.Color>();
            if (this.colorA1 == null) this.colorA1 = new List<System.Drawing.Color>();
            if (this.colorA2 == null) this.colorA2 = new List<System.Drawing.Color>();
            if (this.colorA3 == null) this.colorA3 = new List<System.Drawing.Color>();
            if (this.colorA4 == null) this.colorA4 = new List<System.Drawing.Color>();
            if (this.colorA5 == null) this.colorA5 = new List<System.Drawing.Color>();
            if (this.colorA6 == null) this.colorA6 = new List<System.Drawing.Color>();

            // The padding starts at the current color count. A color list that is already longer
            // than its geometry list keeps its extra entries, and then the material order no
            // longer lines up one-to-one with the geometry.
            for (int i = this.colorBase.Count; i < this.geometryBase.Count; i++) this.colorBase.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA1.Count; i < this.geometryA1.Count; i++) this.colorA1.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA2.Count; i < this.geometryA2.Count; i++) this.colorA2.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA3.Count; i < this.geometryA3.Count; i++) this.colorA3.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA4.Count; i < this.geometryA4.Count; i++) this.colorA4.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA5.Count; i < this.geometryA5.Count; i++) this.colorA5.Add(System.Drawing.Color.LightGray);
            for (int i = this.colorA6.Count; i < this.geometryA6.Count; i++) this.colorA6.Add(System.Drawing.Color.LightGray);

            // Materials are added in base, A1 through A6 order, which is the same order in which
            // ComputePoseFromAxisValues emits geometry. When no color list was longer than its
            // geometry list, material i therefore belongs to pose geometry i.
            this.materials = new List<DisplayMaterial>();
            double shine = 20;
            foreach (System.Drawing.Color color in this.colorBase) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA1) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA2) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA3) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA4) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA5) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));
            foreach (System.Drawing.Color color in this.colorA6) this.materials.Add(new DisplayMaterial(color, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.Black, shine, 0));

            // Assumes the upper arm runs vertically from A2 to A3 and the forearm runs along X
            // from A3 to A4 in the rest pose. For the UR10 preset this gives d23 = 740.7 - 128 =
            // 612.7 and d34 = 571.6 - 0 = 571.6.
            this.d23 = this.pivotA3.Z - this.pivotA2.Z;
            this.d34 = this.pivotA4.X - this.pivotA3.X;
        }

        /// <summary>
        /// Returns the transformed copies in base, A1 through A6 order, followed by any
        /// end-effector geometry. It also returns the tool frame in world coordinates.
        /// </summary>
        public List<GeometryBase> ComputePoseFromAxisValues(List<double> axisValues, out Plane tcpFrame)
        {
            // Throws on a wrong count, but a NaN first value is accepted and yields null with an
            // unset tcpFrame. This is how the six-NaN failure result of the inverse solution
            // passes through without an exception.
            if (axisValues.Count != 6) throw new Exception("The number of input axis values must be 6");
            if (double.IsNaN(axisValues[0]))
            {
                tcpFrame = Plane.Unset;
                return null;
            }

            List<GeometryBase> poseGeometries = new List<GeometryBase>();

            // Each later joint rotation is multiplied on the right, so it acts first, in rest-pose
            // coordinates about its fixed pivot. The earlier joints and the base placement are
            // then applied on top of it.
            Transform trans = Transform.PlaneToPlane(Plane.WorldXY, this.baseFrame);

            TransformGeometries(geometryBase, trans, poseGeometries);

            // Rotation offsets of 0, +90, +90, -180, +90 and 0 degrees make the rest pose
            // correspond to axis values 0, -90, -90, 180, -90, 0. For example, axis 2 at -90 gives
            // a rotation of 0 about -Y through pivotA2.
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[0]), Vector3d.ZAxis, this.pivotA1));
            TransformGeometries(geometryA1, trans, poseGeometries);
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[1] + 90), -Vector3d.YAxis, this.pivotA2));
            TransformGeometries(geometryA2, trans, poseGeometries);
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[2] + 90), -Vector3d.YAxis, this.pivotA3));
            TransformGeometries(geometryA3, trans, poseGeometries);
            // Axes 2, 3 and 4 all turn about -Y, so they are parallel, while axis 5 turns about -Z
            // and axis 6 about X.
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[3] - 180), -Vector3d.YAxis, this.pivotA4));
            TransformGeometries(geometryA4, trans, poseGeometries);
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[4] + 90), -Vector3d.ZAxis, this.pivotA5));
            TransformGeometries(geometryA5, trans, poseGeometries);
            trans = Transform.Multiply(trans, Transform.Rotation(Util.ToRadian(axisValues[5]), Vector3d.XAxis, this.pivotA6));
            TransformGeometries(geometryA6, trans, poseGeometries);

            // The flange plane sits at pivotA6 with X along world Y and Y along world Z. Its
            // normal is therefore world X, the axis-6 direction.
            if (this.endEffector == null)
            {
                tcpFrame = new Plane(pivotA6, Vector3d.YAxis, Vector3d.ZAxis);
                tcpFrame.Transform(trans);
            }
            else
            {
                // Adds a placement that maps the tool's MountingFrame onto the rest-pose flange
                // plane, so that the tool geometry and TcpFrame follow the full joint chain.
                trans = Transform.Multiply(trans, Transform.PlaneToPlane(this.EndEffector.MountingFrame, new Plane(pivotA6, Vector3d.YAxis, Vector3d.ZAxis)));
                TransformGeometries(this.EndEffector.Geometry, trans, poseGeometries);
                tcpFrame = this.EndEffector.TcpFrame;
                tcpFrame.Transform(trans);
            }

            return poseGeometries;
        }

        /// <summary>
        /// Convenience overload that discards the tool frame.
        /// </summary>
        public List<GeometryBase> ComputePoseFromAxisValues(List<double> axisValues)
        {
            return ComputePoseFromAxisValues(axisValues, out Plane tcpFrame);
        }

        /// <summary>
        /// Reads axisToggles[0] to pick the base-rotation branch, [1] for the shoulder-angle branch
        /// and [2] for the elbow and wrist direction, so the list needs at least three entries. It
        /// returns six NaN when the A2-to-A3 distance cannot be spanned by d23 and d34.
        /// </summary>
        public List<double> ComputeAxisValuesFromTargetTcpFrame(Plane targetTcpFrame, List<bool> axisToggles)
        {
            // The initial values only size the list, because every entry is overwritten below.
            List<double> axisValues = new List<double> { 0, -90, -90, 180, -90, 0 };

            // Expresses the target in the robot's own frame, the inverse of the base placement
            // used when posing.
            targetTcpFrame.Transform(Transform.PlaneToPlane(this.baseFrame, Plane.WorldXY));

            Plane targetFlangeFrame;

            // With a tool, the flange frame is wherever the MountingFrame lands when the tool's
            // TcpFrame is moved onto the target.
            if (this.endEffector != null)
            {
                targetFlangeFrame = endEffector.MountingFrame;
                targetFlangeFrame.Transform(Transform.PlaneToPlane(endEffector.TcpFrame, targetTcpFrame));
            }
            else
            {
                targetFlangeFrame = targetTcpFrame;
            }

            // Steps back from the flange origin along the flange Z axis by the A5-to-A6 X offset
            // to reach the point named A1. For the UR10 preset this distance is 663.8 - 571.6 =
            // 92.2.
            Point3d A1 = targetFlangeFrame.Origin - targetFlangeFrame.ZAxis * (pivotA6.X - pivotA5.X);
            Vector3d A1RotAxis = new Vector3d(A1.X, A1.Y, 0);
            // The lateral wrist offset -pivotA6.Y (163.9 for UR10) fixes the base angle by
            // trigonometry. For example, with a horizontal distance of 327.8, Acos(0.5) is 60°, so
            // the projected vector turns by 150° with the toggle on and by 30° with it off. A
            // horizontal distance smaller than the offset makes Acos return NaN.
            if (axisToggles[0] == true)
            {
                A1RotAxis.Rotate(Math.Acos(-pivotA6.Y / Math.Sqrt(A1.X * A1.X + A1.Y * A1.Y)) + Util.ToRadian(90), Vector3d.ZAxis);
            }
            else
            {
                A1RotAxis.Rotate(-Math.Acos(-pivotA6.Y / Math.Sqrt(A1.X * A1.X + A1.Y * A1.Y)) + Util.ToRadian(90), Vector3d.ZAxis);
            }

            // The base angle is measured from world X to the rotated vector about Z.
            axisValues[0] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, A1RotAxis, Vector3d.ZAxis, false));
            // Undoing the base rotation brings the problem into the arm's rest-pose plane, where
            // axes 2 to 4 turn about Y. A1 is then recomputed in that plane.
            targetFlangeFrame.Rotate(Util.ToRadian(-axisValues[0]), Vector3d.ZAxis, this.pivotA1);

            A1 = targetFlangeFrame.Origin - targetFlangeFrame.ZAxis * (pivotA6.X - pivotA5.X);

            // Builds a vector in the XZ plane perpendicular to the XZ part of the flange Z axis.
            // Equal toggles 0 and 2 select (Z.z, 0, -Z.x), and unequal toggles select its
            // negation, which picks the wrist-flip solution.
            Vector3d flangeToA3Vec = Vector3d.Unset;
            if (axisToggles[0] == true)
            {
                if (axisToggles[2] == true)
                {
                    flangeToA3Vec = new Vector3d(targetFlangeFrame.ZAxis.Z, 0, -targetFlangeFrame.ZAxis.X);
                }
                else
                {
                    flangeToA3Vec = new Vector3d(-targetFlangeFrame.ZAxis.Z, 0, targetFlangeFrame.ZAxis.X);
                }
            }
            else
            {
                if (axisToggles[2] == true)
                {
                    flangeToA3Vec = new Vector3d(-targetFlangeFrame.ZAxis.Z, 0, targetFlangeFrame.ZAxis.X);
                }
                else
                {
                    flangeToA3Vec = new Vector3d(targetFlangeFrame.ZAxis.Z, 0, -targetFlangeFrame.ZAxis.X);
                }
            }

            flangeToA3Vec.Unitize();
            // The point named A3 lies back from A1 along that vector by the A4-to-A6 Z offset,
            // which is 740.7 - 625 = 115.7 for UR10.
            Point3d A3 = A1 - flangeToA3Vec * (pivotA4.Z - pivotA6.Z);
            // Only the X and Z distance from pivotA2 matters, because axes 2 to 4 are parallel to
            // Y.
            double A2toA3length = new Vector3d(A3.X - pivotA2.X, 0, A3.Z - pivotA2.Z).Length;

            // The shoulder angle is the law-of-cosines angle between d23 and the A2-to-A3 line,
            // with its sign set by toggle 1, plus the direction of that line about Y. For UR10 the
            // reach limit is d23 + d34 = 1184.3, and a length of 1200 drives the Acos argument
            // above 1 to give NaN.
            if (axisToggles[0] == true)
            {
                if (axisToggles[1] == true)
                {
                    axisValues[1] = -Util.ToDegree(-Math.Acos((d23 * d23 + A2toA3length * A2toA3length - d34 * d34) / (2 * d23 * A2toA3length)) +
                                       Util.GetAngleBetweenTwoVectors(-Vector3d.XAxis, new Vector3d(A3.X - pivotA2.X, 0, A3.Z - pivotA2.Z), Vector3d.YAxis, false));
                }
                else
                {
                    axisValues[1] = -Util.ToDegree(Math.Acos((d23 * d23 + A2toA3length * A2toA3length - d34 * d34) / (2 * d23 * A2toA3length)) +
                                                   Util.GetAngleBetweenTwoVectors(-Vector3d.XAxis, new Vector3d(A3.X - pivotA2.X, 0, A3.Z - pivotA2.Z), Vector3d.YAxis, false));
                }
            }
            else
            {
                if (axisToggles[1] == true)
                {
                    axisValues[1] = -180 + Util.ToDegree(-Math.Acos((d23 * d23 + A2toA3length * A2toA3length - d34 * d34) / (2 * d23 * A2toA3length)) +
                                                         Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, new Vector3d(A3.X - pivotA2.X, 0, A3.Z - pivotA2.Z), -Vector3d.YAxis, false));
                }
                else
                {
                    axisValues[1] = -180 + Util.ToDegree(Math.Acos((d23 * d23 + A2toA3length * A2toA3length - d34 * d34) / (2 * d23 * A2toA3length)) +
                                                         Util.GetAngleBetweenTwoVectors(Vector3d.XAxis, new Vector3d(A3.X - pivotA2.X, 0, A3.Z - pivotA2.Z), -Vector3d.YAxis, false));
                }
            }

            // Only axis 2 is checked, and a NaN there aborts the solve with six NaN values, which
            // ComputePoseFromAxisValues turns into a null pose.
            if (double.IsNaN(axisValues[1])) return new List<double>() { double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN };

            // The elbow angle comes from the interior angle opposite the A2-to-A3 line. When that
            // line has length √(d23² + d34²), the interior angle is 90°, giving -90 for equal
            // toggles 0 and 1 and 90 otherwise.
            if (axisToggles[0] == true)
            {
                if (axisToggles[1] == true)
                {
                    axisValues[2] = -180 + Util.ToDegree(Math.Acos((d23 * d23 + d34 * d34 - A2toA3length * A2toA3length) / (2 * d23 * d34)));
                }
                else
                {
                    axisValues[2] = 180 - Util.ToDegree(Math.Acos((d23 * d23 + d34 * d34 - A2toA3length * A2toA3length) / (2 * d23 * d34)));
                }
            }
            else
            {
                if (axisToggles[1] == true)
                {
                    axisValues[2] = 180 - Util.ToDegree(Math.Acos((d23 * d23 + d34 * d34 - A2toA3length * A2toA3length) / (2 * d23 * d34)));
                }
                else
                {
                    axisValues[2] = -180 + Util.ToDegree(Math.Acos((d23 * d23 + d34 * d34 - A2toA3length * A2toA3length) / (2 * d23 * d34)));
                }
            }

            // Gives the forearm direction after axes 2 and 3. In the rest pose, -90 + -90 turns -X
            // by -180° about -Y to +X, which is the direction from pivotA3 to pivotA4.
            Vector3d A3XAxis = -Vector3d.XAxis;
            A3XAxis.Rotate(Util.ToRadian(axisValues[1] + axisValues[2]), -Vector3d.YAxis);
            A3XAxis.Unitize();

            // Axis 4 is the turn from the forearm direction to the wrist vector about -Y, less
            // 90°.
            axisValues[3] = -90 + Util.ToDegree(Util.GetAngleBetweenTwoUnitVectors(A3XAxis, flangeToA3Vec, -Vector3d.YAxis, false));

            // Axis 5 is the angle of the A3-to-flange vector measured from -Y about the reversed
            // wrist vector.
            axisValues[4] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(targetFlangeFrame.Origin - A3, -Vector3d.YAxis, -flangeToA3Vec, false));

            // Rebuilds the axis-6 reference direction after axis 5, so that axis 6 is the
            // remaining twist to the flange X axis about the flange Z axis.
            Vector3d A4YAxis = Vector3d.YAxis;
            A4YAxis.Rotate(Util.ToRadian(axisValues[4] + 90), flangeToA3Vec);

            axisValues[5] = Util.ToDegree(Util.GetAngleBetweenTwoVectors(A4YAxis, targetFlangeFrame.XAxis, targetFlangeFrame.ZAxis, false));

            // A single ±360 shift maps each value into [-180, 180]. For example, 270 becomes -90,
            // while exactly 180 and -180 are kept.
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

        /// <summary>
        /// Pivots are given in the model units of the embedded geometry, and each part is decoded
        /// from a base64 resource into GeometryBase. All seven parts share one opaque gray.
        /// </summary>
        public static NonSphericalWrist6AxisRobot Create_UR10()
        {
            System.Drawing.Color defaultColor = System.Drawing.Color.FromArgb(255, 192, 192, 192);

            return new NonSphericalWrist6AxisRobot(new Point3d(0, 0, 41.3),
                                         new Point3d(0, -86, 128),
                                         new Point3d(0, -107.9, 740.7),
                                         new Point3d(571.6, -109.9, 740.7),
                                         new Point3d(571.6, -163.9, 679),
                                         new Point3d(663.8, -163.9, 625),

                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A0_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A1_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A2_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A3_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A4_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A5_00)) },
                                         new List<GeometryBase>() { GH_Convert.ByteArrayToCommonObject<Rhino.Geometry.GeometryBase>(Convert.FromBase64String(Properties.Resources.UR10_A6_00)) },

                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor },
                                         new List<System.Drawing.Color>() { defaultColor });
        }


        /// <summary>
        /// Duplicates each item before transforming it, so the stored rest-pose geometry is never
        /// moved. The results are appended in input order, and that order is what keeps poses
        /// aligned with Materials.
        /// </summary>
        private static void TransformGeometries(List<GeometryBase> geometries, Transform transform, List<GeometryBase> transformedGeometries)
        {
            foreach (GeometryBase geometry in geometries)
            {
                GeometryBase transformedGeometry = geometry.Duplicate();
                transformedGeometry.Transform(transform);
                transformedGeometries.Add(transformedGeometry);
            }
        }
    }
}
