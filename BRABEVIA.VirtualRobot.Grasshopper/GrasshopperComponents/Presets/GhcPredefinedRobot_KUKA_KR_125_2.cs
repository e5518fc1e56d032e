using System;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    /// <summary>
    /// Preset component that outputs a KUKA KR 125-2 robot definition placed at a given root frame,
    /// with an optional end effector.
    /// </summary>
    public class GhcPredefinedRobot_KUKA_KR_125_2 : GH_Component
    {
        /// <summary>
        /// Template robot. On every solve this field is replaced by its own duplicate.
        /// </summary>
        SphericalWrist6AxisRobot KUKA_KR_125_2 = SphericalWrist6AxisRobot.Create_KR_125_2();

        /// <summary>
        /// Initializes a new instance of the GhcPredefinedRobot_KUKA_KR_125_2 class.
        /// </summary>
        public GhcPredefinedRobot_KUKA_KR_125_2()
          : base("Predefined KUKA KR 125-2", "KUKA KR 125-2",
            "Preset robot definition for KUKA KR 125-2",
            "VirtualRobot", "KUKA Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.Icon_Predefined_Robot_KUKA_KR_125_2;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("22bd6821-6731-4b54-a6d7-a6caf0e29cc4");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("RobRoot Frame", "RobRoot Frame", "The frame that describes the position and orientation of the base (root) of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector (Optional)", "End Effector", "The end effector. If left empty, the robot flange frame will be used as the TCP frame", GH_ParamAccess.item);
            // An empty end effector input leaves endEffector null, so the flange frame is used as
            // the TCP frame.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "KUKA KR 125-2 Robot", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane robRootFrame = Plane.WorldXY;
            EndEffector endEffector = null;

            DA.GetData("RobRoot Frame", ref robRootFrame);
            DA.GetData("End Effector (Optional)", ref endEffector);

            // The end effector and root frame are set on the instance returned by Duplicate rather
            // than on the robot output on the previous solve.
            KUKA_KR_125_2 = KUKA_KR_125_2.Duplicate();
            KUKA_KR_125_2.EndEffector = endEffector;
            KUKA_KR_125_2.RobRootFrame = robRootFrame;
            
            DA.SetData("Robot", KUKA_KR_125_2);
        }
    }
}
