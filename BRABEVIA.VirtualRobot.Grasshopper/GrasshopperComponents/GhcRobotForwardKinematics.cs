/*
 * Grasshopper component that turns a robot object and a list of axis values into posed robot
 * geometry, a TCP plane and a list of per-axis planes. SolveInstance reads both inputs and pads a
 * short axis list to six entries with zeros. It passes the list to whichever of the two supported
 * robot types the wrapped value is, and stores the returned geometry in a field. The viewport draw
 * overrides read that stored geometry and the robot's material list, so they show the most recent
 * solve, and a null geometry field suppresses all drawing. A context-menu flag, saved with the
 * document, picks material colouring or Grasshopper's default preview.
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
    public class GhcRobotForwardKinematics : GH_Component
    {
        /// <summary>
        /// Wrapped robot from the last solve; the draw methods check its type again to fetch the
        /// matching material list.
        /// </summary>
        private GH_ObjectWrapper iRobot;

        /// <summary>
        /// Axis values in degrees from the last solve, after zero padding.
        /// </summary>
        private List<double> iAxisValues = new List<double>();

        /// <summary>
        /// Posed geometry from the last solve, drawn by index against the robot's Materials list;
        /// null means nothing is drawn.
        /// </summary>
        private List<GeometryBase> oPoseGeometry;

        /// <summary>
        /// Chooses per-part material colouring over the default preview; persisted by Write and
        /// Read and flipped by the context menu item.
        /// </summary>
        private bool useColoredPreview = true;

        public GhcRobotForwardKinematics()
          : base("Robot Forward Kinematics", "Robot FK", "Compute the pose of the robot and the resulting TCP frame based on input axis values", "VirtualRobot", "Kinematics")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Icon_Robot_FK;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{c010ca3b-cf79-40b6-ad50-229b0f64f3fc}"); }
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
            pManager.AddGenericParameter("Robot", "Robot", "The robot", GH_ParamAccess.item);

            // With nothing connected the default pose 0, -90, 90, 0, 0, 0 degrees is used.
            pManager.AddNumberParameter("Axis Values", "Axis Values", "List of six axis values (in degrees)", GH_ParamAccess.list, new List<double> { 0, -90, 90, 0, 0, 0 });
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Pose Geometry", "Pose", "The robot pose geometry", GH_ParamAccess.list);

            pManager.AddPlaneParameter("TCP Frame", "TCP", "The resulting TCP Frame", GH_ParamAccess.item);

            pManager.AddPlaneParameter("Axis Frames", "Frames", "The resulting frame for each axis", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetData("Robot", ref iRobot);

            // A fresh list each solve keeps values from an earlier iteration from piling up.
            iAxisValues = new List<double>();
            DA.GetDataList("Axis Values", iAxisValues);

            // Any NaN axis value ends the solve before outputs are set, and clearing the geometry
            // field makes both draw overrides skip this component.
            foreach (double axisValue in iAxisValues)
            {
                if (double.IsNaN(axisValue))
                {
                    oPoseGeometry = null;
                    return;
                }
            }

            // Short lists are padded with zeros up to six, e.g. input [10, 20] becomes [10, 20, 0,
            // 0, 0, 0]; longer lists pass through unchanged.
            for (int i = iAxisValues.Count; i < 6; i++)
            {
                iAxisValues.Add(0);
            }

            // Computing poses
            Plane oTcpFrame = Plane.Unset;
            // Only the spherical wrist call fills this, so it is still null when the other robot
            // type or an invalid robot is used.
            List<Plane> oAxisFrames = null;

            // Dispatches on the runtime type of the wrapped value; only these two robot types are
            // handled.
            if (iRobot.Value is SphericalWrist6AxisRobot sphericalWrist6AxisRobot)
            {
                oPoseGeometry = sphericalWrist6AxisRobot.ComputePoseFromAxisValues(iAxisValues, out oTcpFrame, out oAxisFrames);
            }
            else if (iRobot.Value is NonSphericalWrist6AxisRobot nonSphericalWrist6AxisRobot)
            {
                oPoseGeometry = nonSphericalWrist6AxisRobot.ComputePoseFromAxisValues(iAxisValues, out oTcpFrame);
            }
            else
            {
                // Any other value gives an error message and no pose geometry.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid robot (please check the \"Robot\" input parameter");
                oPoseGeometry = null;
            }

            // Setting outputs

            DA.SetDataList("Pose Geometry", oPoseGeometry);

            // Stays Plane.Unset when the robot type is not recognised.
            DA.SetData("TCP Frame", oTcpFrame);

            DA.SetDataList("Axis Frames", oAxisFrames);
        }

        /// <summary>
        /// Draws the mesh edges of each posed part in a darkened material colour, but only when
        /// coloured preview is on and the global mesh-edge setting is enabled; otherwise the
        /// standard wire preview is drawn.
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

                // Edge colour is the diffuse colour scaled by 0.5, e.g. diffuse (200, 100, 40)
                // gives edges (100, 50, 20); the cast to int truncates fractions.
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
        /// parts dark grey; the mesh-edge setting is not consulted here.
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
                    // A new dark grey material is built for each extra part on every redraw.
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
