/*
 * Grasshopper component that solves a robot's axis values for a target TCP plane and then poses
 * the robot with those values. SolveInstance reads the robot, the target plane and a list of flip
 * toggles. It asks the matching robot type for axis values, then feeds them straight into the
 * forward pose routine. The posed geometry is kept in a field that the viewport draw overrides
 * read together with the robot's material list, so drawing reflects the most recent solve. An
 * out-of-reach target raises a warning, and a context-menu flag saved with the document switches
 * between material colouring and the default preview.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BRABEVIA.VirtualRobot.Core;
using BRABEVIA.VirtualRobot.Grasshopper.Properties;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using System.Windows.Forms;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    public class GhcRobotInverseKinematics : GH_Component
    {
        /// <summary>
        /// Wrapped robot from the last solve; the draw methods check its type again to look up
        /// materials.
        /// </summary>
        private GH_ObjectWrapper iRobot;
        /// <summary>
        /// Target plane from the last solve; starts unset.
        /// </summary>
        private Plane iTargetTcpFrame = Plane.Unset;
        /// <summary>
        /// Toggle list passed unchanged to the inverse solver.
        /// </summary>
        private List<bool> iAxisToggles;
        /// <summary>
        /// Posed geometry from the last solve, drawn by index against the robot's Materials list;
        /// null disables drawing.
        /// </summary>
        private List<GeometryBase> oPoseGeometry;

        /// <summary>
        /// Chooses material colouring over the default preview; persisted by Write and Read and
        /// flipped by the context menu item.
        /// </summary>
        bool useColoredPreview = true;

        public GhcRobotInverseKinematics()
          : base("Robot Inverse Kinematics", "Robot IK", "Given the input target TCP frame, compute the corresponding robot pose and the axis values", "VirtualRobot", "Kinematics")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Icon_Robot_IK;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{21479cfc-ebb1-4a92-898a-ac2852959aae}"); }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "The robot (including end effector)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Target TCP Frame", "Target TCP", "The frame that describes the position and orientation of the base of the robot", GH_ParamAccess.item);
            // With nothing connected, three false values are used.
            pManager.AddBooleanParameter("Axis Toggles", "Axis Toggles", "Three boolean values that toggle the flipping of the robot shoulder, elbow and wrist", GH_ParamAccess.list, new List<bool>() { false, false, false });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Pose Geometry", "Pose Geometry", "The robot pose", GH_ParamAccess.list);
            pManager.AddNumberParameter("Axis Values", "Axis Values", "The axis values", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Axis Frames", "Frames", "The resulting frame for each axis", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetData("Robot", ref iRobot);
            DA.GetData("Target TCP Frame", ref iTargetTcpFrame);
            // A fresh list each solve keeps toggles from an earlier iteration from piling up.
            iAxisToggles = new List<bool>();
            DA.GetDataList("Axis Toggles", iAxisToggles);

            // Both stay null when the robot type is not recognised; the axis frames also stay null
            // for the non-spherical wrist robot.
            List<double> oAxisValues = null;
            List<Plane> oAxisFrames = null;
            if (iRobot.Value is SphericalWrist6AxisRobot sphericalWrist6AxisRobot) 
            {
                // The solved values go straight into forward kinematics to build the pose; the TCP
                // frame that call returns is discarded.
                oAxisValues = sphericalWrist6AxisRobot.ComputeAxisValuesFromTargetTcpFrame(iTargetTcpFrame, iAxisToggles);
                oPoseGeometry = sphericalWrist6AxisRobot.ComputePoseFromAxisValues(oAxisValues, out _, out oAxisFrames);
            }
            else if (iRobot.Value is NonSphericalWrist6AxisRobot nonSphericalWrist6AxisRobot)
            {
                oAxisValues = nonSphericalWrist6AxisRobot.ComputeAxisValuesFromTargetTcpFrame(iTargetTcpFrame, iAxisToggles);
                oPoseGeometry = nonSphericalWrist6AxisRobot.ComputePoseFromAxisValues(oAxisValues, out _);
            }
            else
            {
                // Any other value gives an error message and no pose geometry, axis values or
                // frames.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid robot (please check the input paramerter Robot");
                oPoseGeometry = null;
            }

            // A NaN in the first axis value is taken as the sign that the target is out of reach;
            // e.g. a result starting with NaN raises the warning, while the outputs below are
            // still set.
            if (oAxisValues != null && oAxisValues.Count > 0 && double.IsNaN(oAxisValues[0]))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The robot cannot reach the target TCP frame");
            }


            DA.SetDataList("Pose Geometry", oPoseGeometry);
            DA.SetDataList("Axis Values", oAxisValues);
            DA.SetDataList("Axis Frames", oAxisFrames);
        }

        /// <summary>
        /// Draws each posed part's mesh edges in a darkened material colour when coloured preview
        /// is on and the global mesh-edge setting is enabled; otherwise the standard wire preview
        /// is drawn.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked || oPoseGeometry == null)
            {
                return;
            }

            // Draw colored preview
            if (useColoredPreview && CentralSettings.PreviewMeshEdges)
            {
                List<DisplayMaterial> materials = null;
                if (iRobot.Value is SphericalWrist6AxisRobot sphericalWrist6AxisRobot)
                {
                    materials = sphericalWrist6AxisRobot.Materials;
                }
                else if (iRobot.Value is NonSphericalWrist6AxisRobot nonSphericalWrist6AxisRobot)
                {
                    materials = nonSphericalWrist6AxisRobot.Materials;
                }

                // Edge colour is the diffuse colour scaled by 0.5, e.g. diffuse (180, 90, 30)
                // gives edges (90, 45, 15); the cast to int truncates fractions.
                double k = 0.5;
                for (int i = 0; i < materials.Count; i++)
                {
                    Color c = materials[i].Diffuse;
                    args.Display.DrawMeshWires(oPoseGeometry[i] as Mesh, Color.FromArgb((int)(c.R * k), (int)(c.G * k), (int)(c.B * k)));
                }

                // Parts past the end of the material list get black edges.
                for (int i = materials.Count; i < oPoseGeometry.Count; i++)
                {
                    args.Display.DrawMeshWires(oPoseGeometry[i] as Mesh, Color.Black);
                }
            }
            // Draw default grasshopper preview
            else
            {
                base.DrawViewportWires(args);
            }
        }

        /// <summary>
        /// Shaded counterpart of the wire preview: each part gets its matching material, any extra
        /// parts dark grey; the mesh-edge setting is not consulted.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (Locked || oPoseGeometry == null)
            {
                return;
            }

            // Draw colored preview
            if (useColoredPreview)
            {
                List<DisplayMaterial> materials = null;
                if (iRobot.Value is SphericalWrist6AxisRobot sphericalWrist6AxisRobot)
                {
                    materials = sphericalWrist6AxisRobot.Materials;
                }
                else if (iRobot.Value is NonSphericalWrist6AxisRobot nonSphericalWrist6AxisRobot)
                {
                    materials = nonSphericalWrist6AxisRobot.Materials;
                }

                for (int i = 0; i < materials.Count; i++)
                {
                    args.Display.DrawMeshShaded(oPoseGeometry[i] as Mesh, materials[i]);
                }

                for (int i = materials.Count; i < oPoseGeometry.Count; i++)
                {
                    args.Display.DrawMeshShaded(oPoseGeometry[i] as Mesh, new DisplayMaterial(Color.DarkGray));
                }
            }
            // Draw default grasshopper preview
            else
            {
                base.DrawViewportMeshes(args);
            }
        }

        public override bool Write(GH_IWriter writer)
        {
            // The key must match the one read in Read for the setting to survive saving and
            // reopening.
            writer.SetBoolean("useColorPreview", useColoredPreview);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            useColoredPreview = reader.GetBoolean("useColorPreview");
            return base.Read(reader);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // Adds a checked item showing the current state; clicking flips the flag and expires
            // only the preview, so the viewport redraws without a new solve.
            GH_DocumentObject.Menu_AppendItem(menu, "Colored Preview", delegate (object s, EventArgs e)
            {
                useColoredPreview = !useColoredPreview;
                ExpirePreview(true);
            }, true, useColoredPreview);
        }
    }
}
