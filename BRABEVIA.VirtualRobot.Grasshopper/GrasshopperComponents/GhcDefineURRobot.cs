/*
 * Gathers six axis pivot points, seven geometry lists (the base and one per axis), a base frame
 * and an optional end effector, and packs them into a NonSphericalWrist6AxisRobot sent out on a
 * single "Robot" output. RegisterInputParams declares the inputs in a fixed order, and
 * SolveInstance reads them back by their full names, so each name used in a GetData call must
 * match its registration exactly. No state is kept between solutions: every solve builds a new
 * robot from the current inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using BRABEVIA.VirtualRobot.Core;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    /// <summary>
    /// Represents a component for defining Universal (UR) robot.
    /// </summary>
    public class GhcDefineURRobot : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhcDefineURRobot class.
        /// </summary>
        public GhcDefineURRobot()
          : base("Define UR Robot", "Define UR Robot",
              "Define the geometric data for a Universal (UR) robot.\n" +
              "This component assumes that the robot geometries were modelled with the robot base at the world origin.",
              "VirtualRobot", "Universal Robots")
        { }
        /// <summary>
        /// Provides an Icon for every component instance.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Icon_Define_UR_Robot;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{265d1fb4-08db-4fbf-a4f4-bae21f8f634b}");
        /// <summary>
        /// Secondary exposure places the component in the second group of its panel in the
        /// "Universal Robots" subcategory.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The six pivot points use item access and are passed to the robot constructor in axis
            // order, so the order of these registrations matters.
            pManager.AddPointParameter("Axis 1 Pivot Point", "A1 Pivot", "Axis 1 Pivot Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 2 Pivot Point", "A2 Pivot", "Axis 2 Pivot Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 3 Pivot Point", "A3 Pivot", "Axis 3 Pivot Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 4 Pivot Point", "A4 Pivot", "Axis 4 Pivot Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 5 Pivot Point", "A5 Pivot", "Axis 5 Pivot Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 6 Pivot Point", "A6 Pivot", "Axis 6 Pivot Point", GH_ParamAccess.item);
            // Each geometry input uses list access, so one link can be made of several objects,
            // all handed to the robot as a list.
            pManager.AddGeometryParameter("Base Geometry", "Base Geometry", "Base Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 1 Geometry", "A1 Geometry", "Axis 1 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 2 Geometry", "A2 Geometry", "Axis 2 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 3 Geometry", "A3 Geometry", "Axis 3 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 4 Geometry", "A4 Geometry", "Axis 4 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 5 Geometry", "A5 Geometry", "Axis 5 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 6 Geometry", "A6 Geometry", "Axis 6 Geometry", GH_ParamAccess.list);
            // Because World XY is supplied as the default, the base frame has a value even when
            // nothing is connected.
            pManager.AddPlaneParameter("Base Frame", "Base Frame", "The frame that describe the position and orientation of the base of the robot",
                                       GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector", "End Effector", "End Effector", GH_ParamAccess.item);
            // Index 14 is the End Effector input (0–5 are pivots, 6–12 are geometries, 13 is the
            // base frame), so adding or reordering inputs above it changes which parameter becomes
            // optional.
            pManager[14].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The robot goes out as generic data, and SolveInstance writes it by this name.
            pManager.AddGenericParameter("Robot", "Robot", "Robot", GH_ParamAccess.item);
        }

        /// <summary>
        /// Called when all the required input has been supplied.
        /// This is where all the actual geometry computing should occur.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // input variables
            Point3d pivot1 = Point3d.Unset;
            Point3d pivot2 = Point3d.Unset;
            Point3d pivot3 = Point3d.Unset;
            Point3d pivot4 = Point3d.Unset;
            Point3d pivot5 = Point3d.Unset;
            Point3d pivot6 = Point3d.Unset;

            List<GeometryBase> geometryBase = new List<GeometryBase>();
            List<GeometryBase> geometryAxis1 = new List<GeometryBase>();
            List<GeometryBase> geometryAxis2 = new List<GeometryBase>();
            List<GeometryBase> geometryAxis3 = new List<GeometryBase>();
            List<GeometryBase> geometryAxis4 = new List<GeometryBase>();
            List<GeometryBase> geometryAxis5 = new List<GeometryBase>();
            List<GeometryBase> geometryAxis6 = new List<GeometryBase>();

            Plane frameBase = Plane.Unset;
            // Starts as null and stays null when the optional End Effector input is not connected;
            // that null is then assigned to the robot as is.
            EndEffector endEffector = null;

            // read input
            DA.GetData("Axis 1 Pivot Point", ref pivot1);
            // The return value of each GetData call is not checked, so a pivot that is not read
            // stays Point3d.Unset.
            DA.GetData("Axis 2 Pivot Point", ref pivot2);
            DA.GetData("Axis 3 Pivot Point", ref pivot3);
            DA.GetData("Axis 4 Pivot Point", ref pivot4);
            DA.GetData("Axis 5 Pivot Point", ref pivot5);
            DA.GetData("Axis 6 Pivot Point", ref pivot6);

            // GetDataList adds to the lists created above, so each list holds exactly the items
            // from one input.
            DA.GetDataList("Base Geometry", geometryBase);
            DA.GetDataList("Axis 1 Geometry", geometryAxis1);
            DA.GetDataList("Axis 2 Geometry", geometryAxis2);
            DA.GetDataList("Axis 3 Geometry", geometryAxis3);
            DA.GetDataList("Axis 4 Geometry", geometryAxis4);
            DA.GetDataList("Axis 5 Geometry", geometryAxis5);
            DA.GetDataList("Axis 6 Geometry", geometryAxis6);

            // Reads the base frame, which falls back to the World XY default registered above.
            DA.GetData("Base Frame", ref frameBase);
            DA.GetData("End Effector", ref endEffector);

            // create robot
            NonSphericalWrist6AxisRobot robot;
            // The constructor takes the six pivots first, then the base geometry, then the
            // geometry for axes 1 to 6, in the same order as the registrations.
            robot = new NonSphericalWrist6AxisRobot(
                pivot1, pivot2, pivot3, pivot4, pivot5, pivot6,
                geometryBase, geometryAxis1, geometryAxis2, geometryAxis3, geometryAxis4, geometryAxis5, geometryAxis6);
            // The base frame and end effector are set as properties after construction rather than
            // passed to the constructor.
            robot.BaseFrame = frameBase;
            robot.EndEffector = endEffector;

            // write output
            DA.SetData("Robot", robot);
        }
    }
}
