/*
 * Grasshopper component with no inputs that outputs a preset end effector made by
 * EndEffector.Create_Predefined_WindingEndEffector, for use as the end effector input of a robot
 * preset. Each solve calls the factory, and the component keeps no instance of its own.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using System;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedEndEffector_FibrePlacement : GH_Component
    {
        public GhcPredefinedEndEffector_FibrePlacement()
          : base("Predefined Fibre Placement End Effector", "EE", "Preset definition for the fibre placement end effector", "VirtualRobot", "End Effectors")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Icon_Predefined_End_Effector_Winding;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{51158c99-ede0-42ba-b8a9-044718ff8a46}"); }
        }

        public override GH_Exposure Exposure
        {
            // Secondary exposure puts it in the second group of its tab panel, apart from the
            // primary components.
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Fibre Placement End Effector", "Fibre Placement EE", "The fibre placement end effector", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The output is found by name, so this string must match the one registered above.
            DA.SetData("Fibre Placement End Effector", EndEffector.Create_Predefined_WindingEndEffector());
        }
    }
}
