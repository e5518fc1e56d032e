/*
 * Calls the core library directly, with no component between. WritePackage lays out a fresh URDF
 * package in the temp folder on each call: the URDF plus an ASCII and a binary STL mesh. The
 * import is then checked for joint order, link materials and colours, and metre values turned into
 * millimetres. Robots and linear axes assembled from those joints are posed, and the frame
 * interpolator is checked on small paths. InCommaCulture runs a read under a culture whose decimal
 * separator is a comma, so the results show the parsing does not follow the current culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRABEVIA.VirtualRobot.Core;
using Rhino.Geometry;
using Xunit;

namespace BRABEVIA.VirtualRobot.Tests
{
    /// <summary>The core library's parts that no component calls: URDF import, linear axis, frame interpolator.</summary>
    public class CoreLibraryTests
    {
        // The KUKA KR 10 R1100 in metres; joint 3 turns its frame half a turn, so joint 5 lies at -X in it.
        private const string RobotUrdf = @"<robot name='kr10'>
  <material name='Orange'/>
  <link name='base'><visual><geometry><mesh filename='package://kr10/meshes/square.stl'/></geometry><material name='Orange'/></visual></link>
  <link name='link_1'/>
  <link name='link_2'/>
  <link name='link_3'/>
  <link name='link_4'/>
  <link name='link_5'/>
  <link name='link_6'>
    <visual><origin xyz='0 0 0.01' rpy='0 0 0'/><geometry><mesh filename='package://kr10/meshes/flange.stl'/></geometry><material name='tool'><color rgba='1 0.5 0 1'/></material></visual>
    <collision><geometry><mesh filename='package://kr10/meshes/flange.stl'/></geometry></collision>
  </link>
  <joint name='joint_a1' type='revolute'><origin xyz='0 0 0' rpy='0 0 0'/><parent link='base'/><child link='link_1'/><axis xyz='0 0 -1'/></joint>
  <joint name='joint_a2' type='revolute'><origin xyz='0.025 0 0.4' rpy='0 0 0'/><parent link='link_1'/><child link='link_2'/><axis xyz='0 1 0'/></joint>
  <joint name='joint_a3' type='revolute'><origin xyz='0 0 0.56' rpy='0 0 3.141592653589793'/><parent link='link_2'/><child link='link_3'/><axis xyz='0 1 0'/></joint>
  <joint name='joint_a4' type='revolute'><origin xyz='0 0 0.035' rpy='0 0 0'/><parent link='link_3'/><child link='link_4'/><axis xyz='-1 0 0'/></joint>
  <joint name='joint_a5' type='revolute'><origin xyz='-0.515 0 0' rpy='0 0 0'/><parent link='link_4'/><child link='link_5'/><axis xyz='0 1 0'/></joint>
  <joint name='joint_a6' type='revolute'><origin xyz='-0.08 0 0' rpy='0 0 0'/><parent link='link_5'/><child link='link_6'/><axis xyz='-1 0 0'/></joint>
</robot>";

        /// <summary>
        /// A prismatic rail joint along X, half a metre up, with limits from -0.5 to 3.
        /// </summary>
        private const string LinearAxisUrdf = @"<robot name='rail'>
  <link name='rail'><visual><geometry><mesh filename='package://kr10/meshes/square.stl'/></geometry></visual></link>
  <link name='carriage'><visual><geometry><mesh filename='package://kr10/meshes/flange.stl'/></geometry></visual></link>
  <joint name='rail_joint' type='prismatic'><origin xyz='0 0 0.5' rpy='0 0 0'/><parent link='rail'/><child link='carriage'/><axis xyz='1 0 0'/><limit lower='-0.5' upper='3' effort='0' velocity='1'/></joint>
</robot>";

        // Two triangles of a square, the second one facing the other way.
        private const string SquareStl = @"solid square
facet normal 0 0 1
 outer loop
  vertex 0 0 0
  vertex 0.1 0 0
  vertex 0.1 0.1 0
 endloop
endfacet
facet normal 0 0 1
 outer loop
  vertex 0 0 0
  vertex 0 0.1 0
  vertex 0.1 0.1 0
 endloop
endfacet
endsolid square
";

        private static string WritePackage(string urdf)
        {
            string package = Path.Combine(Path.GetTempPath(), "virtualrobot_" + Guid.NewGuid().ToString("N"), "kr10");
            Directory.CreateDirectory(Path.Combine(package, "urdf"));
            Directory.CreateDirectory(Path.Combine(package, "meshes"));
            File.WriteAllText(Path.Combine(package, "meshes", "square.stl"), SquareStl);
            // Binary STL: an 80-byte header, a 32-bit triangle count of 1, one triangle as twelve
            // floats (the normal, then three vertices), and a 16-bit attribute word.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(package, "meshes", "flange.stl"))))
            {
                writer.Write(new byte[80]);
                writer.Write(1);
                // The vertices (0, 0, 0), (0.5, 0, 0) and (0, 0.25, 0) in metres read back as a
                // 500 by 250 box.
                foreach (float value in new float[] { 0, 0, 1, 0, 0, 0, 0.5f, 0, 0, 0, 0.25f, 0 })
                {
                    writer.Write(value);
                }
                writer.Write((short)0);
            }
            string urdfPath = Path.Combine(package, "urdf", "robot.urdf");
            File.WriteAllText(urdfPath, urdf);
            return urdfPath;
        }

        // Reads the files as a machine whose decimal separator is a comma.
        private static T InCommaCulture<T>(Func<T> read)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return read();
            }
            finally
            {
                // Restored in finally, so a failing read does not leave the comma culture set for
                // later code.
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static void AssertSame(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-6, $"expected {expected}, got {actual}");

        private static void AssertSame(BoundingBox expected, GeometryBase actual)
        {
            AssertSame(expected.Min, actual.GetBoundingBox(true).Min);
            AssertSame(expected.Max, actual.GetBoundingBox(true).Max);
        }

        [Fact]
        public void UrdfImportReadsJointsLinksAndMeshesInMillimetres()
        {
            string urdfPath = WritePackage(RobotUrdf);
            List<URDF.Joint> joints;
            // Another program holds the binary mesh open for reading.
            using (File.OpenRead(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(urdfPath)), "meshes", "flange.stl")))
            {
                // The read succeeds only if the import opens the mesh without asking for write
                // access or exclusive use.
                joints = InCommaCulture(() => URDF.FindJoints(XDocument.Load(urdfPath), urdfPath));
            }

            Assert.Equal(new[] { "joint_a1", "joint_a2", "joint_a3", "joint_a4", "joint_a5", "joint_a6" }, joints.Select(j => j.name));
            Assert.Equal("link_6", joints[5].child.name);
            // 0.025 and 0.4 metres become 25 and 400.
            AssertSame(new Point3d(25, 0, 400), joints[1].origin);
            // rgba 1 0.5 0 1 scales to 255, 128, 0, with 0.5 * 255 rounded up to 128.
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), joints[5].child.visColor.Single());
            // A material named Orange with no color element comes out as Color.Orange.
            Assert.Equal(Color.Orange, joints[0].parent.visColor.Single());
            AssertSame(new Point3d(0, 0, 10), joints[5].child.visOrigin.Single());

            Mesh square = (Mesh)joints[0].parent.visMesh.Single();
            // The second triangle's vertex order faces -Z, yet both face normals come out equal.
            Assert.Equal(2, square.Faces.Count);
            AssertSame(new BoundingBox(0, 0, 0, 100, 100, 0), square);
            Assert.Equal(square.FaceNormals[0], square.FaceNormals[1]);
            Mesh flange = (Mesh)joints[5].child.colMesh.Single();
            // The collision mesh comes from the binary file, scaled like the ASCII one.
            AssertSame(new BoundingBox(0, 0, 0, 500, 250, 0), flange);
        }

        [Fact]
        public void UrdfAssemblesVisualAndCollisionRobotsWithPivotsAtTheJoints()
        {
            string urdfPath = WritePackage(RobotUrdf);
            List<SphericalWrist6AxisRobot> robots = URDF.Assembly6AxisRobot(URDF.FindJoints(XDocument.Load(urdfPath), urdfPath));
            Point3d[] pivots = { new Point3d(0, 0, 0), new Point3d(25, 0, 400), new Point3d(25, 0, 960), new Point3d(25, 0, 995), new Point3d(540, 0, 995), new Point3d(620, 0, 995) };

            // One robot is built from the visual meshes and one from the collision meshes.
            Assert.Equal(2, robots.Count);
            foreach (SphericalWrist6AxisRobot robot in robots)
            {
                // Axis values 0, -90, 90, 0, 0, 0 place the six pivots at the KR 10 positions used
                // in the component tests.
                List<GeometryBase> pose = robot.ComputePoseFromAxisValues(new List<double> { 0, -90, 90, 0, 0, 0 }, out Plane tcp, out List<Plane> axisFrames);
                Assert.Equal(pivots, axisFrames.Select(frame => frame.Origin).ToArray());
                // The flange mesh of link 6 is turned half a turn with joint 3's frame.
                AssertSame(new BoundingBox(120, -250, 995, 620, 0, 995), pose.Last());
            }
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), robots[0].ColorA6.Single());
            // The base link has only a visual mesh, so only the visual robot has base geometry,
            // while link 6's collision mesh reaches the second robot.
            Assert.Single(robots[0].GeometryBase);
            Assert.Empty(robots[1].GeometryBase);
            Assert.Single(robots[1].GeometryA6);
        }

        [Fact]
        public void UrdfLinearAxisMovesItsLinkAndRobotRootAlongTheAxis()
        {
            string urdfPath = WritePackage(LinearAxisUrdf);
            List<LinearAxis> axes = InCommaCulture(() => URDF.AssemblyLinearAxis(URDF.FindJoints(XDocument.Load(urdfPath), urdfPath)));
            // The two assembled axes are used as the visual and the collision axis.
            RoboticPlatform platform = new RoboticPlatform(null, null, axes[0], axes[1]);

            // Moves 1000 along the rail and turns the robot root by 90.
            List<GeometryBase> pose = platform.LinAxis.ComputePoseFromAxisValues(1000, 90, out Plane robRootFrame);

            // The -0.5 to 3 metre limits become -500 to 3000.
            Assert.Equal(new Interval(-500, 3000), platform.LinAxis.Domain);
            Assert.Equal(Vector3d.XAxis, platform.ColLinAxis.Axis);
            // The rail mesh stays where it is.
            AssertSame(new BoundingBox(0, 0, 0, 100, 100, 0), pose[0]);
            // The 500 by 250 carriage mesh moves 1000 along X and sits at the joint's height of
            // 500.
            AssertSame(new BoundingBox(1000, 0, 500, 1500, 250, 500), pose[1]);
            AssertSame(new Point3d(1000, 0, 500), robRootFrame.Origin);
            // The 90 turns the root frame's X axis onto world Y.
            AssertSame(new Point3d(Vector3d.YAxis), new Point3d(robRootFrame.XAxis));
        }

        [Fact]
        public void AsciiStlReadsWithATrailingBlankLineOrWithoutEndsolid()
        {
            string folder = Path.GetDirectoryName(Path.GetDirectoryName(WritePackage(RobotUrdf)));
            string blankLine = Path.Combine(folder, "meshes", "blank_line.stl");
            string noEndsolid = Path.Combine(folder, "meshes", "no_endsolid.stl");
            File.WriteAllText(blankLine, SquareStl + "\n");
            // The same square without its endsolid line.
            File.WriteAllText(noEndsolid, SquareStl.Replace("endsolid square\n", ""));

            Assert.Equal(2, ((Mesh)URDF.ImportSTL(blankLine).Single()).Faces.Count);
            Assert.Equal(2, ((Mesh)URDF.ImportSTL(noEndsolid).Single()).Faces.Count);
        }

        [Fact]
        public void FrameInterpolatorInterpolatesBetweenKeyFrames()
        {
            Plane turned = new Plane(new Point3d(100, 0, 0), Vector3d.YAxis, -Vector3d.XAxis);
            Plane last = new Plane(new Point3d(100, 0, 50), Vector3d.YAxis, -Vector3d.XAxis);
            // The path runs 100 along X while turning a quarter turn, then 50 up, 150 in all.
            FrameInterpolator interpolator = new FrameInterpolator(new List<Plane> { Plane.WorldXY, turned, last });

            Plane start = interpolator.GetFrameAtFraction(0, out int startIndex);
            // Length 50 is halfway through the first segment, so the origin is at 50 and X has
            // turned 45 degrees.
            Plane halfway = interpolator.GetFrameAtLength(50, out int halfwayIndex);
            Plane end = interpolator.GetFrameAtFraction(1, out int endIndex);

            // The index names the segment a frame lies on, so fraction 1 reports segment 1, the
            // last one, not 2.
            Assert.Equal(new[] { 0, 0, 1 }, new[] { startIndex, halfwayIndex, endIndex });
            Assert.Equal(Plane.WorldXY, start);
            AssertSame(new Point3d(50, 0, 0), halfway.Origin);
            AssertSame(new Point3d(Math.Sqrt(0.5), Math.Sqrt(0.5), 0), new Point3d(halfway.XAxis));
            AssertSame(last.Origin, end.Origin);
            AssertSame(new Point3d(last.XAxis), new Point3d(end.XAxis));
        }

        [Fact]
        public void FrameInterpolatorIsUnsetOutsideThePathAndNeedsTwoFrames()
        {
            FrameInterpolator interpolator = new FrameInterpolator(new List<Plane> { Plane.WorldXY, new Plane(new Point3d(0, 0, 100), Vector3d.XAxis, Vector3d.YAxis) });

            // A fraction past the end of the path gives Plane.Unset and index -1 instead of a
            // clamped frame.
            Assert.Equal(Plane.Unset, interpolator.GetFrameAtFraction(1.5, out int index));
            Assert.Equal(-1, index);
            // Assert.Throws matches the exact type, so a single key frame must raise
            // System.Exception itself and not a subclass.
            Assert.Throws<Exception>(() => new FrameInterpolator(new List<Plane> { Plane.WorldXY }));
        }
    }
}
