/*
 * Models a two-axis positioner whose base, first-axis and second-axis meshes are placed in the
 * world from two axis angles in degrees. The meshes are decoded from embedded resources on the
 * first construction and kept in static fields shared by all instances; each pose call transforms
 * duplicates. The second-axis rotation acts inside the first axis's rotated frame, and both sit
 * under the placement given by RootFrame, which also carries the load frame.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core.Properties;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BRABEVIA.VirtualRobot.Core
{
    public class KUKAPositionerDKP : Positioner
    {
        private static Mesh meshBase = null;
        private static Mesh meshA1 = null;
        private static Mesh meshA2 = null;
        private static readonly double heightA1 = 510.0;
        private static readonly Plane loadFrame = new Plane(new Point3d(0, 0, 875), Vector3d.XAxis, Vector3d.YAxis);

        public Plane RootFrame;

        public KUKAPositionerDKP(Plane rootFrame)
        {
            RootFrame = rootFrame;
            // Only the first instance decodes the meshes; later ones reuse them.
            if (meshBase == null)
            {
                meshBase = GH_Convert.ByteArrayToCommonObject<Mesh>(Convert.FromBase64String(Resources.KUKA_DKP_A0_00));
                meshA1 = GH_Convert.ByteArrayToCommonObject<Mesh>(Convert.FromBase64String(Resources.KUKA_DKP_A1_00));
                meshA2 = GH_Convert.ByteArrayToCommonObject<Mesh>(Convert.FromBase64String(Resources.KUKA_DKP_A2_00));
            }
        }

        /// <param name="a1">Axis1 value in Degree</param>
        /// <param name="a2">Axis2 value in Degree</param>
        /// <param name="loadFrame">Load Frame</param>
        public override List<Mesh> ComputePoseFromAxisValues(double a1, double a2, out Plane loadFrame)
        {
            Transform xform = Transform.PlaneToPlane(Plane.WorldXY, RootFrame);

            Mesh mBase = meshBase.DuplicateMesh();
            mBase.Transform(xform);

            // Transforms compose right to left, so the newest factor acts first: the A1 part turns
            // about the X axis at height heightA1, then takes the root placement.
            xform = xform * Transform.Rotation(Util.ToRadian(a1), Vector3d.XAxis, new Point3d(0, 0, heightA1));
            Mesh mA1 = meshA1.DuplicateMesh();
            mA1.Transform(xform);

            // The A2 part and the load frame get the Z rotation about the origin first, then the
            // A1 rotation, then the root placement.
            xform = xform * Transform.Rotation(Util.ToRadian(a2), Vector3d.ZAxis, Point3d.Origin);
            Mesh mA2 = meshA2.DuplicateMesh();
            mA2.Transform(xform);

            // The out parameter hides the static field, so the class name is needed; Plane is a
            // value type, so the static frame stays unchanged.
            Plane _loadFrame = KUKAPositionerDKP.loadFrame;
            _loadFrame.Transform(xform);
            loadFrame = _loadFrame;

            return new List<Mesh> { mBase, mA1, mA2 };
        }

        public Plane ComputeLoadFrameFromAxisValues(double a1, double a2)
        {
            // Here the name refers to the static field. Rotating by a2, then a1, then placing at
            // the root gives the same load frame as ComputePoseFromAxisValues without duplicating
            // meshes.
            Plane _loadFrame = loadFrame;
            _loadFrame.Rotate(Util.ToRadian(a2), Vector3d.ZAxis, Point3d.Origin);
            _loadFrame.Rotate(Util.ToRadian(a1), Vector3d.XAxis, new Point3d(0, 0, heightA1));
            _loadFrame.Transform(Transform.PlaneToPlane(Plane.WorldXY, RootFrame));
            return _loadFrame;
        }
        /// <summary>
        /// Diffuse colours come from the KUKA palette on SphericalWrist6AxisRobot; the grey entry
        /// has a white specular colour and higher shine.
        /// </summary>
        public static readonly List<DisplayMaterial> Materials = new List<DisplayMaterial>
        {
            new DisplayMaterial(SphericalWrist6AxisRobot.ColorKUKABlack, Color.LightGray, Color.Black, Color.Black, 20, 0),
            new DisplayMaterial(SphericalWrist6AxisRobot.ColorKUKAOrange, Color.LightGray, Color.Black, Color.Black, 20, 0),
            new DisplayMaterial(SphericalWrist6AxisRobot.ColorKUKAGrey, Color.White, Color.Black, Color.Black, 30, 0)
        };
    }
}
