using System;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedRobot_UniversalRobot_UR10 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhcPredefinedRobot_UniversalRobot_UR10 class.
        /// </summary>
        public GhcPredefinedRobot_UniversalRobot_UR10()
          : base("Predefined Universal Robot UR10", "UR10",
            "Preset robot definition for Universial Robot UR10",
            "VirtualRobot", "Universal Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.Icon_Predefined_Robot_UR10;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("39672b01-aae2-4fc8-a657-f65594f56fe3");

        /// <summary>
        /// Secondary exposure places this preset in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Base Frame", "Base Frame", "The frame that describes the position and orientation of the base of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector (Optional)", "End Effector", "The end effector. If left empty, the robot flange frame will be used as the TCP frame", GH_ParamAccess.item);
            // Index 1 is the End Effector input, so registration order must stay as is.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "UR10 Robot", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            NonSphericalWrist6AxisRobot ur10 = NonSphericalWrist6AxisRobot.Create_UR10();
            
            Plane baseFrame = Plane.WorldXY;
            EndEffector endEffector = null;

            // These lookups go by parameter name, so they must match the names registered above
            // exactly. Return values are ignored: an unconnected End Effector leaves endEffector
            // null and Base Frame falls back to WorldXY.
            DA.GetData("Base Frame", ref baseFrame);
            DA.GetData("End Effector (Optional)", ref endEffector);

            // A null end effector is assigned on purpose; per the input's description, the flange
            // frame then serves as TCP.
            ur10.EndEffector = endEffector;
            ur10.BaseFrame = baseFrame;
            
            DA.SetData("Robot", ur10);
        }
    }
}
