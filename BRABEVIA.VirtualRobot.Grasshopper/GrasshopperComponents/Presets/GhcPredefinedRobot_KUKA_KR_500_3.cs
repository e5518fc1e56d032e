using System;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Windows.Forms;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    /// <summary>
    /// Preset component that outputs a KUKA KR 500-3 robot definition placed at a given root frame,
    /// with an optional end effector.
    /// </summary>
    public class GhcPredefinedRobot_KUKA_KR_500_3 : GH_Component
    {
        /// <summary>
        /// Template robot. On every solve this field is replaced by its own duplicate.
        /// </summary>
        SphericalWrist6AxisRobot robot = SphericalWrist6AxisRobot.Create_KR_500_3();
        private string variant = "R2700";

        /// <summary>
        /// Initializes a new instance of the GhcPredefinedRobot_KUKA_KR_500_3 class.
        /// </summary>
        public GhcPredefinedRobot_KUKA_KR_500_3()
          : base("Predefined KUKA KR 500-3 Robot", "KUKA KR 500-3",
            "Preset robot definition for KUKA KR 500-3 (Select variant in right-click menu)",
            "VirtualRobot", "KUKA Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.Icon_Predefined_Robot_KUKA_KR_120;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("868f9c9e-e4e8-4ace-a2e6-8dcd69881ec4");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("RobRoot Frame", "RobRoot Frame", "The frame that describes the position and orientation of the base (root) of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector (Optional)", "End Effector", "The end effector. If left empty, the robot flange frame will be used as the TCP frame", GH_ParamAccess.item);
            // An empty end effector input leaves endEffector null, and the flange frame then acts
            // as the TCP frame.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "KUKA KR 500-3 Robot", GH_ParamAccess.item);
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

            // Properties are written to the instance returned by Duplicate, not to the robot
            // output on the previous solve.
            robot = robot.Duplicate();
            robot.EndEffector = endEffector;
            robot.RobRootFrame = robRootFrame;
            
            DA.SetData("Robot", robot);
        }
    }
}
