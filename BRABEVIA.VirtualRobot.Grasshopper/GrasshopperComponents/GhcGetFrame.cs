using System;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;

using BRABEVIA.VirtualRobot.Core;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    /// <summary>
    /// Represents a component for getting the XYZ-ABC data of a frame.
    /// </summary>
    public class GhcGetFrame : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhcGetFrame class.
        /// </summary>
        public GhcGetFrame()
          : base("Get Frame", "GFrame",
              "Get XYZ-ABC data from frame",
              "VirtualRobot", "Utilities")
        { }
        /// <summary>
        /// Provides an Icon for every component instance.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Icon_Get_Frame;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{d575cc93-920e-40a8-b1bd-7f38474c7797}");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Frame", "F", "The frame whose xyzabc is to be computed", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Reference Frame", "R", "The reference frame. If none given, the world XY will be used instead", GH_ParamAccess.item);
            // Index 1 is Reference Frame. Making it optional lets the component solve with only a
            // Frame supplied.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("XYZ Location", "XYZ", "Output frame origin", GH_ParamAccess.item);
            pManager.AddVectorParameter("ABC Orientation", "ABC", "Output frame orientation as ABC rotations", GH_ParamAccess.item);
        }

        /// <summary>
        /// Called when all the required input has been supplied.
        /// This is where all the actual geometry computing should occur.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare placeholder variables and assign initial data.
            Plane frameIn = Plane.Unset;
            // WorldXY is kept when the optional Reference Frame input is empty, because GetData
            // then leaves the ref argument unchanged.
            Plane referenceFrame = Plane.WorldXY;
            double[] frameIn_XYZ_ABC;

            DA.GetData("Frame", ref frameIn);
            DA.GetData("Reference Frame", ref referenceFrame);

            // The static helper is used for any plane, not only a robot frame. The result must
            // hold at least six values: indices 0 to 2 are XYZ and 3 to 5 are the ABC rotations.
            frameIn_XYZ_ABC = BRABEVIA.VirtualRobot.Core.SphericalWrist6AxisRobot.ComputeXYZABCFromFrame(frameIn, referenceFrame, 3);
            // The ABC rotations go out as a Vector3d only as a container for three numbers, not as
            // a direction.
            DA.SetData("XYZ Location", new Point3d(frameIn_XYZ_ABC[0], frameIn_XYZ_ABC[1], frameIn_XYZ_ABC[2]));
            DA.SetData("ABC Orientation", new Vector3d(frameIn_XYZ_ABC[3], frameIn_XYZ_ABC[4], frameIn_XYZ_ABC[5]));
        }
    }
}
