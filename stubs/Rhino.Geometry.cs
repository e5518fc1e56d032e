// Stand-ins for the members of RhinoCommon's Rhino.Geometry that the project calls and that Rhino3dm,
// which serves the rest of Rhino.Geometry here, lacks. They are written on Rhino3dm's own members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class RhinoCommonExtensions
    {
        extension(Mesh mesh)
        {
            /// <summary>Recomputes the face and vertex normals from the orientation of the faces.</summary>
            public void RebuildNormals()
            {
                mesh.FaceNormals.Clear();
                mesh.Normals.Clear();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Normals.ComputeNormals();
            }

            /// <summary>Turns faces so that neighbouring faces share an orientation.</summary>
            /// <returns>The number of faces turned.</returns>
            public int UnifyNormals()
            {
                bool[] seen = new bool[mesh.Faces.Count];
                bool[] turned = new bool[mesh.Faces.Count];
                for (int start = 0; start < mesh.Faces.Count; start++)
                {
                    if (seen[start])
                    {
                        continue;
                    }
                    seen[start] = true;
                    Queue<int> queue = new Queue<int>(new[] { start });
                    while (queue.Count > 0)
                    {
                        int face = queue.Dequeue();
                        foreach (int edge in mesh.TopologyEdges.GetEdgesForFace(face))
                        {
                            // Neighbours agree when they run along their shared edge in opposite directions.
                            int[] faces = mesh.TopologyEdges.GetConnectedFaces(edge, out bool[] alongEdge);
                            bool faceAlongEdge = alongEdge[Array.IndexOf(faces, face)] ^ turned[face];
                            for (int i = 0; i < faces.Length; i++)
                            {
                                if (!seen[faces[i]])
                                {
                                    seen[faces[i]] = true;
                                    turned[faces[i]] = alongEdge[i] == faceAlongEdge;
                                    queue.Enqueue(faces[i]);
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < turned.Length; i++)
                {
                    if (turned[i])
                    {
                        mesh.Faces.SetFace(i, mesh.Faces[i].Flip());
                    }
                }
                return turned.Count(t => t);
            }

            /// <summary>Meshes each face of a Brep by a plain tessellation of its surface.</summary>
            public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
            {
                // This stub ignores meshingParameters and the face's trims, meshing the whole
                // untrimmed surface of each face on a fixed 8 by 8 grid. RhinoCommon follows the
                // parameters and meshes only the trimmed face.
                const int divisions = 8;
                List<Mesh> meshes = new List<Mesh>();
                foreach (BrepFace face in brep.Faces)
                {
                    Mesh faceMesh = new Mesh();
                    Interval u = face.Domain(0);
                    Interval v = face.Domain(1);
                    for (int i = 0; i <= divisions; i++)
                    {
                        for (int j = 0; j <= divisions; j++)
                        {
                            faceMesh.Vertices.Add(face.PointAt(u.ParameterAt(i / (double)divisions), v.ParameterAt(j / (double)divisions)));
                        }
                    }
                    for (int i = 0; i < divisions; i++)
                    {
                        for (int j = 0; j < divisions; j++)
                        {
                            int k = i * (divisions + 1) + j;
                            faceMesh.Faces.AddFace(k, k + divisions + 1, k + divisions + 2, k + 1);
                        }
                    }
                    faceMesh.RebuildNormals();
                    meshes.Add(faceMesh);
                }
                return meshes.ToArray();
            }
        }

        extension(Curve curve)
        {
            /// <summary>The point at a fraction (0 to 1) of the curve's length.</summary>
            public Point3d PointAtNormalizedLength(double length)
            {
                // RhinoCommon measures the exact arc length. Apart from curves that are already
                // polylines, this stub measures along 1000 straight samples, so the point only
                // approximates the true one.
                if (!curve.TryGetPolyline(out Polyline polyline))
                {
                    polyline = new Polyline();
                    for (int i = 0; i <= 1000; i++)
                    {
                        polyline.Add(curve.PointAt(curve.Domain.ParameterAt(i / 1000.0)));
                    }
                }
                double remaining = length * polyline.Length;
                int segment = 0;
                while (segment < polyline.SegmentCount - 1 && remaining > polyline.SegmentAt(segment).Length)
                {
                    remaining -= polyline.SegmentAt(segment).Length;
                    segment++;
                }
                return polyline.SegmentAt(segment).PointAtLength(remaining);
            }
        }
    }
}
