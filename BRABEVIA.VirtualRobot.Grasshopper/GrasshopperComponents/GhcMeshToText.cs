using System;
using System.Collections.Generic;
using System.IO;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Runtime;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    /// <summary>
    /// Writes each input mesh as Base64 text of its serialized bytes, one file per mesh.
    /// </summary>
    public class GhcMeshToText : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhcMeshToText class.
        /// </summary>
        public GhcMeshToText()
          : base("Mesh To Text", "MeshToText",
              "",
              "VirtualRobot", "Utilities")
        { }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{CE1A0EF0-B3DF-4C0E-95B6-B623D8AFA0A5}");

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Execute", "Execute", "Execute", GH_ParamAccess.item);
            pManager.AddTextParameter("FileName", "FileName", "FileName", GH_ParamAccess.item);
            pManager.AddMeshParameter("Meshes", "Meshes", "Meshes", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// Called when all the required input has been supplied.
        /// This is where all the actual work should occur.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool execute = false;
            DA.GetData("Execute", ref execute);
            // Nothing is written unless Execute is true, so ordinary recomputes do not rewrite
            // files.
            if (!execute) return;

            // FileName is a path prefix. A suffix and extension are appended per mesh.
            string fileName = "";
            DA.GetData("FileName", ref fileName);

            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList("Meshes", meshes);

            for (int i = 0; i < meshes.Count; i++)
            {
                string text = System.Convert.ToBase64String(GH_Convert.CommonObjectToByteArray(meshes[i]));

                // Pads single-digit indices to two digits: i = 3 gives "_03.txt", i = 12 gives
                // "_12.txt", and from i = 100 three digits appear.
                string index = i < 10 ? "0" : "";
                index += i.ToString();
                // Existing files with the same name are overwritten. An empty mesh list writes no
                // files.
                File.WriteAllText(fileName + "_" + index + ".txt", text);
            }
        }
    }
}
