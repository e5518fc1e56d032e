/*
 * Builds a KUKA KR 210 robot definition in either the R2700 or R3100 variant, places it at the
 * given root frame and attaches an optional end effector. The variant string and the preset robot
 * change together, either from the right-click menu or when Read restores the stored "variant"
 * value. Each solve works on a duplicate of the held preset, keeps that duplicate and outputs it.
 */
using System;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Windows.Forms;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedRobot_KUKA_KR_210 : GH_Component
    {
        /// <summary>
        /// Holds the R2700 preset until Read or the menu swaps it. Each solve then replaces it with
        /// its configured duplicate.
        /// </summary>
        private SphericalWrist6AxisRobot robot = SphericalWrist6AxisRobot.Create_KR_210_R2700();
        /// <summary>
        /// Drives which menu item is checked and is the only value persisted. The preset in robot
        /// has to correspond to it.
        /// </summary>
        private string variant = "R2700";

        /// <summary>
        /// Initializes a new instance of the GhcPredefinedRobot_KUKA_KR_210 class.
        /// </summary>
        public GhcPredefinedRobot_KUKA_KR_210()
          : base("Predefined KUKA KR 210 Robot", "KUKA KR 210",
            "Preset robot definition for KUKA KR 210 R2700/R3100 (Select variant in right-click menu)",
            "VirtualRobot", "KUKA Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.Icon_Predefined_Robot_KUKA_KR_210;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6f608ece-013f-404e-b72d-52dd5a3e04c5");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("RobRoot Frame", "RobRoot Frame", "The frame that describes the position and orientation of the base (root) of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector (Optional)", "End Effector", "The end effector. If left empty, the robot flange frame will be used as the TCP frame", GH_ParamAccess.item);
            // Refers to the end effector because of its registration order above.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "KUKA KR 120 Robot", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane robRootFrame = Plane.WorldXY;
            EndEffector endEffector = null;

            // An unconnected end effector leaves null here, which is passed on to the robot.
            DA.GetData("RobRoot Frame", ref robRootFrame);
            DA.GetData("End Effector (Optional)", ref endEffector);

            // The duplicate receives the new end effector and frame and is stored for the next
            // solve.
            robot = robot.Duplicate();
            robot.EndEffector = endEffector;
            robot.RobRootFrame = robRootFrame;

            DA.SetData("Robot", robot);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The key must match the one read in Read.
            writer.SetString("variant", variant);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            variant = reader.GetString("variant");

            // Only R3100 needs replacing, because the field initializer already built the R2700
            // preset. Unrecognised values keep that preset.
            if (variant == "R3100")
            {
                robot = SphericalWrist6AxisRobot.Create_KR_210_R3100();
            }

            return base.Read(reader);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // Each item is checked when its name equals variant.
            Menu_AppendItem(menu, "R2700", (s, e) =>
            {
                if (variant == "R2700")
                    return;

                variant = "R2700";
                // Discards the configured robot for a fresh preset. The solve triggered by
                // ExpireSolution(true) reapplies the inputs.
                robot = SphericalWrist6AxisRobot.Create_KR_210_R2700();
                ExpireSolution(true);
            }, true, variant == "R2700");

            Menu_AppendItem(menu, "R3100", (s, e) =>
            {
                if (variant == "R3100")
                    return;

                variant = "R3100";
                robot = SphericalWrist6AxisRobot.Create_KR_210_R3100();
                ExpireSolution(true);

            }, true, variant == "R3100");
        }

    }
}
