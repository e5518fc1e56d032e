/*
 * Reads a URDF robot description and turns it into joints, links and assembled robot models with
 * meshes loaded from disk. FindJoints walks the joint elements and calls FindLink for each parent
 * and child link. FindLink resolves every mesh filename with GetSTLPath and loads it through
 * ImportSTL, which picks the binary or ASCII STL reader. URDF lengths are in meters, so joint
 * origins are multiplied by 1000 when parsed and link geometry is scaled by ScaleToMM, keeping
 * everything downstream in millimeters. Assembly6AxisRobot and AssemblyLinearAxis then chain joint
 * transforms to place each child link in the world frame. Each of them returns a visual model and
 * a collision model built from the same frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Drawing;
using System.IO;
using System.Globalization;
using Rhino.Geometry;



namespace BRABEVIA.VirtualRobot.Core
{
    /// <summary>
    /// Static parsing and assembly helpers, plus the nested Link and Joint classes they produce and
    /// consume.
    /// </summary>
    public class URDF
    {
        /// <summary>
        /// Convert string to Point3d
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public static Point3d xyzToPoint3d(string xyz)
        {
            string[] xyzSplit = xyz.Split(' ');
            Point3d point = new Point3d(
                Convert.ToDouble(xyzSplit[0], CultureInfo.InvariantCulture),
                Convert.ToDouble(xyzSplit[1], CultureInfo.InvariantCulture),
                Convert.ToDouble(xyzSplit[2], CultureInfo.InvariantCulture));
            return point;
        }

        /// <summary>
        /// Same parsing as xyzToPoint3d, but the point carries roll, pitch and yaw in X, Y and Z,
        /// in radians as URDF stores them, rather than a position.
        /// </summary>
        public static Point3d rpyToPoint3d(string rpy)
        {
            string[] rpySplit = rpy.Split(' ');
            Point3d point = new Point3d(
                Convert.ToDouble(rpySplit[0], CultureInfo.InvariantCulture),
                Convert.ToDouble(rpySplit[1], CultureInfo.InvariantCulture),
                Convert.ToDouble(rpySplit[2], CultureInfo.InvariantCulture));
            return point;
        }

        /// <summary>
        /// Used for joint axis directions; the vector is kept as written and is not unitized here.
        /// </summary>
        public static Vector3d xyzToVector3d(string xyz)
        {
            string[] xyzSplit = xyz.Split(' ');
            Vector3d vector = new Vector3d(
                Convert.ToDouble(xyzSplit[0], CultureInfo.InvariantCulture),
                Convert.ToDouble(xyzSplit[1], CultureInfo.InvariantCulture),
                Convert.ToDouble(xyzSplit[2], CultureInfo.InvariantCulture));
            return vector;
        }

        /// <summary>
        /// Convert string RGBA to ARGB color
        /// </summary>
        /// <param name="rgba"></param>
        /// <returns></returns>
        public static Color rgbaToARGB(string rgba)
        {
            // URDF lists red, green, blue, alpha in the range 0 to 1, while Color.FromArgb takes
            // alpha first, hence index 3 comes first. "1 0.5 0 1" gives R 255, G 128 (127.5 rounds
            // to even), B 0, A 255; values outside 0 to 1 give components outside 0 to 255, which
            // FromArgb rejects with ArgumentException.
            string[] rgbaSplit = rgba.Split(' ');
            Color col = Color.FromArgb(
                Convert.ToInt32(Math.Round(Convert.ToDouble(rgbaSplit[3], CultureInfo.InvariantCulture) * 255.0)),
                Convert.ToInt32(Math.Round(Convert.ToDouble(rgbaSplit[0], CultureInfo.InvariantCulture) * 255.0)),
                Convert.ToInt32(Math.Round(Convert.ToDouble(rgbaSplit[1], CultureInfo.InvariantCulture) * 255.0)),
                Convert.ToInt32(Math.Round(Convert.ToDouble(rgbaSplit[2], CultureInfo.InvariantCulture) * 255.0)));
            return col;
        }

        /// <summary>
        /// return folder path to load stl files.
        /// </summary>
        /// <param name="URDFpath"></param>
        /// <param name="STLpath"></param>
        /// <returns></returns>
        private static string GetSTLPath(string URDFpath, string STLpath)
        {
            // Both separators are mapped to the platform separator so the splits below work for
            // paths written with either slash on any OS.
            char dirsep = System.IO.Path.DirectorySeparatorChar;
            URDFpath = URDFpath.Replace('\\', dirsep);
            URDFpath = URDFpath.Replace('/', dirsep);

            STLpath = STLpath.Replace('\\', dirsep);
            STLpath = STLpath.Replace('/', dirsep);

            string[] objURDFpath = URDFpath.Split(dirsep);
            StringBuilder sbURDFpath = new StringBuilder();
            for (int i = 0; i < (objURDFpath.Length - 2); i++)
            {
                sbURDFpath.Append(objURDFpath[i] + dirsep);
            }

            string[] objSTLpath = STLpath.Split(dirsep);
            StringBuilder sbSTLpath = new StringBuilder();
            for (int i = 3; i < (objSTLpath.Length); i++)
            {
                // Add / Remove / Replace Extensions
                if (i != (objSTLpath.Length - 1))
                {
                    sbSTLpath.Append(objSTLpath[i] + dirsep);
                }
                else
                {
                    // Only the final segment is rewritten: the literal ".${meshType}" suffix and
                    // ".dae" both become ".stl", so an STL file with the same base name must exist
                    // beside the referenced mesh.
                    string stl = objSTLpath[i].Replace(".${meshType}", ".stl");
                    string stlCol = stl.Replace(".dae", ".stl");
                    sbSTLpath.Append(stlCol);
                }
            }

            // The two parts are joined directly, which works because the URDF part already ends
            // with a separator; the example gives "C:\robots\abb\meshes\visual\link_1.stl".
            string FinalURDFpath = sbURDFpath.Append(sbSTLpath).ToString();

            return FinalURDFpath;
        }

        /// <summary>
        ///  Import STL file and return Mesh
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static List<GeometryBase> ImportSTL(string fileName)
        {
            // Binary files give one mesh; ASCII files can hold several solids, so a list is used
            // either way.
            List<Mesh> STLMesh = new List<Mesh>();
            List<string> stlNames = new List<string>();
            
            string headerText = null;

            bool Binary = true;
            // A missing file is not an error here: the method then returns an empty list and the
            // link simply gets no geometry from this entry.
            if (File.Exists(fileName))
            {
                using (var reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    // Only the first 160 bytes are inspected. A binary header may itself begin
                    // with "solid", so "outer" and "loop" are also required before the file is
                    // treated as ASCII; a shorter file just yields fewer bytes.
                    string s = Encoding.ASCII.GetString(reader.ReadBytes(160));

                    if (s != null && s.Contains("solid ") && s.Contains("outer") && s.Contains("loop"))
                    {
                        Binary = false;
                    }
                    else
                    {
                        Binary = true;
                    }
                }
                if (Binary)
                {
                    // The binary reader's header text becomes the mesh name, matching the
                    // per-solid names from the ASCII reader.
                    STLMesh.Add(ReadBinaryFile(fileName, out headerText));
                    stlNames.Add(headerText);
                }
                else
                {
                    STLMesh = ReadAsciiFile(fileName, out stlNames);
                }

            }

            foreach (Mesh stl in STLMesh)
            {
                // Cleanup order matters: degenerate faces are removed before normals are unified
                // and rebuilt, and Compact then drops vertices no longer referenced by any face.
                stl.Faces.CullDegenerateFaces();
                stl.UnifyNormals();
                stl.RebuildNormals();
                stl.Compact();
            }

            // Meshes are returned as GeometryBase so Link can store and transform them alongside
            // any other geometry type.
            List<GeometryBase> geo = new List<GeometryBase>();
            foreach (Mesh mesh in STLMesh)
            {
                geo.Add(mesh);
            }

            return geo;
        }

        /// <summary>
        /// Assemble the Link object containing all geometry similar to the name
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="name"></param>
        /// <param name="URDFpath"></param>
        /// <returns></returns>
        private static Link FindLink(XDocument xdoc, string name, string URDFpath)
        {
            // Builds a fresh Link every call, so the same URDF link requested by two joints
            // becomes two independent objects with their own loaded meshes.
            Link returnedLink = new Link();

            List<Point3d> visOrigins = new List<Point3d>();
            List<GeometryBase> visMeshes = new List<GeometryBase>();
            List<Color> visColors = new List<Color>();

            List<Point3d> colOrigins = new List<Point3d>();
            List<GeometryBase> colMeshes = new List<GeometryBase>();

            // Searches all descendants for a link element whose name attribute matches exactly.
            IEnumerable<XElement> link = xdoc.Descendants("link")
                    .Where(el => (string)el.Attribute("name") == name);

            // First throws InvalidOperationException when no link has that name. If several links
            // share the name, the visual and collision loops below merge elements from all of
            // them, while the name comes from the first.
            returnedLink.name = link.First().Attribute("name").Value;
            // Starts at the world origin; ScaleToMM scales around this point and TransformLink
            // moves it, so it tracks the link's reference point.
            returnedLink.linkOrigin = new Point3d(0,0,0);
            // Each visual element adds exactly one origin and one color but zero or more meshes,
            // so the indices of visOrigins and visColors need not line up with visMeshes. Only the
            // xyz of an origin is read here; rpy is not applied to the geometry.
            foreach (XElement visual in link.Elements("visual"))
            {
                // visual.Origin
                if (visual.Elements("origin").Any() == true)
                {
                    // An origin element must then carry an xyz attribute; without one, Attribute
                    // returns null and .Value throws NullReferenceException.
                    visOrigins.Add(xyzToPoint3d(visual.Elements("origin").First().Attribute("xyz").Value));
                }
                else
                {
                    visOrigins.Add(new Point3d(0, 0, 0));
                }

                // visual.Material
                if (visual.Elements("material").Any() == true)
                {
                    // An inline color child takes precedence. Otherwise the material name is
                    // passed to Color.FromName, which returns a color with all components zero for
                    // any name it does not know.
                    if (visual.Elements("material").Elements("color").Any() == true)
                    {
                        visColors.Add(rgbaToARGB(visual.Elements("material").Elements("color").First().Attribute("rgba").Value));
                    }
                    else
                    {
                        visColors.Add(Color.FromName(visual.Elements("material").First().Attribute("name").Value));
                    }
                } else
                {
                    // Visuals with no material still add an entry, as white, to keep one color per
                    // visual element.
                    visColors.Add(Color.White);
                }

                // visual.Mesh
                if (visual.Elements("geometry").Elements("mesh").Any() == true)
                {
                    // Only mesh geometry is loaded; visuals described by other geometry kinds
                    // contribute an origin and color but no meshes.
                    string stlPath = visual.Elements("geometry").Elements("mesh").First().Attribute("filename").Value;
                    stlPath = GetSTLPath(URDFpath, stlPath);
                    List<GeometryBase> loadSTL = ImportSTL(stlPath);
                    foreach (GeometryBase l in loadSTL)
                    {
                        visMeshes.Add(l);
                    }
                }
            }

            // Collision elements are handled like visuals, but carry no material or color.
            foreach (XElement collision in link.Elements("collision"))
            {
                // collision.Origin
                if (collision.Elements("origin").Any() == true)
                {
                    colOrigins.Add(xyzToPoint3d(collision.Elements("origin").First().Attribute("xyz").Value));
                }
                else
                {
                    colOrigins.Add(new Point3d(0, 0, 0));
                }

                // collision.Mesh
                if (collision.Elements("geometry").Elements("mesh").Any() == true)
                {
                    string stlPath = collision.Elements("geometry").Elements("mesh").First().Attribute("filename").Value;
                    stlPath = GetSTLPath(URDFpath, stlPath);
                    List<GeometryBase> loadSTL = ImportSTL(stlPath);
                    foreach (GeometryBase l in loadSTL)
                    {
                        colMeshes.Add(l);
                    }
                }
            }

            // The Link takes the lists themselves, not copies.
            returnedLink.visOrigin = visOrigins;
            returnedLink.visMesh = visMeshes;
            returnedLink.visColor = visColors;
            returnedLink.colOrigin = colOrigins;
            returnedLink.colMesh = colMeshes;

            return returnedLink;
        }

        /// <summary>
        /// Assemble a list of Joint objects containing all joints from the URDF
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="URDFpath"></param>
        /// <returns></returns>
        public static List<Joint> FindJoints(XDocument xdoc, string URDFpath)
        {
            // Result order follows document order, which Assembly6AxisRobot relies on to read
            // joints from base to tip.
            List<Joint> returnedJoints = new List<Joint>();

            // Only joint elements directly under the root element are read, whereas FindLink
            // searches links at any depth.
            foreach (XElement joint in xdoc.Elements().Elements("joint"))
            {
                Joint returnedJoint = new Joint();

                // Name, Type, Axis

                returnedJoint.name = joint.Attribute("name").Value;
                returnedJoint.type = joint.Attribute("type").Value;

                // Without an axis element the field keeps its default zero vector.
                bool containsAxis = joint.Elements("axis").Any();
                if (containsAxis == true)
                {
                    returnedJoint.axis = xyzToVector3d(joint.Elements("axis").First().Attribute("xyz").Value);
                }

                // The limit element is kept raw; AssemblyLinearAxis reads its lower and upper
                // attributes later. It stays null when absent.
                bool containsLimit = joint.Elements("limit").Any();
                if (containsLimit == true)
                {
                    returnedJoint.limit = joint.Elements("limit").First();
                }               

                // Origin

                string xyz = (string)joint.Element("origin")?.Attribute("xyz") ?? "0 0 0";
                // Converted from meters to millimeters here: "0 0 0.29" becomes (0, 0, 290). The
                // rpy below stays in radians.
                returnedJoint.origin = xyzToPoint3d(xyz) * 1000.0;

                string rpy = (string)joint.Element("origin")?.Attribute("rpy") ?? "0 0 0";
                returnedJoint.rpy = rpyToPoint3d(rpy);

                // Parent, Child

                string parentName = joint.Element("parent").Attribute("link").Value;
                string childName = joint.Element("child").Attribute("link").Value;

                // Each call reloads the link's meshes from disk. A link that is the child of one
                // joint and the parent of the next therefore exists twice, and transforming one
                // copy does not move the other.
                returnedJoint.parent = FindLink(xdoc, parentName, URDFpath);
                returnedJoint.child = FindLink(xdoc, childName, URDFpath);

                // At this point linkOrigin is still (0,0,0), so scaling around it multiplies every
                // coordinate by 1000 and matches the joint origin scaling above.
                returnedJoint.parent.ScaleToMM();
                returnedJoint.child.ScaleToMM();

                returnedJoints.Add(returnedJoint);
            }
            return returnedJoints;
        }

        /// <summary>
        /// Given a joint, extract the transformation between parent and child bodies
        /// </summary>
        /// <param name="joint"></param>
        /// <returns></returns>
        private static Transform ExtractJointTransform(Joint joint)
        {
            // The rotation is applied first and the translation second, giving the child frame
            // relative to the parent. The rpy components are passed as yaw (Z), pitch (Y), roll
            // (X). With origin (0,0,290) and zero rpy, this is a plain 290 mm move along Z.
            Transform transformation = Transform.Translation(new Vector3d(joint.origin))
                * Transform.RotationZYX(joint.rpy[2], joint.rpy[1], joint.rpy[0]);
            return transformation;
        }

        /// <summary>
        /// Create a visual and a collision 6-axis spherical wrist robot from joints and links
        /// </summary>
        /// <param name="joints"></param>
        /// <returns></returns>
        public static List<SphericalWrist6AxisRobot> Assembly6AxisRobot(List<Joint> joints)
        {
            // Requires at least six joints, ordered from base to tip; joints beyond the sixth are
            // ignored, and fewer than six throws ArgumentOutOfRangeException.
            Point3d O1 = Point3d.Unset;
            Point3d O2 = Point3d.Unset;
            Point3d O3 = Point3d.Unset;
            Point3d O4 = Point3d.Unset;
            Point3d O5 = Point3d.Unset;
            Point3d O6 = Point3d.Unset;

            List<GeometryBase> meshJ0Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ1Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ2Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ3Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ4Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ5Vis = new List<GeometryBase> { };
            List<GeometryBase> meshJ6Vis = new List<GeometryBase> { };

            List<GeometryBase> meshJ0Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ1Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ2Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ3Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ4Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ5Col = new List<GeometryBase> { };
            List<GeometryBase> meshJ6Col = new List<GeometryBase> { };

            List<Color> colJ0 = new List<Color> { };
            List<Color> colJ1 = new List<Color> { };
            List<Color> colJ2 = new List<Color> { };
            List<Color> colJ3 = new List<Color> { };
            List<Color> colJ4 = new List<Color> { };
            List<Color> colJ5 = new List<Color> { };
            List<Color> colJ6 = new List<Color> { };

            // The robot root is placed at the world XY plane.
            Plane RobRootFrame = Plane.WorldXY;

            EndEffector EndEff = null;
            
            //--- LINK 1 ---//
            Joint j0 = joints[0];
            // Only the first joint's parent link is used, as the base, J0; every other link comes
            // from a joint's child.
            Link l0 = j0.parent;
            Link l1 = j0.child;

            // The base and the first joint origin are already in the world frame, so only the
            // first child link is moved.
            Transform t0 = ExtractJointTransform(j0);
            l1.TransformLink(t0);

            //--- LINK 2 ---//
            Joint j1 = joints[1];
            Link l2 = j1.child;

            Transform t1 = ExtractJointTransform(j1);
            // origin is a public field of a class, so calling Transform on the Point3d struct
            // updates the stored value in place. Each joint origin is moved by the product of all
            // earlier joint transforms to get its world position: with t0 a 290 mm Z move and
            // j1.origin (0,0,270), O2 becomes (0,0,560).
            j1.origin.Transform(t0);
            // In Rhino's product the rightmost transform applies first, so t1 places the link
            // relative to joint 1 and t0 then carries it into the world frame.
            l2.TransformLink(t0 * t1);

            //--- LINK 3 ---//
            Joint j2 = joints[2];
            Link l3 = j2.child;

            Transform t2 = ExtractJointTransform(j2);
            // The same pattern repeats down the chain: joint i's origin uses the product up to
            // joint i-1, and link i+1 uses the product including joint i.
            j2.origin.Transform(t0 * t1);
            l3.TransformLink(t0 * t1 * t2);

            //--- LINK 4 ---//
            Joint j3 = joints[3];
            Link l4 = j3.child;

            Transform t3 = ExtractJointTransform(j3);
            j3.origin.Transform(t0 * t1 * t2);
            l4.TransformLink(t0 * t1 * t2 * t3);

            //--- LINK 5 ---//
            Joint j4 = joints[4];
            Link l5 = j4.child;

            Transform t4 = ExtractJointTransform(j4);
            j4.origin.Transform(t0 * t1 * t2 * t3);
            l5.TransformLink(t0 * t1 * t2 * t3 * t4);

            //--- LINK 6 ---//
            Joint j5 = joints[5];
            Link l6 = j5.child;

            Transform t5 = ExtractJointTransform(j5);
            j5.origin.Transform(t0 * t1 * t2 * t3 * t4);
            l6.TransformLink(t0 * t1 * t2 * t3 * t4 * t5);

            // Assignments happen only after every TransformLink call, because TransformLink
            // replaces a link's mesh lists with new ones; lists taken earlier would hold
            // untransformed geometry.
            meshJ0Vis = l0.visMesh;
            meshJ0Col = l0.colMesh;
            colJ0 = l0.visColor;
            // O1 to O6 are the world positions of the six joints, in millimeters.
            O1 = j0.origin;
            meshJ1Vis = l1.visMesh;
            meshJ1Col = l1.colMesh;
            colJ1 = l1.visColor;
            O2 = j1.origin;
            meshJ2Vis = l2.visMesh;
            meshJ2Col = l2.colMesh;
            colJ2 = l2.visColor;
            O3 = j2.origin;
            meshJ3Vis = l3.visMesh;
            meshJ3Col = l3.colMesh;
            colJ3 = l3.visColor;
            O4 = j3.origin;
            meshJ4Vis = l4.visMesh;
            meshJ4Col = l4.colMesh;
            colJ4 = l4.visColor;
            O5 = j4.origin;
            meshJ5Vis = l5.visMesh;
            meshJ5Col = l5.colMesh;
            colJ5 = l5.visColor;
            O6 = j5.origin;
            meshJ6Vis = l6.visMesh;
            meshJ6Col = l6.colMesh;
            colJ6 = l6.visColor;
            List<SphericalWrist6AxisRobot> sphericalWrist6Robot = new List<SphericalWrist6AxisRobot>();
            // The visual and collision robots share the same joint origins and color lists and
            // differ only in their meshes.
            SphericalWrist6AxisRobot sphericalWrist6RobotVis = new SphericalWrist6AxisRobot(
                O1, O2, O3, O4, O5, O6,
                meshJ0Vis, meshJ1Vis, meshJ2Vis, meshJ3Vis, meshJ4Vis, meshJ5Vis, meshJ6Vis,
                colJ0, colJ1, colJ2, colJ3, colJ4, colJ5, colJ6);
            SphericalWrist6AxisRobot sphericalWrist6RobotCol = new SphericalWrist6AxisRobot(
                O1, O2, O3, O4, O5, O6,
                meshJ0Col, meshJ1Col, meshJ2Col, meshJ3Col, meshJ4Col, meshJ5Col, meshJ6Col,
                colJ0, colJ1, colJ2, colJ3, colJ4, colJ5, colJ6);
            // Callers receive the visual model at index 0 and the collision model at index 1.
            sphericalWrist6Robot.Add(sphericalWrist6RobotVis);
            sphericalWrist6Robot.Add(sphericalWrist6RobotCol);

            //--- END EFFECTOR ---//

            sphericalWrist6RobotVis.RobRootFrame = RobRootFrame;
            sphericalWrist6RobotVis.EndEffector = EndEff;
            return sphericalWrist6Robot;
        }

        public static EndEffector AssemblyEndEffector(Joint joint)
        {
            List<GeometryBase> visEEMesh = new List<GeometryBase> { };

            List<Color> visCol = new List<Color> { };
            Plane EEShaftTF = Plane.Unset;
            Plane AttachmentPlane = Plane.Unset;

            Link eeVisMesh = joint.child;
            Link eeColMesh = joint.parent;

            EndEffector returnedEndEff = null;

            return returnedEndEff;
        }

        /// <summary>
        /// Only the first joint is used: its parent is the fixed base and its child the moving
        /// carriage.
        /// </summary>
        public static List<LinearAxis> AssemblyLinearAxis(List<Joint> joints)
        {
            List<GeometryBase> baseVisMesh = new List<GeometryBase> { };
            List<GeometryBase> baseColMesh = new List<GeometryBase> { };
            List<Color> baseColor = new List<Color> { };
            List<Color> linkColor = new List<Color> { };
            Plane RootFrame = Plane.WorldXY;
            Plane AxisFrame = Plane.Unset;
            Vector3d MotionVector = Vector3d.Unset;
            Interval MotionRange = Interval.Unset;
            List<GeometryBase> visMesh = new List<GeometryBase> { };
            List<GeometryBase> colMesh = new List<GeometryBase> { };

            // LINK 1
            Joint joint = joints[0];
            Link baseLink = joint.parent;
            Link axisLink = joint.child;
            // linkOrigin is still (0,0,0) after FindJoints, so this moves the carriage by the
            // joint origin, already in millimeters.
            axisLink.TransformLink(Transform.Translation(new Vector3d(axisLink.linkOrigin + joint.origin)));
            baseVisMesh = baseLink.visMesh;
            baseColMesh = baseLink.colMesh;
            baseColor = baseLink.visColor;
            visMesh = axisLink.visMesh;
            colMesh = axisLink.colMesh;
            linkColor = axisLink.visColor;

            // The axis frame is world-aligned and moved to the joint origin; the joint's rpy is
            // not applied to it.
            AxisFrame = Plane.WorldXY;
            AxisFrame.Origin = joint.origin;
            // The axis direction is taken as read from the URDF, without scaling or unitizing.
            MotionVector = joint.axis;
            // Travel limits are converted from meters to millimeters, e.g. lower "0" and upper
            // "3.5" give an interval of 0 to 3500. A missing limit element or attribute throws
            // NullReferenceException.
            MotionRange = new Interval(
                Convert.ToDouble(joint.limit.Attribute("lower").Value, CultureInfo.InvariantCulture) * 1000.0,
                Convert.ToDouble(joint.limit.Attribute("upper").Value, CultureInfo.InvariantCulture) * 1000.0);

            List <LinearAxis> linearAxis = new List<LinearAxis>();
            // As with the robot, index 0 is the visual axis and index 1 the collision axis, and
            // both share the same frames, range and colors.
            LinearAxis linearAxisVis = new LinearAxis(RootFrame, AxisFrame, AxisFrame, MotionVector, MotionRange, baseVisMesh, visMesh, baseColor, linkColor);
            LinearAxis linearAxisCol = new LinearAxis(RootFrame, AxisFrame, AxisFrame, MotionVector, MotionRange, baseColMesh, colMesh, baseColor, linkColor);
            linearAxis.Add(linearAxisVis);
            linearAxis.Add(linearAxisCol);
            linearAxisVis.RootFrame = RootFrame;

            return linearAxis;
        }

        /// <summary>
        ///  Read an ASCII STL file. 1 file can contain multiple meshes
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="stlNames"></param>
        /// <returns></returns>
        private static List<Mesh> ReadAsciiFile(string fileName, out List<string> stlNames)
        {
            // Calls the per-solid reader repeatedly on one stream, so each call resumes where the
            // previous solid ended.
            string headerText = "no name";
            List<Mesh> STLMesh = new List<Mesh>();

            stlNames = new List<string>();

            if (File.Exists(fileName))
            {
                using (var reader = new StreamReader(fileName))
                {
                    Mesh mesh;
                    do
                    {
                        // A solid with no facets comes back as an empty mesh and is skipped, while
                        // null stops the loop. That null comes either from end of file or from a
                        // solid whose vertex count did not match its facet count, and in the
                        // latter case any later solids are not read.
                        mesh = ReadAsciiFile(reader, out headerText);
                        if (mesh != null && mesh.Faces.Count > 0)
                        {
                            STLMesh.Add(mesh);
                            stlNames.Add(headerText);
                        }
                    } while (mesh != null);
                }
            }

            return STLMesh;
        }

        /// <summary>
        /// Read one solid of an ASCII STL file. 1 mesh at a time.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private static Mesh ReadAsciiFile(StreamReader reader, out string text)
        {
            // These initial values are overwritten before use; text is an out parameter, so it
            // must be assigned on every path.
            string nextLine = "Pas de fichier";
            string[] tokens = { " " };
            int nTri = 0;
            Mesh STLMesh = new Mesh();
            text = "no name";

            nextLine = reader.ReadLine();

            if (nextLine != null)
            {
                // The first line is expected to be "solid <name>"; the last token becomes the mesh
                // name, and a bare "solid" leaves "no name".
                tokens = nextLine.Split(new char[3] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > 1)
                {
                    STLMesh.SetUserString("Name", tokens[tokens.Length - 1]);
                    text = tokens[tokens.Length - 1];
                }

                nextLine = reader.ReadLine();

                // Every line read inside the loop is tested for vertex and endfacet before the
                // condition checks it for endsolid. Facet normals in the file are not read;
                // normals are computed afterwards.
                while (nextLine != null && !(nextLine.Contains("endsolid") || nextLine.Contains("end solid")))
                {
                    nextLine = reader.ReadLine();
                    if (nextLine != null && nextLine.Contains("vertex"))
                    {
                        tokens = nextLine.Split(new char[3] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        if (tokens.Length > 3)
                        {
                            // A vertex line splits into "vertex", x, y, z, so tokens 1 to 3 hold
                            // the coordinates.
                            STLMesh.Vertices.Add(double.Parse(tokens[1], CultureInfo.InvariantCulture), double.Parse(tokens[2], CultureInfo.InvariantCulture), double.Parse(tokens[3], CultureInfo.InvariantCulture));
                        }
                    }
                    if (nextLine != null && nextLine.Contains("endfacet"))
                    {
                        nTri++;
                    }
                }

                // If data are not separated in array, decomposing faces
                if (STLMesh.Vertices.Count == nTri * 3)
                {
                    for (int i = 0; i < nTri; i++)
                    {
                        STLMesh.Faces.AddFace(i * 3, (i * 3) + 1, (i * 3) + 2);
                    }
                    // Face normals were never filled from the file, so whenever faces exist the
                    // counts differ and the normals are rebuilt.
                    if (STLMesh.FaceNormals.Count != STLMesh.Faces.Count)
                    {
                        STLMesh.RebuildNormals();
                    }
                    STLMesh.Normals.ComputeNormals();
                }
                else
                {
                    // A count mismatch discards the whole solid rather than guessing which
                    // vertices belong together.
                    STLMesh = null;
                }

            } else
            {
                // Null at end of stream is what ends the calling loop.
                STLMesh = null;
            }

            return STLMesh;
        }

        /// <summary>
        ///  Read a binary STL file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="headerText"></param>
        /// <returns></returns>
        private static Mesh ReadBinaryFile(string fileName, out string headerText)
        {
            // The standard binary layout is an 80-byte header, a 32-bit triangle count, then 50
            // bytes per triangle: a normal and three vertices as 12 floats, plus a 2-byte
            // attribute count. A valid file is therefore 84 + 50 × count bytes; a shorter one
            // makes a read throw EndOfStreamException.
            char[] header = null;
            int nTri = 0;
            Mesh STLMesh = new Mesh();

            if (File.Exists(fileName))
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    // The header bytes, including any padding, become the name returned through
                    // headerText.
                    header = Encoding.UTF8.GetChars(reader.ReadBytes(80));
                    nTri = reader.ReadInt32();

                    for (int i = 0; i < nTri; i++)
                    {
                        float nx = reader.ReadSingle();
                        float ny = reader.ReadSingle();
                        float nz = reader.ReadSingle();
                        // Normals stored in the file are kept as face normals, one per triangle in
                        // file order.
                        STLMesh.FaceNormals.AddFaceNormal(nx, ny, nz);

                        float x = reader.ReadSingle();
                        float y = reader.ReadSingle();
                        float z = reader.ReadSingle();
                        // As in the ASCII reader, every triangle gets its own three vertices, so
                        // the face built for triangle i uses vertices 3i to 3i+2.
                        STLMesh.Vertices.Add(x, y, z);

                        x = reader.ReadSingle();
                        y = reader.ReadSingle();
                        z = reader.ReadSingle();
                        STLMesh.Vertices.Add(x, y, z);

                        x = reader.ReadSingle();
                        y = reader.ReadSingle();
                        z = reader.ReadSingle();
                        STLMesh.Vertices.Add(x, y, z);

                        // The attribute bytes are read only to advance the stream to the next
                        // triangle.
                        short attributeByteCount = reader.ReadInt16();
                    }

                    for (int i = 0; i < nTri; i++)
                    {
                        STLMesh.Faces.AddFace(i * 3, (i * 3) + 1, (i * 3) + 2);
                    }
                }
            }

            headerText = new string(header);
            // Vertex normals are derived from the faces after all triangles are added; a missing
            // file leaves the mesh empty.
            STLMesh.Normals.ComputeNormals();

            return STLMesh;
        }

        /// <summary>
        /// Class to build a Link from different origins and meshes
        /// </summary>
        public class Link
        {
            /// <summary>
            /// Set by FindLink from the link element's name attribute.
            /// </summary>
            public string name;
            /// <summary>
            /// Reference point of the link: the center for ScaleToMM, and moved along with the
            /// geometry by TransformLink.
            /// </summary>
            public Point3d linkOrigin;
            /// <summary>
            /// One entry per visual element, in the same order as visColor but not necessarily in
            /// step with visMesh.
            /// </summary>
            public List<Point3d> visOrigin;
            public List<Point3d> colOrigin;
            public List<GeometryBase> visMesh;
            public List<GeometryBase> colMesh;
            public List<Color> visColor;

            /// <summary>
            /// Stores the given lists as they are; the transform methods later swap in new lists
            /// rather than editing these.
            /// </summary>
            public Link(string name, Point3d linkOrigin,
                List<Point3d> visOrigin, List<Point3d> colOrigin,
                List<GeometryBase> visMesh, List<GeometryBase> colMesh,
                List<Color> visColor)
            {
                this.name = name;
                this.linkOrigin = linkOrigin;
                this.visOrigin = visOrigin;
                this.colOrigin = colOrigin;
                this.visMesh = visMesh;
                this.colMesh = colMesh;
                this.visColor = visColor;
            }

            /// <summary>
            /// Leaves every list null; TransformLink and ScaleToMM need them set, which FindLink
            /// does before returning.
            /// </summary>
            public Link() { }

            /// <summary>
            /// Transform a list of geometries, using a transform function
            /// </summary>
            /// <param name="geometries"></param>
            /// <param name="transform"></param>
            /// <param name="transformedGeo"></param>
            public void TransformGeometries(List<GeometryBase> geometries, Transform transform, out List<GeometryBase> transformedGeo)
            {
                // Each geometry is duplicated before transforming, so the input list and its
                // objects stay untouched and the caller receives a new list.
                List<GeometryBase> returnedGeo = new List<GeometryBase>();
                foreach (GeometryBase g in geometries)
                {
                    GeometryBase t = g.Duplicate();
                    t.Transform(transform);
                    returnedGeo.Add(t);
                }
                transformedGeo = returnedGeo;
            }

            /// <summary>
            /// Transform a list of points, using a transform function
            /// </summary>
            /// <param name="pts"></param>
            /// <param name="transform"></param>
            /// <param name="transformedPts"></param>
            public void TransformPts(List<Point3d> pts, Transform transform, out List<Point3d> transformedPts)
            {
                List<Point3d> returnedPts = new List<Point3d>();
                foreach (Point3d p in pts)
                {
                    // Point3d is a value type, so t is a separate copy and transforming it does
                    // not alter the source list.
                    Point3d t = p;
                    t.Transform(transform);
                    returnedPts.Add(t);
                }
                transformedPts = returnedPts;
            }

            /// <summary>
            /// Transform link using a transform function
            /// </summary>
            /// <param name="transform"></param>
            public void TransformLink(Transform transform)
            {
                // linkOrigin is a field, so Transform updates it in place, keeping it in step with
                // the moved geometry.
                this.linkOrigin.Transform(transform);

                // All four lists are replaced by new lists, so anyone still holding the old list
                // references keeps the untransformed data.
                TransformPts(this.visOrigin, transform, out var transformedVO);
                this.visOrigin = transformedVO;

                TransformPts(this.colOrigin, transform, out var transformedCO);
                this.colOrigin = transformedCO;

                TransformGeometries(this.visMesh, transform, out var tvis);
                this.visMesh = tvis;

                TransformGeometries(this.colMesh, transform, out var tcol);
                this.colMesh = tcol;
            }

            /// <summary>
            /// Scale link meshes to millimeters
            /// </summary>
            public void ScaleToMM()
            {
                // Scaling around linkOrigin multiplies offsets from that point by 1000 and leaves
                // linkOrigin itself fixed: with linkOrigin (0,0,0), a point (0.1, 0, 0.05) becomes
                // (100, 0, 50). The same factor is applied to origins and meshes so they stay
                // consistent.
                TransformPts(this.visOrigin, Transform.Scale(this.linkOrigin, 1000.0), out var transfoV);
                this.visOrigin = transfoV;

                TransformPts(this.colOrigin, Transform.Scale(this.linkOrigin, 1000.0), out var transfoC);
                this.colOrigin = transfoC;

                TransformGeometries(this.visMesh, Transform.Scale(this.linkOrigin, 1000.0), out var transfoVM);
                this.visMesh = transfoVM;

                TransformGeometries(this.colMesh, Transform.Scale(this.linkOrigin, 1000.0), out var transfoCM);
                this.colMesh = transfoCM;
            }
        }

        /// <summary>
        /// Class to build a Joint object from a parent, child, origin, rotation, axis and limit
        /// </summary>
        public class Joint
        {
            /// <summary>
            /// name and type are copied from the joint element's attributes.
            /// </summary>
            public string name;
            public string type;
            /// <summary>
            /// World-frame millimeters once Assembly6AxisRobot has chained the transforms; before
            /// that, millimeters relative to the parent link.
            /// </summary>
            public Point3d origin;
            /// <summary>
            /// Roll, pitch and yaw in radians, stored in X, Y and Z.
            /// </summary>
            public Point3d rpy;
            /// <summary>
            /// Zero vector when the joint element has no axis.
            /// </summary>
            public Vector3d axis;
            /// <summary>
            /// Raw limit element, or null when absent; AssemblyLinearAxis reads its lower and upper
            /// attributes.
            /// </summary>
            public XElement limit;

            public Link parent; //.URDF.Link name="baseLink"
            public Link child; // .URDF.Link name="link_1"

            /// <summary>
            /// This overload leaves axis as the zero vector and limit null.
            /// </summary>
            public Joint(string name, string type, Point3d origin, Point3d rpy, Link parent, Link child)
            {
                this.name = name;
                this.type = type;
                this.origin = origin;
                this.rpy = rpy;
                this.parent = parent;
                this.child = child;
            }

            public Joint(string name, string type, Point3d origin, Point3d rpy, Vector3d axis, XElement limit, Link parent, Link child)
            {
                this.name = name;
                this.type = type;
                this.origin = origin;
                this.rpy = rpy;
                this.axis = axis;
                this.limit = limit;
                this.parent = parent;
                this.child = child;
            }

            /// <summary>
            /// FindJoints uses this and then fills every field except axis and limit, which it sets
            /// only when the URDF provides them.
            /// </summary>
            public Joint() { }
        }
    }
}
