using Rhino.Geometry;
using System.Collections.Generic;

namespace BRABEVIA.VirtualRobot.Core
{
    /// <summary>
    /// Base for two-axis positioners that pose their meshes and report the resulting load frame.
    /// </summary>
    public abstract class Positioner
    {
        /// <param name="a1">Axis1 value in Degree</param>
        /// <param name="a2">Axis2 value in Degree</param>
        /// <param name="loadFrame">Load Frame</param>
        public abstract List<Mesh> ComputePoseFromAxisValues(double a1, double a2, out Plane loadFrame);
    }
}
