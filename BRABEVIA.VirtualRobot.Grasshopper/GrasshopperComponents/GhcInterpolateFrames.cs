using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    /// <summary>
    /// Represents a component for interpolating frame positions.
    /// </summary>
    public class GhcInterpolateFrames : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GhcInterpolateFrames class.
        /// </summary>
        public GhcInterpolateFrames()
          : base("Interpolate Frames", "IFrame",
              "Interpolates frame positions to allow for a smooth simulation",
              "VirtualRobot", "Utilities")
        { }
        /// <summary>
        /// Provides an Icon for every component instance.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Icon_Interpolate_Frames;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{c2e419c9-358a-4cd4-9d4b-88be774a53ea}");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Frames", "F", "Frames to interpolate", GH_ParamAccess.list);
            pManager.AddNumberParameter("Length", "L", "Normalized length of the tool path", GH_ParamAccess.item);
            pManager.AddNumberParameter("Step", "S", "Stepsize of increments", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Reset", "R", "Reset the simulation", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Frame", "F", "Output interpolated frame", GH_ParamAccess.list);
            pManager.AddNumberParameter("Percent", "P", "Percent of the path travelled", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Current Index", "I", "The Index of the current interpolation interval", GH_ParamAccess.item);
        }

        /// <summary>
        /// Called when all the required input has been supplied.
        /// This is where all the actual geometry computing should occur.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // inputs
            List<Plane> frames = new List<Plane>();
            double length = -1;
            double step = double.NaN;
            bool reset = true;

            // read inputs
            if (!DA.GetDataList(0, frames)) return;
            if (!DA.GetData(1, ref length)) return;
            if (!DA.GetData(2, ref step)) return;
            if (!DA.GetData(3, ref reset)) return;

            // check data
            if (frames.Count <= 0) return;
            if (double.IsNaN(length)) return;
            if (double.IsNaN(step)) return;

            // data holders
            Point3d pt = Point3d.Unset;
            Plane frame = Plane.Unset;
            int ix;

            // create list of points
            _poly = new Polyline();

            // compute the total length of all frames
            foreach (var fr in frames)
                _poly.Add(fr.Origin);
            // _len is the total length of the polyline through the frame origins. It converts Step
            // from model units into a normalized increment. With _len = 200 and step = 5, _inc
            // grows by 0.025 per solve.
            _len = _poly.Length;

            // reset
            if (reset)
            {
                // On reset the Length input is used directly as the normalized position. frames[0]
                // is only the output when there is a single frame, because the interpolation below
                // overwrites it.
                _inc = length;
                frame = frames[0];
            }
            else
            {
                // add step value
                _inc += step / _len;
                // Clamping holds the animation at either end of the path. A negative step runs the
                // path backwards down to 0.
                if (_inc > 1.0)
                    _inc = 1.0;
                else if (_inc < 0.0)
                    _inc = 0.0;
            }

            // no solution
            ix = -1;

            // A single frame has no segment to interpolate. The output is then frames[0] on reset,
            // Plane.Unset otherwise, and the index is -1.
            if (frames.Count > 1)
            {
                // get the point corresponding to the length
                pt = _poly.ToNurbsCurve().PointAtNormalizedLength(_inc);

                // get the index of the closest segment
                ix = Convert.ToInt32(Math.Floor(_poly.ClosestParameter(pt)));
                // At the last vertex ClosestParameter equals SegmentCount, so Min keeps the
                // segment index valid.
                Line ln = _poly.SegmentAt(Math.Min(ix, _poly.SegmentCount - 1));

                // the parameter of the point 
                double t = ln.ClosestParameter(pt);
                Plane f0 = frames[ix], f1;
                // At the final vertex there is no next frame, so both ends of the blend are the
                // same frame.
                if (ix == _poly.SegmentCount)
                    f1 = frames[ix];
                else
                    f1 = frames[ix + 1];

                // Origin and axes are blended linearly. The Plane constructor then builds an
                // orthonormal frame from vx and vy.
                Point3d origin = f0.Origin + t * (f1.Origin - f0.Origin);
                Vector3d vx = f0.XAxis + t * (f1.XAxis - f0.XAxis);
                Vector3d vy = f0.YAxis + t * (f1.YAxis - f0.YAxis);

                frame = new Plane(origin, vx, vy);
            }

            // output
            DA.SetData(0, frame);
            // Percent with three decimals: _inc = 0.123456 gives 12.346.
            DA.SetData(1, Math.Round(_inc * 100, 3));
            DA.SetData(2, ix);
        }

        // fields
        private double _inc;
        /// <summary>
        /// These fields persist between solves and carry the animation state from one solve to the
        /// next.
        /// </summary>
        private double _len;
        private Polyline _poly;
    }
}
