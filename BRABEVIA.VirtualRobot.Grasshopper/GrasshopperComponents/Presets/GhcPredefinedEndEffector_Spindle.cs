/*
 * Grasshopper component with no inputs that outputs a preset end effector made by
 * EndEffector.Create_Predefined_SpindleEndEffector, for use as the end effector input of a robot
 * preset. Each solve calls the factory, and the component keeps no instance of its own.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using System;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedEndEffector_Spindle : GH_Component
    {
        public GhcPredefinedEndEffector_Spindle()
          : base("Predefined Spindle End Effector", "EE", "Preset definition for spindle end effector", "VirtualRobot", "End Effectors")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Icon_Predefined_End_Effector_Spindle;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7f11d4c4-1aa5-4696-aadf-42332f914a7a}"); }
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
            pManager.AddGenericParameter("Spindle End Effector", "Spindle EE", "The spindle end effector", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The output is found by name, so this string must match the one registered above.
            DA.SetData("Spindle End Effector", EndEffector.Create_Predefined_SpindleEndEffector());
        }
    }
}
