/*
 * Collects six pivot points, seven geometry lists, a base frame and an optional end effector, and
 * outputs one SphericalWrist6AxisRobot. Inputs are registered by position but read back by name,
 * so a renamed input must be changed both in RegisterInputParams and in SolveInstance. The robot
 * is first built from the pivots and geometry lists. The base frame and end effector are then set
 * on it as properties before the result is output.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    public class GhcDefineRobot : GH_Component
    {
        public GhcDefineRobot() : base("Define 6-Axis KUKA Robot", "KUKA Robot", "Define a 6-Axis KUKA Robot, with sphereical wrist.\nThis component assumes that the robot geometries were modelled with the robot base at the world origin and the pivot points lie on the world XZ plane. The input geometries must correspond to the zero position of the robot (axis values are 0, -90, 90, 0, 0, 0)", "VirtualRobot", "KUKA Robots")
        {

        }

        protected override Bitmap Icon => Properties.Resources.Icon_Define_KUKA_Robot;
        

        public override Guid ComponentGuid => new Guid("{70a16c55-ef65-4097-abbc-ba18f626fb3b}");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            //Pivot Points
            pManager.AddPointParameter("Axis 1 Pivot Point", "A1 Pivot", "Axis 1 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            // The six pivot inputs take indices 0 to 5, the seven geometry lists take 6 to 12, the
            // RobRoot frame takes 13 and the end effector takes 14.
            pManager.AddPointParameter("Axis 2 Pivot Point", "A2 Pivot", "Axis 2 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 3 Pivot Point", "A3 Pivot", "Axis 3 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 4 Pivot Point", "A4 Pivot", "Axis 4 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 5 Pivot Point", "A5 Pivot", "Axis 5 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            pManager.AddPointParameter("Axis 6 Pivot Point", "A6 Pivot", "Axis 6 Pivot Point (must be on world XZ plane)", GH_ParamAccess.item);
            //Robot Axis Geometries
            pManager.AddGeometryParameter("Base Geometry", "Base Geometry", "Base Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 1 Geometry", "A1 Geometry", "Axis 1 Geometry (Rotating Column)", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 2 Geometry", "A2 Geometry", "Axis 2 Geometry (Link Arm)", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 3 Geometry", "A3 Geometry", "Axis 3 Geometry (Arm)", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 4 Geometry", "A4 Geometry", "Axis 4 Geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 5 Geometry", "A5 Geometry", "Axis 5 Geometry (Wrist)", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis 6 Geometry", "A6 Geometry", "Axis 6 Geometry (Flange)", GH_ParamAccess.list);
            //Robot Root
            pManager.AddPlaneParameter("RobRoot Frame", "RobRoot", "The frame that describes the position and orientation of the base of the robot", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddGenericParameter("End Effector", "End Effector", "The end effector", GH_ParamAccess.item);
            // Index 14 must stay the End Effector input; adding or reordering inputs above it
            // would make a different input optional.
            pManager[14].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Robot", "Robot", "The robot defintion", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each local starts as Unset or empty and keeps that value if its input has no data,
            // so it is passed to the robot in that state.
            Point3d a1Pivot = Point3d.Unset;
            Point3d a2Pivot = Point3d.Unset;
            Point3d a3Pivot = Point3d.Unset;
            Point3d a4Pivot = Point3d.Unset;
            Point3d a5Pivot = Point3d.Unset;
            Point3d a6Pivot = Point3d.Unset;
            List<GeometryBase> a0VisualModel = new List<GeometryBase>();
            List<GeometryBase> a1VisualModel = new List<GeometryBase>();
            List<GeometryBase> a2VisualModel = new List<GeometryBase>();
            List<GeometryBase> a3VisualModel = new List<GeometryBase>();
            List<GeometryBase> a4VisualModel = new List<GeometryBase>();
            List<GeometryBase> a5VisualModel = new List<GeometryBase>();
            List<GeometryBase> a6VisualModel = new List<GeometryBase>();
            Plane robRootFrame = Plane.Unset;
            // Stays null when no end effector is connected, and that null is assigned to
            // robot.EndEffector.
            EndEffector endEffector = null;
            DA.GetData("Axis 1 Pivot Point", ref a1Pivot);
            DA.GetData("Axis 2 Pivot Point", ref a2Pivot);
            DA.GetData("Axis 3 Pivot Point", ref a3Pivot);
            DA.GetData("Axis 4 Pivot Point", ref a4Pivot);
            DA.GetData("Axis 5 Pivot Point", ref a5Pivot);
            DA.GetData("Axis 6 Pivot Point", ref a6Pivot);
            DA.GetDataList("Base Geometry", a0VisualModel);
            DA.GetDataList("Axis 1 Geometry", a1VisualModel);
            DA.GetDataList("Axis 2 Geometry", a2VisualModel);
            DA.GetDataList("Axis 3 Geometry", a3VisualModel);
            DA.GetDataList("Axis 4 Geometry", a4VisualModel);
            DA.GetDataList("Axis 5 Geometry", a5VisualModel);
            DA.GetDataList("Axis 6 Geometry", a6VisualModel);
            DA.GetData("RobRoot Frame", ref robRootFrame);
            // The generic input is read straight into an EndEffector, matching the object that
            // GhcDefineEndEffector outputs.
            DA.GetData("End Effector", ref endEffector);

            // The constructor takes the pivots for axes 1 to 6 and then the geometry lists in
            // order from base to axis 6. Unlike the end effector component, Brep geometry is not
            // meshed here.
            SphericalWrist6AxisRobot robot = new SphericalWrist6AxisRobot(a1Pivot, a2Pivot, a3Pivot, a4Pivot, a5Pivot, a6Pivot, a0VisualModel, a1VisualModel, a2VisualModel, a3VisualModel, a4VisualModel, a5VisualModel, a6VisualModel);
            // Set after construction, defaulting to world XY when nothing is connected.
            robot.RobRootFrame = robRootFrame;
            robot.EndEffector = endEffector;
            DA.SetData("Robot", robot);
        }
    }
}
