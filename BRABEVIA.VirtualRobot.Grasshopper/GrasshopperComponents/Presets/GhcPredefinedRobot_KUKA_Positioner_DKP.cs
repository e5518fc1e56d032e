/*
 * Poses a KUKA DKP two-axis positioner from a root frame and two axis values, and outputs its
 * meshes and load frame. The meshes of the latest solve are kept in a field that both viewport
 * drawing overrides read. In the coloured preview, mesh i is drawn with material i of
 * KUKAPositionerDKP.Materials. The preview mode is a menu toggle saved with the document, and
 * changing it only redraws the preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents.Presets
{
    public class GhcPredefinedRobot_KUKA_Positioner_DKP : GH_Component
    {
        /// <summary>
        /// Null until the first solve assigns it. The drawing loops index it by material position,
        /// so it needs at least as many meshes as there are materials.
        /// </summary>
        List<Mesh> oMeshes;

        /// <summary>
        /// True selects per-part material colours over the default preview. It is saved under
        /// "useColorPreview".
        /// </summary>
        private bool useColoredPreview = true;

        /// <summary>
        /// Initializes a new instance of the GhcPredefinedRobot_KUKA_Positioner_DKP class.
        /// </summary>
        public GhcPredefinedRobot_KUKA_Positioner_DKP()
            : base("Predefined KUKA DKP Positioner", "KUKA DKP", "Preset definition for KUKA DKP 2-axis positioner",
          "VirtualRobot", "KUKA Robots")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.Icon_Predefined_Robot_KUKA_DKP;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B728723B-1714-43F7-A55F-7E89F76BB92C");

        /// <summary>
        /// Places the component in the tertiary group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Root Frame", "Root Frame", "The frame that describes the position and orientation of the base (root) of the positioner", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Axis Value 1", "A1", "The value of axis 1", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Axis Value 2", "A1", "The value of axis 2", GH_ParamAccess.item, 0.0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Positioner meshes", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Load Frame", "F", "The load frame", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane rootFrame = Plane.WorldXY;
            // NaN is kept only if GetData supplies nothing, since both axis inputs default to 0.0.
            double axisValue1 = double.NaN;
            double axisValue2 = double.NaN;

            DA.GetData("Root Frame", ref rootFrame);
            DA.GetData("Axis Value 1", ref axisValue1);
            DA.GetData("Axis Value 2", ref axisValue2);

            // A new positioner is built at the current root frame on each solve.
            Positioner dkp = new KUKAPositionerDKP(rootFrame);

            Plane loadFrame;
            // Returns the posed meshes and fills loadFrame through the out parameter. The meshes
            // also feed the viewport preview.
            oMeshes = dkp.ComputePoseFromAxisValues(axisValue1, axisValue2, out loadFrame);

            DA.SetDataList("Meshes", oMeshes);
            DA.SetData("Load Frame", loadFrame);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // A locked component draws no wires.
            if (Locked)
                return;

            // Coloured wires need both the colored preview and Grasshopper's mesh-edge setting. If
            // either is off, the default wire drawing runs instead.
            if (useColoredPreview && global::Grasshopper.CentralSettings.PreviewMeshEdges)
            {
                // Draw Wires
                double mod = 0.5;
                for (int i = 0; i < KUKAPositionerDKP.Materials.Count; i++)
                {
                    Color col = KUKAPositionerDKP.Materials[i].Diffuse;
                    // Halves each channel so the edges are darker than the shaded faces. For
                    // example, a diffuse of (200, 120, 40) becomes (100, 60, 20), and this
                    // overload sets alpha to 255.
                    Color newCol = Color.FromArgb((int)(col.R * mod), (int)(col.G * mod), (int)(col.B * mod));

                    // Pairs mesh and material by index, so both lists must list the parts in the
                    // same order.
                    args.Display.DrawMeshWires(oMeshes[i], newCol);
                }
            }
            else
            {
                base.DrawViewportWires(args);
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (Locked)
                return;

            // Unlike the wires, the shaded colours do not depend on the mesh-edge setting.
            if (useColoredPreview)
            {
                // Draw Meshes
                for (int i = 0; i < KUKAPositionerDKP.Materials.Count; i++)
                {
                    // Each part is shaded with its own display material.
                    args.Display.DrawMeshShaded(oMeshes[i], KUKAPositionerDKP.Materials[i]);
                }
            }
            else
            {
                base.DrawViewportMeshes(args);
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Written under the key that Read expects.
            writer.SetBoolean("useColorPreview", useColoredPreview);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Restores the toggle before the base data is read. The key must match the one used in
            // Write.
            useColoredPreview = reader.GetBoolean("useColorPreview");
            return base.Read(reader);
        }


        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Colored Preview", (s, e) =>
            {
                useColoredPreview = !useColoredPreview;
                // Only the display changes, so ExpirePreview redraws without rerunning
                // SolveInstance.
                ExpirePreview(true);
            }, true, useColoredPreview);
        }
    }
}
