/*
 * Drives each Grasshopper component of the plugin the way a document would: inputs are set
 * directly or connected to another component's output, the component is solved with ComputeData or
 * ExpireSolution, and the single item of a named output is read back. Components are chained, so
 * robot definitions feed forward and inverse kinematics, and SetFrame feeds GetFrame. Previews are
 * checked through the draw calls recorded on GH_PreviewArgs.Display. Menu choices go through
 * AppendAdditionalMenuItems, and saving and reopening goes through Write and Read on an in-memory
 * GH_Chunk. The helpers keep no state, so each test builds its own components.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper;
using BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents;
using BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace BRABEVIA.VirtualRobot.Tests
{
    /// <summary>Each component, solved and wired as Grasshopper does it.</summary>
    public class ComponentTests
    {
        /// <summary>
        /// Offset from the world origin and tilted: X along world Y, with Y and Z leaning between
        /// world X and Z. A component that ignored its reference frame would therefore give
        /// different numbers from the ones expected.
        /// </summary>
        private static readonly Plane Frame = new Plane(new Point3d(500, 250, -100), new Vector3d(0, 1, 0), new Vector3d(-1, 0, 1));

        /// <summary>
        /// Single throws when the named output holds no item or more than one, so every read
        /// through this helper also checks that exactly one item came out.
        /// </summary>
        private static T Output<T>(GH_Component component, string name) => (T)component.Output(name).Data.Single();

        /// <summary>
        /// Results pass through trigonometry and cannot be compared exactly, so points count as
        /// equal within 1e-6.
        /// </summary>
        private static void AssertSame(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-6, $"expected {expected}, got {actual}");

        /// <summary>
        /// Z follows from X and Y, so planes match when origin, X axis and Y axis match. The axis
        /// vectors are wrapped as points to reuse the point tolerance.
        /// </summary>
        private static void AssertSame(Plane expected, Plane actual)
        {
            AssertSame(expected.Origin, actual.Origin);
            AssertSame(new Point3d(expected.XAxis), new Point3d(actual.XAxis));
            AssertSame(new Point3d(expected.YAxis), new Point3d(actual.YAxis));
        }

        /// <summary>
        /// A single face whose third vertex lies off every axis plane, so a round trip that lost a
        /// coordinate would show.
        /// </summary>
        private static Mesh Triangle()
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.Add(0, 0, 0);
            mesh.Vertices.Add(10, 0, 0);
            mesh.Vertices.Add(0, 20, 30);
            mesh.Faces.AddFace(0, 1, 2);
            return mesh;
        }

        /// <summary>
        /// Builds a fresh context menu on each call, so a Checked state read here reflects the
        /// component's own state rather than an earlier menu. Single fails if the item text is
        /// missing or repeated.
        /// </summary>
        private static ToolStripMenuItem MenuItem(GH_Component component, string text)
        {
            ToolStripDropDown menu = new ToolStripDropDown();
            component.AppendAdditionalMenuItems(menu);
            return menu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        /// <summary>
        /// Acts as saving and reopening a document. The component writes into a chunk and a new
        /// instance reads it back, so only what Write stores carries over to the new instance.
        /// </summary>
        private static T Reopen<T>(T component) where T : GH_Component, new()
        {
            GH_Chunk chunk = new GH_Chunk();
            component.Write(chunk);
            T reopened = new T();
            reopened.Read(chunk);
            return reopened;
        }

        /// <summary>
        /// With no axis values passed, the Axis Values input is left unset, so the result shows the
        /// pose the component uses when none are given.
        /// </summary>
        private static GhcRobotForwardKinematics ForwardKinematics(GH_Component robot, params double[] axisValues)
        {
            GhcRobotForwardKinematics fk = new GhcRobotForwardKinematics();
            fk.Input("Robot").Connect(robot.Output("Robot"));
            if (axisValues.Length > 0)
            {
                fk.Input("Axis Values").SetDataList(axisValues);
            }
            fk.ComputeData();
            return fk;
        }

        [Fact]
        public void ThePluginLoadsAndEveryComponentIsCreated()
        {
            // Every public, non-abstract GH_Component in the plugin assembly is created through
            // its parameterless constructor, so a constructor that throws fails this test.
            GrasshopperAssemblyInfo info = new GrasshopperAssemblyInfo();
            List<GH_Component> components = typeof(GrasshopperAssemblyInfo).Assembly.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(GH_Component)))
                .Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();

            Assert.Equal("Virtual Robot", info.Name);
            // Adding or removing a component changes this count.
            Assert.Equal(23, components.Count);
            Assert.All(components, c => Assert.Equal("VirtualRobot", c.Category));
            // Two of the components are allowed to have no 24 by 24 icon.
            Assert.Equal(21, components.Count(c => c.Icon_24x24 != null && c.Icon_24x24.Size == new Size(24, 24)));
            // These three components are built without inputs.
            Assert.All(components.Where(c => !(c is GhcMeshToText) && !(c is GhcPredefinedEndEffector_Spindle) && !(c is GhcPredefinedEndEffector_FibrePlacement)),
                c => Assert.NotEmpty(c.Inputs));
            Assert.All(components.Where(c => !(c is GhcMeshToText) && !(c is GhcCoordinateFrameDisplay)), c => Assert.NotEmpty(c.Outputs));
        }

        [Fact]
        public void SetFrameAndGetFrameInvertEachOther()
        {
            GhcSetFrame setFrame = new GhcSetFrame();
            setFrame.Input("XYZ Location").SetData(new Point3d(100, 200, 300));
            setFrame.Input("ABC Orientation").SetData(new Vector3d(30, -20, 45));
            setFrame.Input("Reference Frame").SetData(Frame);
            setFrame.ComputeData();
            GhcGetFrame getFrame = new GhcGetFrame();
            getFrame.Input("Frame").Connect(setFrame.Output("Frame"));
            getFrame.Input("Reference Frame").SetData(Frame);
            getFrame.ComputeData();

            // PointAt(100, 200, 300) is Frame's origin plus 100, 200 and 300 times its X, Y and Z
            // axes. GetFrame, measured against the same reference frame, must give back the
            // location and the ABC vector that went in.
            AssertSame(Frame.PointAt(100, 200, 300), Output<Plane>(setFrame, "Frame").Origin);
            AssertSame(new Point3d(100, 200, 300), Output<Point3d>(getFrame, "XYZ Location"));
            AssertSame(new Point3d(30, -20, 45), new Point3d(Output<Vector3d>(getFrame, "ABC Orientation")));
        }

        [Fact]
        public void CoordinateFrameDisplayDrawsThreeArrowsPerFrame()
        {
            GhcCoordinateFrameDisplay display = new GhcCoordinateFrameDisplay();
            // Two frames with three axes each make six arrows.
            display.Input("Coordinate Frame").SetDataList(new[] { Plane.WorldXY, Frame });
            // Single length, width and colour values are applied to all six axes, as the counts
            // and the colour check below show.
            display.Input("Arrow Lengths").SetData(100.0);
            display.Input("Arrow Widths").SetData(3);
            display.Input("Arrow Colors").SetData(Color.Orange);
            display.ComputeData();
            GH_PreviewArgs args = new GH_PreviewArgs();
            display.DrawViewportWires(args);

            // Each axis gives one line of width 3 and one arrow head whose recorded relative size
            // is 20.
            Assert.Equal(6, args.Display.Calls.Count(call => call.Kind == "Line" && call.Size == 3));
            Assert.Equal(6, args.Display.Calls.Count(call => call.Kind == "ArrowHead" && call.Size == 20));
            Assert.All(args.Display.Calls, call => Assert.Equal(Color.Orange.ToArgb(), call.Color.ToArgb()));
            // Calls come in line-then-head pairs. The eleventh and twelfth belong to the second
            // frame's Z axis: its line stops at 80, short of the 100 length by the head's 20, and
            // the head's tip is at the full 100.
            AssertSame(Frame.Origin + Frame.ZAxis * 80, ((Line)args.Display.Calls[10].Geometry).To);
            AssertSame(Frame.Origin + Frame.ZAxis * 100, (Point3d)args.Display.Calls[11].Geometry);
        }

        [Fact]
        public void InterpolateFramesStepsAlongThePathUntilTheLastFrame()
        {
            Plane last = new Plane(new Point3d(100, 100, 0), Vector3d.YAxis, Vector3d.ZAxis);
            GhcInterpolateFrames interpolate = new GhcInterpolateFrames();
            // The path runs 100 along X and then 100 along Y, 200 in all, with the last key frame
            // also turned.
            interpolate.Input("Frames").SetDataList(new[] { Plane.WorldXY, new Plane(new Point3d(100, 0, 0), Vector3d.XAxis, Vector3d.YAxis), last });
            interpolate.Input("Length").SetData(0.0);
            interpolate.Input("Step").SetData(50.0);
            // Reset puts the interpolator back at length 0, so the first frame comes out.
            interpolate.Input("Reset").SetData(true);
            interpolate.ComputeData();
            AssertSame(Plane.WorldXY, Output<Plane>(interpolate, "Frame"));

            // With Reset false, each ExpireSolution(true) solves again and moves one Step further,
            // so the component keeps its position between solutions.
            interpolate.Input("Reset").SetData(false);
            interpolate.ExpireSolution(true);
            // 50 of the 200 long path is 25 percent, still on the first segment, index 0.
            Assert.Equal(25.0, Output<double>(interpolate, "Percent"));
            AssertSame(new Point3d(50, 0, 0), Output<Plane>(interpolate, "Frame").Origin);
            Assert.Equal(0, Output<int>(interpolate, "Current Index"));

            // Three more steps reach 200. The fourth checks that percent and frame hold at the end
            // of the path rather than running past it.
            for (int i = 0; i < 4; i++)
            {
                interpolate.ExpireSolution(true);
            }
            Assert.Equal(100.0, Output<double>(interpolate, "Percent"));
            AssertSame(last, Output<Plane>(interpolate, "Frame"));
        }

        /// <summary>
        /// Fraction 0 and Reset true start at the first key frames. Stepsize PI * 25 is half of the
        /// PI * 50 interval that the rotation limit of 0.01 gives the test's quarter turn (PI / 2 /
        /// 0.01).
        /// </summary>
        private static GhcInterpolateMotion Motion(IEnumerable<Plane> tcpFrames, IEnumerable<Plane> robRootFrames)
        {
            GhcInterpolateMotion motion = new GhcInterpolateMotion();
            motion.Input("TCP Frames").SetDataList(tcpFrames);
            motion.Input("RobRoot Frames").SetDataList(robRootFrames);
            motion.Input("Max. TCP Rotation Rate").SetData(0.01);
            motion.Input("Max. Linear Axis Rate").SetData(1.0);
            motion.Input("Fraction").SetData(0.0);
            motion.Input("Stepsize").SetData(Math.PI * 25);
            motion.Input("Reset").SetData(true);
            motion.ComputeData();
            return motion;
        }

        [Fact]
        public void InterpolateMotionSlowsTheTcpDownWhereItTurnsFasterThanAllowed()
        {
            // The TCP turns a quarter turn over 100 mm: at 0.01 rad/mm the interval is PI * 50 mm long.
            Plane turned = new Plane(new Point3d(100, 0, 0), Vector3d.YAxis, -Vector3d.XAxis);
            // The RobRoot frame is the same at both keys, so only the TCP moves.
            Plane robRoot = new Plane(new Point3d(0, 0, -500), Vector3d.XAxis, Vector3d.YAxis);
            GhcInterpolateMotion motion = Motion(new[] { Plane.WorldXY, turned }, new[] { robRoot, robRoot });
            AssertSame(Plane.WorldXY, Output<Plane>(motion, "Current TCP Frame"));

            motion.Input("Reset").SetData(false);
            motion.ExpireSolution(true);

            // One step of PI * 25 covers half the lengthened interval, so position and rotation
            // are both halfway: origin at 50 and X turned 45 degrees towards Y. Measured on the
            // straight 100 length alone, the same step would have reached about 78.5.
            Plane halfway = new Plane(new Point3d(50, 0, 0), new Vector3d(1, 1, 0), new Vector3d(-1, 1, 0));
            AssertSame(halfway, Output<Plane>(motion, "Current TCP Frame"));
            AssertSame(robRoot, Output<Plane>(motion, "Current RobRoot Frame"));
            Assert.Equal(0, Output<int>(motion, "Current Index"));
        }

        [Fact]
        public void InterpolateMotionRejectsTooFewOrUnmatchedKeyFrames()
        {
            // A single pair of key frames is too few to interpolate.
            GhcInterpolateMotion single = Motion(new[] { Plane.WorldXY }, new[] { Plane.WorldXY });
            // Two TCP frames but three RobRoot frames.
            GhcInterpolateMotion unmatched = Motion(new[] { Plane.WorldXY, Frame }, new[] { Plane.WorldXY, Frame, Frame });

            // Single also checks that each case raises exactly one error.
            Assert.Equal("Interpolation requires at least 2 key TCP frames", single.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Equal("The number of key TCP frames and key RobRoot frames must be the same", unmatched.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void MeshToTextWritesFilesThatReadBackAsTheSameMeshes()
        {
            Mesh triangle = Triangle();
            // A unique base name under the temp folder keeps runs from overwriting each other's
            // files.
            string name = Path.Combine(Path.GetTempPath(), "virtualrobot_" + Guid.NewGuid().ToString("N"));
            GhcMeshToText meshToText = new GhcMeshToText();
            meshToText.Input("Execute").SetData(true);
            meshToText.Input("FileName").SetData(name);
            // The empty mesh checks that an item without vertices is written too.
            meshToText.Input("Meshes").SetDataList(new[] { triangle, new Mesh() });
            meshToText.ComputeData();

            // Each mesh gets its own file: the base name with a two-digit index, holding the mesh
            // serialized to bytes as Base64 text. GH_Convert must turn it back into the same
            // vertices and face count.
            Mesh read = GH_Convert.ByteArrayToCommonObject<Mesh>(Convert.FromBase64String(File.ReadAllText(name + "_00.txt")));
            Assert.Equal(triangle.Vertices.ToPoint3dArray(), read.Vertices.ToPoint3dArray());
            Assert.Equal(triangle.Faces.Count, read.Faces.Count);
            Assert.Empty(GH_Convert.ByteArrayToCommonObject<Mesh>(Convert.FromBase64String(File.ReadAllText(name + "_01.txt"))).Vertices);
        }

        [Fact]
        public void DefineEndEffectorMeshesBreps()
        {
            Mesh mesh = Triangle();
            GhcDefineEndEffector define = new GhcDefineEndEffector();
            // A box brep and a plain mesh together.
            define.Input("Geometry").SetDataList(new GeometryBase[] { Brep.CreateFromBox(new BoundingBox(0, 0, 0, 10, 20, 30)), mesh });
            define.Input("TCP Frame").SetData(Frame);
            define.ComputeData();
            EndEffector endEffector = Output<EndEffector>(define, "End Effector");

            // The box comes back as six meshes, each flat in one direction (one per face), and the
            // triangle passes through as the seventh.
            Assert.Equal(7, endEffector.Geometry.Count);
            Assert.All(endEffector.Geometry, geometry => Assert.IsType<Mesh>(geometry));
            Assert.True(endEffector.Geometry.Take(6).All(face => face.GetBoundingBox(true).Diagonal.MinimumCoordinate == 0));
            AssertSame(Frame, endEffector.TcpFrame);
            // No mounting frame was given, and it comes out as world XY.
            AssertSame(Plane.WorldXY, endEffector.MountingFrame);
        }

        [Fact]
        public void PredefinedEndEffectorsCarryTheirMountingFrames()
        {
            GhcPredefinedEndEffector_FibrePlacement fibre = new GhcPredefinedEndEffector_FibrePlacement();
            GhcPredefinedEndEffector_Spindle spindle = new GhcPredefinedEndEffector_Spindle();
            // These components are built without inputs, so solving alone produces the end
            // effector.
            fibre.ComputeData();
            spindle.ComputeData();

            AssertSame(new Point3d(0, -3, 443), Output<EndEffector>(fibre, "Fibre Placement End Effector").MountingFrame.Origin);
            AssertSame(new Point3d(-279.184982, -0.44971, 274.124232), Output<EndEffector>(spindle, "Spindle End Effector").MountingFrame.Origin);
            Assert.Single(Output<EndEffector>(spindle, "Spindle End Effector").Geometry);
        }

        /// <summary>
        /// The root frame input has a different name on the two definition components, so the
        /// caller passes it. Every axis and the base get an empty mesh, so only the pivots shape
        /// the result.
        /// </summary>
        private static void DefineRobot(GH_Component define, Point3d[] pivots, string rootInput)
        {
            for (int i = 0; i < 6; i++)
            {
                define.Input($"Axis {i + 1} Pivot Point").SetData(pivots[i]);
                define.Input($"Axis {i + 1} Geometry").SetData(new Mesh());
            }
            define.Input("Base Geometry").SetData(new Mesh());
            define.Input(rootInput).SetData(Frame);
            define.ComputeData();
        }

        [Fact]
        public void DefinedRobotsFeedForwardKinematics()
        {
            GhcDefineRobot kuka = new GhcDefineRobot();
            DefineRobot(kuka, new[] { new Point3d(0, 0, 0), new Point3d(25, 0, 400), new Point3d(25, 0, 960), new Point3d(25, 0, 995), new Point3d(540, 0, 995), new Point3d(620, 0, 995) }, "RobRoot Frame");
            GhcDefineURRobot ur = new GhcDefineURRobot();
            // These pivots are the UR10's, so this robot and the predefined UR10 below should move
            // alike.
            DefineRobot(ur, new[] { new Point3d(0, 0, 41.3), new Point3d(0, -86, 128), new Point3d(0, -107.9, 740.7), new Point3d(571.6, -109.9, 740.7), new Point3d(571.6, -163.9, 679), new Point3d(663.8, -163.9, 625) }, "Base Frame");
            GhcPredefinedRobot_UniversalRobot_UR10 ur10 = new GhcPredefinedRobot_UniversalRobot_UR10();
            ur10.Input("Base Frame").SetData(Frame);
            ur10.ComputeData();

            GhcRobotForwardKinematics kukaPose = ForwardKinematics(kuka);
            // The base plus six axes makes seven pose geometries.
            Assert.Equal(7, kukaPose.Output("Pose Geometry").Data.Count);
            // With no axis values, the TCP sits at the sixth pivot mapped through Frame, with its
            // X along Frame's -Z and its Y along Frame's Y.
            AssertSame(new Plane(Frame.PointAt(620, 0, 995), -Frame.ZAxis, Frame.YAxis), Output<Plane>(kukaPose, "TCP Frame"));
            // The defined and the predefined UR10 must reach the same TCP frame for the same axis
            // values.
            AssertSame(Output<Plane>(ForwardKinematics(ur10, 10, -80, 100, 20, 30, 40), "TCP Frame"), Output<Plane>(ForwardKinematics(ur, 10, -80, 100, 20, 30, 40), "TCP Frame"));
        }

        /// <summary>
        /// Pairs each predefined component with the core robot from the matching factory. The KR
        /// 120 and KR 210 components are paired with their R2700 robots, taken here as their
        /// defaults.
        /// </summary>
        public static IEnumerable<object[]> PredefinedRobots()
        {
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_10_R1100(), SphericalWrist6AxisRobot.Create_KR_10_R1100() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_30_HA(), SphericalWrist6AxisRobot.Create_KR_30_HA() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_120(), SphericalWrist6AxisRobot.Create_KR_120_R2700() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_125_2(), SphericalWrist6AxisRobot.Create_KR_125_2() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_210(), SphericalWrist6AxisRobot.Create_KR_210_R2700() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_420(), SphericalWrist6AxisRobot.Create_KR_420_R3080() };
            yield return new object[] { new GhcPredefinedRobot_KUKA_KR_500_3(), SphericalWrist6AxisRobot.Create_KR_500_3() };
            yield return new object[] { new GhcPredefinedRobot_Staubli_TX60L(), SphericalWrist6AxisRobot.Create_Staubli_TX60L() };
            yield return new object[] { new GhcPredefinedRobot_UniversalRobot_UR10(), NonSphericalWrist6AxisRobot.Create_UR10() };
        }

        [Theory]
        [MemberData(nameof(PredefinedRobots))]
        public void PredefinedRobotsFeedForwardKinematics(GH_Component component, object robot)
        {
            double[] axisValues = { 10, -80, 100, 20, 30, 40 };
            // Inputs are addressed by position: the root frame first, the end effector second.
            component.Inputs[0].SetData(Frame);
            component.Inputs[1].SetData(EndEffector.Create_Predefined_SpindleEndEffector());
            component.ComputeData();
            Plane expected;
            // The two robot classes take the root frame under different property names, and only
            // the spherical-wrist one also returns axis frames.
            if (robot is SphericalWrist6AxisRobot spherical)
            {
                spherical.RobRootFrame = Frame;
                spherical.EndEffector = EndEffector.Create_Predefined_SpindleEndEffector();
                spherical.ComputePoseFromAxisValues(axisValues.ToList(), out expected, out List<Plane> axisFrames);
            }
            else
            {
                NonSphericalWrist6AxisRobot nonSpherical = (NonSphericalWrist6AxisRobot)robot;
                nonSpherical.BaseFrame = Frame;
                nonSpherical.EndEffector = EndEffector.Create_Predefined_SpindleEndEffector();
                nonSpherical.ComputePoseFromAxisValues(axisValues.ToList(), out expected);
            }

            // Component and core robot must agree on the TCP for the same frame, end effector and
            // axis values.
            AssertSame(expected, Output<Plane>(ForwardKinematics(component, axisValues), "TCP Frame"));

            // A second solution leaves the robot handed on by the first as it was.
            object first = component.Outputs[0].Data.Single();
            // The component is solved again with another root frame. The robot it handed out
            // before must still give the old TCP, so a solve must not change that object.
            component.Inputs[0].SetData(Plane.WorldXY);
            component.ComputeData();
            GhcRobotForwardKinematics held = new GhcRobotForwardKinematics();
            // The held robot is set directly rather than connected, so it is not fetched again
            // from the component.
            held.Input("Robot").SetData(first);
            held.Input("Axis Values").SetDataList(axisValues);
            held.ComputeData();
            AssertSame(expected, Output<Plane>(held, "TCP Frame"));
        }

        [Fact]
        public void RobotVariantsAreChosenFromTheMenuAndRestoredWhenReopened()
        {
            GhcPredefinedRobot_KUKA_KR_120 kr120 = new GhcPredefinedRobot_KUKA_KR_120();
            GhcPredefinedRobot_KUKA_KR_210 kr210 = new GhcPredefinedRobot_KUKA_KR_210();
            kr120.ComputeData();
            kr210.ComputeData();
            // The KR 120 in its default size puts the TCP at (1765, 0, 1784) with no axis values.
            AssertSame(new Point3d(1765, 0, 1784), Output<Plane>(ForwardKinematics(kr120), "TCP Frame").Origin);

            MenuItem(kr120, "R3900").PerformClick();
            MenuItem(kr210, "R3100").PerformClick();
            GhcPredefinedRobot_KUKA_KR_120 reopened120 = Reopen(kr120);
            GhcPredefinedRobot_KUKA_KR_210 reopened210 = Reopen(kr210);
            reopened120.ComputeData();
            reopened210.ComputeData();

            // The menu is rebuilt by MenuItem, so the checked R3900 item shows the choice is held
            // in the component itself.
            Assert.True(MenuItem(kr120, "R3900").Checked);
            AssertSame(new Point3d(2765, 0, 1899), Output<Plane>(ForwardKinematics(kr120), "TCP Frame").Origin);
            // The reopened components give the variants' TCPs too, so the choice passes through
            // Write and Read.
            AssertSame(new Point3d(2765, 0, 1899), Output<Plane>(ForwardKinematics(reopened120), "TCP Frame").Origin);
            AssertSame(new Point3d(1990, 0, 1984), Output<Plane>(ForwardKinematics(kr210), "TCP Frame").Origin);
            AssertSame(new Point3d(1990, 0, 1984), Output<Plane>(ForwardKinematics(reopened210), "TCP Frame").Origin);
        }

        [Fact]
        public void PositionerGivesTheLoadFrameForItsAxisValues()
        {
            GhcPredefinedRobot_KUKA_Positioner_DKP dkp = new GhcPredefinedRobot_KUKA_Positioner_DKP();
            dkp.Input("Root Frame").SetData(Frame);
            dkp.Input("Axis Value 1").SetData(90.0);
            dkp.Input("Axis Value 2").SetData(45.0);
            dkp.ComputeData();

            // Axis 2 turns the load frame about Z, then axis 1 tilts it about X at a height of 510 mm.
            Plane expected = new Plane(Frame.PointAt(0, -365, 510), Frame.XAxis + Frame.ZAxis, Frame.ZAxis - Frame.XAxis);
            Assert.Equal(3, dkp.Output("Meshes").Data.Count);
            AssertSame(expected, Output<Plane>(dkp, "Load Frame"));
            // The component and the core positioner must give the same load frame.
            AssertSame(expected, new KUKAPositionerDKP(Frame).ComputeLoadFrameFromAxisValues(90.0, 45.0));
        }

        [Fact]
        public void ForwardKinematicsDrawsAColoredPreviewThatTheMenuTurnsOff()
        {
            GhcPredefinedRobot_KUKA_KR_10_R1100 robot = new GhcPredefinedRobot_KUKA_KR_10_R1100();
            robot.ComputeData();
            GhcRobotForwardKinematics fk = ForwardKinematics(robot);
            // The robot's own materials, against which the colored draw calls are checked.
            List<DisplayMaterial> materials = Output<SphericalWrist6AxisRobot>(robot, "Robot").Materials;
            GH_PreviewArgs colored = new GH_PreviewArgs();
            fk.DrawViewportMeshes(colored);
            fk.DrawViewportWires(colored);

            // The click turns the colored preview off for this component.
            MenuItem(fk, "Colored Preview").PerformClick();
            GH_PreviewArgs plain = new GH_PreviewArgs();
            fk.DrawViewportMeshes(plain);
            // The reopened component is connected and solved again, since only the written state
            // carries over.
            GhcRobotForwardKinematics reopened = Reopen(fk);
            reopened.Input("Robot").Connect(robot.Output("Robot"));
            reopened.ComputeData();
            GH_PreviewArgs reopenedPlain = new GH_PreviewArgs();
            reopened.DrawViewportMeshes(reopenedPlain);

            // In colored mode each shaded mesh uses the robot's material in order. Each wire uses
            // that material's diffuse colour halved per channel, so (255, 128, 0) becomes (127,
            // 64, 0).
            Assert.Equal(materials, colored.Display.Calls.Where(call => call.Kind == "MeshShaded").Select(call => call.Material));
            Assert.Equal(materials.Select(m => Color.FromArgb(m.Diffuse.R / 2, m.Diffuse.G / 2, m.Diffuse.B / 2).ToArgb()),
                colored.Display.Calls.Where(call => call.Kind == "MeshWires").Select(call => call.Color.ToArgb()));
            // With the colored preview off, nine calls are drawn and none uses a robot material,
            // before and after reopening.
            Assert.Equal(9, plain.Display.Calls.Count);
            Assert.DoesNotContain(plain.Display.Calls, call => materials.Contains(call.Material));
            Assert.Equal(9, reopenedPlain.Display.Calls.Count);
            Assert.DoesNotContain(reopenedPlain.Display.Calls, call => materials.Contains(call.Material));
        }

        // After a robot was posed, an input that is no robot leaves no pose to hand on or draw.
        private static void AssertNoPoseForAnInputThatIsNoRobot(GH_Component kinematics)
        {
            // The component starts out solved, so the empty results below show the old pose was
            // cleared rather than never made.
            Assert.NotEmpty(kinematics.Output("Pose Geometry").Data);
            // Clearing the source lets the value set next, not the connected robot, reach the
            // input.
            kinematics.Input("Robot").Source = null;
            // A number takes the place of a robot.
            kinematics.Input("Robot").SetData(42.0);
            kinematics.ComputeData();
            GH_PreviewArgs args = new GH_PreviewArgs();
            // Both draw passes record into one args, so any draw left over from the earlier pose
            // shows up.
            kinematics.DrawViewportWires(args);
            kinematics.DrawViewportMeshes(args);

            Assert.Contains("Invalid robot", kinematics.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Empty(kinematics.Output("Pose Geometry").Data);
            Assert.Empty(args.Display.Calls);
        }

        [Fact]
        public void ForwardKinematicsReportsAnInputThatIsNoRobot()
        {
            GhcPredefinedRobot_KUKA_KR_10_R1100 robot = new GhcPredefinedRobot_KUKA_KR_10_R1100();
            robot.ComputeData();

            AssertNoPoseForAnInputThatIsNoRobot(ForwardKinematics(robot));
        }

        [Fact]
        public void InverseKinematicsFindsTheAxisValuesOrWarnsOfATargetOutOfReach()
        {
            GhcPredefinedRobot_KUKA_KR_10_R1100 robot = new GhcPredefinedRobot_KUKA_KR_10_R1100();
            robot.ComputeData();
            GhcRobotInverseKinematics ik = new GhcRobotInverseKinematics();
            ik.Input("Robot").Connect(robot.Output("Robot"));
            // The target is the TCP that forward kinematics gives for known axis values, so
            // inverse kinematics must find those values again.
            ik.Input("Target TCP Frame").Connect(ForwardKinematics(robot, 10, -80, 100, 20, 30, 40).Output("TCP Frame"));
            ik.ComputeData();
            List<double> axisValues = ik.Output("Axis Values").Data.Cast<double>().ToList();
            int poseCount = ik.Output("Pose Geometry").Data.Count;

            ik.Input("Target TCP Frame").Source = null;
            // A target 5000 out along X, which the robot cannot reach.
            ik.Input("Target TCP Frame").SetData(new Plane(new Point3d(5000, 0, 0), Vector3d.XAxis, Vector3d.YAxis));
            ik.ComputeData();

            // Rounding to six decimals absorbs the trigonometry's rounding.
            Assert.Equal(new double[] { 10, -80, 100, 20, 30, 40 }, axisValues.Select(v => Math.Round(v, 6)));
            // Nine pose geometries come out with the solved values.
            Assert.Equal(9, poseCount);
            Assert.Equal("The robot cannot reach the target TCP frame", ik.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            // The helper needs a pose to start from, so a reachable target (the home TCP) is
            // connected again before the robot input is replaced.
            ik.Input("Target TCP Frame").Connect(ForwardKinematics(robot).Output("TCP Frame"));
            ik.ComputeData();
            AssertNoPoseForAnInputThatIsNoRobot(ik);
        }
    }
}
