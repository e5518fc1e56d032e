/*
 * Builds an EndEffector object from optional geometry, a TCP plane and a mounting plane, and
 * outputs it for the robot definition component. Before the object is built, Brep inputs are
 * turned into render meshes and all other geometry is passed on unchanged. The mounting plane
 * defaults to world XY.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    public class GhcDefineEndEffector : GH_Component
    {
        public GhcDefineEndEffector() : base("Define End Effector", "End Effector", "Define the end effector that will be mounted onto the robot flange", "VirtualRobot", "End Effectors")
        {

        }

        protected override Bitmap Icon => Properties.Resources.Icon_Define_End_Effector;
        

        public override Guid ComponentGuid => new Guid("{a2ccc38a-5636-44dc-86cb-08fc0495ca19}");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geometry", "The end effector geometry", GH_ParamAccess.list);
            pManager.AddPlaneParameter("TCP Frame", "TCP Frame", "The X, Y and Z axes of the tool center point (TCP)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mounting Frame", "Mounting Frame", "The end effector will be mounted on the robot such that the mounting frame coincides with the robot flange frame", GH_ParamAccess.item, Plane.WorldXY);
            // Index 0 is the Geometry input, so an end effector can be defined with no geometry at
            // all, giving an empty geometry list.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("End Effector", "End Effector", "The end effector data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var geometries = new List<GeometryBase>();
            // Unset values stay in place if GetData finds no data, and are passed as they are into
            // the EndEffector constructor.
            Plane tcp = Plane.Unset;
            Plane mFrame = Plane.Unset;
            DA.GetDataList("Geometry", geometries);
            DA.GetData("TCP Frame", ref tcp);
            DA.GetData("Mounting Frame", ref mFrame);
            List<GeometryBase> geosAsMesh = new List<GeometryBase>();
            foreach (GeometryBase geo in geometries)
            {
                // The exact type test matches only Brep itself, not types derived from it, which
                // go through unchanged.
                if(geo.GetType() == typeof(Brep))
                {
                    // FastRenderMesh favours speed over mesh quality. When meshing fails,
                    // CreateFromBrep returns null and the empty array drops that Brep instead of
                    // adding a null.
                    geosAsMesh.AddRange(Mesh.CreateFromBrep(geo as Brep, MeshingParameters.FastRenderMesh) ?? new Mesh[0]);
                }
                else
                {
                    geosAsMesh.Add(geo);
                }
            }
            EndEffector endEffector = new EndEffector(geosAsMesh, tcp, mFrame);
            DA.SetData("End Effector", endEffector);
        }
    }
}
