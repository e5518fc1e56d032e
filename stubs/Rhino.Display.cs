// Stand-in for Rhino.Display (RhinoCommon.dll), Rhino's viewport display, which can't be had here.
// The display pipeline draws nothing: it records each draw call so that a preview can be looked at.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>The material that shaded meshes are drawn with.</summary>
    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse, Color specular, Color ambient, Color emission, double shine, double transparency)
        {
            Diffuse = diffuse;
        }

        public DisplayMaterial(Color diffuse) : this(diffuse, Color.White, Color.Black, Color.Black, 0.0, 0.0)
        {
        }

        public Color Diffuse { get; set; }
    }

    /// <summary>One call made on the display pipeline.</summary>
    public class DrawCall
    {
        public string Kind { get; set; }
        public object Geometry { get; set; }
        public Color Color { get; set; }
        public DisplayMaterial Material { get; set; }
        public double Size { get; set; }
    }

    public class DisplayPipeline
    {
        public List<DrawCall> Calls { get; } = new List<DrawCall>();

        public void DrawLine(Point3d from, Point3d to, Color color, int thickness)
        {
            Calls.Add(new DrawCall { Kind = "Line", Geometry = new Line(from, to), Color = color, Size = thickness });
        }

        public void DrawArrowHead(Point3d tip, Vector3d direction, Color color, double screenSize, double relativeSize)
        {
            Calls.Add(new DrawCall { Kind = "ArrowHead", Geometry = tip, Color = color, Size = relativeSize });
        }

        public void DrawMeshWires(Mesh mesh, Color color)
        {
            Calls.Add(new DrawCall { Kind = "MeshWires", Geometry = mesh, Color = color });
        }

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material)
        {
            Calls.Add(new DrawCall { Kind = "MeshShaded", Geometry = mesh, Color = material.Diffuse, Material = material });
        }
    }
}
