/*
 * Grasshopper component that builds a plane from a location point and an orientation vector,
 * optionally relative to a reference plane. SolveInstance collects the three inputs and passes
 * their components to the static ComputeFrameFromXYZABC of the spherical wrist robot type, whose
 * result is the only output.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using System;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    public class GhcSetFrame : GH_Component
    {
        public GhcSetFrame()
          : base("Set Frame", "SFrame", "Create a frame based on XYZ-ABC data", "VirtualRobot", "Utilities")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.Icon_Set_Frame; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{be6406fa-3f56-4b76-9a8b-4e8a0235dd3b}"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Location defaults to the world origin and orientation to the zero vector when
            // unconnected.
            pManager.AddPointParameter("XYZ Location", "XYZ", "The frame origin", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("ABC Orientation", "ABC", "The frame orientation", GH_ParamAccess.item, Vector3d.Zero);
            pManager.AddPlaneParameter("Reference Frame", "R", "The reference frame. If none given, the world XY will be used instead", GH_ParamAccess.item);
            // Only the reference frame is optional.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Frame", "F", "Output frame", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d xyz = Point3d.Unset;
            DA.GetData("XYZ Location", ref xyz);
            Vector3d abc = Vector3d.Unset;
            DA.GetData("ABC Orientation", ref abc);
            // Starts as world XY so that an unconnected optional input leaves this value in place.
            Plane referenceFrame = Plane.WorldXY;
            DA.GetData("Reference Frame", ref referenceFrame);

            // The vector's X, Y and Z are passed as A, B and C, in that order, after the point's
            // coordinates.
            DA.SetData("Frame", SphericalWrist6AxisRobot.ComputeFrameFromXYZABC(xyz.X, xyz.Y, xyz.Z, abc.X, abc.Y, abc.Z, referenceFrame));
        }
    }
}
