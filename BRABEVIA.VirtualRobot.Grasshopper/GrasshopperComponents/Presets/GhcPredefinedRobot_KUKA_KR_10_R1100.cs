/*
 * Grasshopper component that outputs a preset KUKA KR 10 R1100 robot, placed at a given root plane
 * and fitted with an optional end effector. A template robot is built by its factory when the
 * component is constructed. On each solve the field is replaced by a duplicate of itself, the end
 * effector and root frame are assigned to that duplicate, and it is sent to the output.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using System;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedRobot_KUKA_KR_10_R1100 : GH_Component
    {
        /// <summary>
        /// Built once per component instance; reassigned to a duplicate on every solve.
        /// </summary>
        SphericalWrist6AxisRobot KUKA_KR_10_R1100 = SphericalWrist6AxisRobot.Create_KR_10_R1100();

        public GhcPredefinedRobot_KUKA_KR_10_R1100()
          : base("Predefined KUKA KR 10 R1100", "KUKA KR 10 R1100", "Preset robot definition for KUKA KR 10 R1100", "VirtualRobot", "KUKA Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Icon_Predefined_Robot_KUKA_KR10_R1100;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{c671d9e8-9fa5-40c5-9cfb-e12eaf5d01a6}"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to world XY when unconnected.
            pManager.AddPlaneParameter("RobRoot Frame", "RobRoot Frame", "The frame that describes the position and orientation of the base (root) of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector (Optional)", "End Effector", "The end effector. If left empty, the robot flange frame will be used as the TCP frame", GH_ParamAccess.item);
            // Optional, so an empty input leaves the local end effector null and the robot gets no
            // end effector.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "KUKA KR 10 R1100 Robot", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane robotRootFrame = Plane.WorldXY;
            EndEffector endEffector = null;

            DA.GetData("RobRoot Frame", ref robotRootFrame);
            DA.GetData("End Effector (Optional)", ref endEffector);

            // The duplicate, not the instance output by the previous solve, receives the new end
            // effector and root frame and becomes this solve's output.
            KUKA_KR_10_R1100 = KUKA_KR_10_R1100.Duplicate();
            KUKA_KR_10_R1100.EndEffector = endEffector;
            KUKA_KR_10_R1100.RobRootFrame = robotRootFrame;

            // Output name must match the registered one, since it is looked up by name.
            DA.SetData("Robot", KUKA_KR_10_R1100);
        }
    }
}
