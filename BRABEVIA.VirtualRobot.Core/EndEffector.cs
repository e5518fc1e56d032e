/*
 * Describes a robot tool: a list of display geometry with one colour per item, a tool-centre-point
 * frame and a mounting frame. The colour list is rebuilt as all light grey whenever geometry is
 * assigned, through the constructor or the Geometry setter, so both lists start the same length.
 * Two factory methods build ready-made tools by deserializing one geometry object from an embedded
 * Base64 resource and pairing it with fixed frames.
 */
using Grasshopper.Kernel;
using BRABEVIA.VirtualRobot.Core.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BRABEVIA.VirtualRobot.Core
{
    public class EndEffector
    {
        #region Members

        private List<GeometryBase> geometry;
        private List<Color> geometryColors;
        private Plane tcpFrame;
        private Plane mountingFrame;

        #endregion

        #region Properties

        public List<GeometryBase> Geometry
        {
            get { return geometry; }
            // Replacing the list discards any earlier colours; a null value fails at
            // geometry.Count.
            set {
                geometry = value;
                geometryColors = new List<Color>();
                for (int i = 0; i < geometry.Count; i++)
                {
                    geometryColors.Add(Color.LightGray);
                }
            }
        }

        public Plane TcpFrame
        {
            get { return tcpFrame; }
            set { tcpFrame = value; }
        }

        public Plane MountingFrame
        {
            get { return mountingFrame; }
            set { mountingFrame = value; }
        }

        #endregion

        #region Constructors

        private EndEffector()
        {
        }

        /// <summary>
        /// geometry must be non-null; the caller's list is stored by reference, so items added to
        /// it later get no matching colour.
        /// </summary>
        public EndEffector(List<GeometryBase> geometry, Plane tcpFrame, Plane mountingFrame)
        {
            this.geometry = geometry;
            this.tcpFrame = tcpFrame;
            this.mountingFrame = mountingFrame;
            geometryColors = new List<Color>();
            for (int i = 0; i < geometry.Count; i++)
            {
                geometryColors.Add(Color.LightGray);
            }
        }

        /// <summary>
        /// Uses the world XY plane as the mounting frame.
        /// </summary>
        public EndEffector(List<GeometryBase> geometry, Plane tcpFrame) : this(geometry, tcpFrame, Plane.WorldXY) { }

        #endregion

        #region Methods

        public static EndEffector Create_Predefined_WindingEndEffector()
        {
            // The resource bytes are read as a Grasshopper-serialized common object and cast to
            // GeometryBase.
            List<GeometryBase> geometry = new List<GeometryBase>
            {
                GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Resources.Geometry_End_Effector_Fibre_Placement_00))
            };
            Plane tcpFrame = Plane.WorldXY;
            // The plane is built from an origin, an X direction and a Y direction; here X is
            // negative world Y and Y is negative world X.
            Plane mountingFrame = new Plane(new Point3d(0, -3, 443), 
                new Vector3d(0, -1, 0),
                -new Vector3d(1, 0, 0));
            EndEffector eff = new EndEffector(geometry, tcpFrame, mountingFrame);
            return eff;
        }

        public static EndEffector Create_Predefined_SpindleEndEffector()
        {
            List<GeometryBase> geometry = new List<GeometryBase>
            {
                GH_Convert.ByteArrayToCommonObject<GeometryBase>(Convert.FromBase64String(Resources.Geometry_End_Effector_Spindle_00))
            };
            Plane tcpFrame = Plane.WorldXY;
            Plane mountingFrame = new Plane(new Point3d(-279.184982, -0.44971, 274.124232),
                new Vector3d(0.00021, 0.512912, -0.858441),
                new Vector3d(-0.000125, 0.858441, 0.512912));
            EndEffector eff = new EndEffector(geometry, tcpFrame, mountingFrame);
            return eff;
        }

        #endregion
    }
}
