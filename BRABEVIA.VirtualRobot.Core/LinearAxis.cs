/*
 * Models a linear axis carrying a robot and poses its geometry for a given axis value. The
 * constructor stores the frames and geometry lists, pads the color lists, and builds one display
 * material per color. ComputePoseFromAxisValues moves duplicated base geometry onto RootFrame,
 * moves duplicated link geometry by the same transform plus a slide along Axis, and carries
 * RobRootFrame along with the link so a robot can be mounted on it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Display;
using System.Runtime.CompilerServices;

namespace BRABEVIA.VirtualRobot.Core
{
    /// <summary>
    /// This class represents a linear axis that can be mounted on top of a robot.
    /// </summary>
    public class LinearAxis
    {
        public Plane RootFrame { get => rootFrame; set => rootFrame = value; }
        public Plane JointFrame { get => jointFrame; }
        public Plane RobRootFrame { get => robRootFrame; set => robRootFrame = value; }
        public Vector3d Axis { get => axis; }
        public Interval Domain { get => domain;  }
        public List<GeometryBase> GeometryBase { get => geometryBase;  }
        public List<GeometryBase> GeometryLink { get => geometryLink; }
        public List<Color> ColorBase { get => colorBase;  }
        public List<Color> ColorLink { get => colorLink;  }
        public List<DisplayMaterial> Materials { get => materials;  }
        private Plane rootFrame = Plane.WorldXY;
        private Plane jointFrame = Plane.Unset;
        private Plane robRootFrame = Plane.Unset;
        private Vector3d axis = Vector3d.XAxis;
        private Interval domain = Interval.Unset;
        private List<GeometryBase> geometryBase = null;
        private List<GeometryBase> geometryLink = null;
        private List<Color> colorBase = null;
        private List<Color> colorLink = null;
        private List<DisplayMaterial> materials = null;
        public LinearAxis(Plane rootFrame, Plane jointFrame, Plane robRootFrame, Vector3d axis, Interval domain, 
            List<GeometryBase> geometryBase, List<GeometryBase> geometryLink, 
            List<Color> colorBase, List<Color> colorLink)
        {
            // The lists are stored by reference, not copied, so the padding below also adds
            // entries to the caller's color lists.
            this.rootFrame = rootFrame;
            this.jointFrame = jointFrame;
            this.robRootFrame = robRootFrame;
            this.axis = axis;
            this.domain = domain;
            
            this.geometryBase = geometryBase;
            this.geometryLink = geometryLink;
            this.colorBase = colorBase;
            this.colorLink = colorLink;

            // Empty List instatiation for satabilty
            if (this.colorBase == null) this.colorBase = new List<Color>();
            if (this.colorLink == null) this.colorLink = new List<Color>();

            // Default color intsantiation
            for (int i = this.colorBase.Count; i < this.geometryBase.Count; i++) this.colorBase.Add(Color.LightGray);
            for (int i = this.colorLink.Count; i < this.geometryLink.Count; i++) this.colorLink.Add(Color.LightGray);

            // Material setting
            this.materials = new List<DisplayMaterial>();
            double shine = 20;
            foreach (Color col in this.colorBase) this.materials.Add(new DisplayMaterial(col, Color.LightGray, Color.Black, Color.Black, shine, 0));
            foreach (Color col in this.colorLink) this.materials.Add(new DisplayMaterial(col, Color.LightGray, Color.Black, Color.Black, shine, 0));
        }
        /// <summary>
        /// Leaves the geometry, color and material lists null and the frames at their field
        /// defaults.
        /// </summary>
        public LinearAxis() { }

        #region Methods
        /// <summary>
        /// Works on duplicates so the stored geometry stays in its modelling position, and appends
        /// to the output list so several calls can build one list.
        /// </summary>
        private static void TransformGeometries(List<GeometryBase> geometries, Transform transform, List<GeometryBase> transformedGeometries)
        {
            foreach (GeometryBase geo in geometries)
            {
                GeometryBase tempGeo = geo.Duplicate();
                tempGeo.Transform(transform);
                transformedGeometries.Add(tempGeo);
            }
        }

        /// <summary>
        /// Plane is a struct, so transforming the parameter leaves the caller's frame, here the
        /// robRootFrame field, unchanged.
        /// </summary>
        private static void TransformAxisFrame(Plane axisFrame, Transform transform, out Plane transPlane)
        {
            axisFrame.Transform(transform);
            transPlane = axisFrame;
        }

        /// <summary>
        /// This method computes the transformation of the geometry based 
        /// on the current axis values.
        /// </summary>
        /// <param name="axisValue">The translation along the axis.</param>
        /// <param name="robRootRotation">The rotation in degrees applied to the robot root frame.</param>
        /// <param name="oRobRootFrame">The transformed robot root frame.</param>
        /// <returns>The transformed geometry list.</returns>
        public List<GeometryBase> ComputePoseFromAxisValues(double axisValue, double robRootRotation, out Plane oRobRootFrame)
        {
            List<GeometryBase> transGeometryList = new List<GeometryBase>();

            oRobRootFrame = Plane.Unset;

            // Mount Transformation
            Transform t = Transform.PlaneToPlane(Plane.WorldXY, rootFrame);
            TransformGeometries(geometryBase, t, transGeometryList);


            // LinearAxis Transformation
            t = Transform.Multiply(t, Transform.Translation(axis * axisValue));
            TransformGeometries(geometryLink, t, transGeometryList);
            // The robot root frame moves with the link, so a robot mounted on it follows the
            // slide.
            TransformAxisFrame(robRootFrame, t, out oRobRootFrame);
            // Converts degrees to radians, e.g. 90 becomes π/2, and spins the frame about its own
            // Z axis after it has been moved.
            oRobRootFrame.Rotate(robRootRotation * (Math.PI / 180.0), oRobRootFrame.ZAxis);

            // Base geometries come first, followed by link geometries.
            return transGeometryList;
        }
        # endregion
    }
}
