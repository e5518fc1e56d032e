/*
 * Draws each input plane's X, Y and Z axes as coloured arrows in the Rhino viewport and has no
 * outputs. SolveInstance reads the four input lists into fields and pads the length, width and
 * colour lists up to three entries. DrawViewportWires then reads those fields, so it relies on
 * SolveInstance having run first. Entry 0 of each list styles the X axis, entry 1 the Y axis and
 * entry 2 the Z axis.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BRABEVIA.VirtualRobot.Grasshopper.GrasshopperComponents
{
    public class GhcCoordinateFrameDisplay : GH_Component
    {
        /// <summary>
        /// Set by SolveInstance and read later by DrawViewportWires; after padding, the three style
        /// lists below hold at least three entries when given one or more.
        /// </summary>
        private List<Plane> iCoordinateFrames;
        private List<double> iArrowLengths;
        private List<int> iArrowWidths;
        private List<Color> iArrowColors;

        public GhcCoordinateFrameDisplay() : base("Coordinate Frame Display", "Coord. Display", "Display the X, Y and Z axis of a coordinate frame, with customizable arrow lengths, widths and colors", "VirtualRobot", "Utilities")
        {
        }

        protected override Bitmap Icon => Properties.Resources.Icon_Coordinate_Frame_Display;

        public override Guid ComponentGuid => new Guid("{b3b6a3bf-147f-4fcf-a58f-a6330610f39b}");
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Coordinate Frame", "Coord. Frame", "The coordinate system to be display", GH_ParamAccess.list);
            // The defaults give three entries, one per axis, so padding only applies when the user
            // connects a shorter list.
            pManager.AddNumberParameter("Arrow Lengths", "Arrow Lengths", "The length of each axis arrow", GH_ParamAccess.list, new List<double>() { 120, 120, 120 });
            pManager.AddIntegerParameter("Arrow Widths", "Arrow Widths", "The width (thickness) of each axis arrow", GH_ParamAccess.list, new List<int>() { 1, 1, 1 });
            pManager.AddColourParameter("Arrow Colors", "Arrow Colors", "The display color for each axis arrow", GH_ParamAccess.list, new List<Color>() { Color.DarkRed, Color.DarkGreen, Color.DarkBlue });


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            iCoordinateFrames = new List<Plane>();
            DA.GetDataList("Coordinate Frame", iCoordinateFrames);
            iArrowLengths = new List<double>();
            DA.GetDataList("Arrow Lengths", iArrowLengths);
            iArrowWidths = new List<int>();
            DA.GetDataList("Arrow Widths", iArrowWidths);
            iArrowColors = new List<Color>();
            DA.GetDataList("Arrow Colors", iArrowColors);
            // Sort out the amount of arrow lengths & arrow widths given
            if (iArrowLengths.Count == 1)
            {
                iArrowLengths.Add(iArrowLengths[0]);
                iArrowLengths.Add(iArrowLengths[0]);
            }
            else if (iArrowLengths.Count == 2)
            {
                iArrowLengths.Add(iArrowLengths[1]);
            }
            if (iArrowWidths.Count == 1)
            {
                iArrowWidths.Add(iArrowWidths[0]);
                iArrowWidths.Add(iArrowWidths[0]);
            }
            else if (iArrowWidths.Count == 2)
            {
                iArrowWidths.Add(iArrowWidths[1]);
            }
            // Sort out the amount of arrow colors given
            if (iArrowColors.Count == 1)
            {
                iArrowColors.Add(iArrowColors[0]);
                iArrowColors.Add(iArrowColors[0]);
            }
            else if (iArrowColors.Count == 2)
            {
                iArrowColors.Add(iArrowColors[1]);
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // A disabled component draws nothing.
            if (this.Locked)
            {
                return;
            }
            foreach (var frame in iCoordinateFrames)
            {
                // A length of zero or below hides that axis. Otherwise the shaft stops at 80% of
                // the length and an arrowhead with a world size of 20% of the length has its tip
                // at the full length, e.g. 120 gives a shaft to 96 and a head of size 24 with its
                // tip at 120.
                if (iArrowLengths[0] > 0)
                {
                    args.Display.DrawLine(frame.Origin, frame.Origin + frame.XAxis * iArrowLengths[0] * 0.8, iArrowColors[0], iArrowWidths[0]);
                    // A screen size of 0.0 leaves the arrowhead sized by the world size, so it
                    // scales with the model rather than the view.
                    args.Display.DrawArrowHead(frame.Origin + frame.XAxis * iArrowLengths[0], frame.XAxis, iArrowColors[0], 0.0, iArrowLengths[0] * 0.2);
                }
                if (iArrowLengths[1] > 0)
                {
                    args.Display.DrawLine(frame.Origin, frame.Origin + frame.YAxis * iArrowLengths[1] * 0.8, iArrowColors[1], iArrowWidths[1]);
                    args.Display.DrawArrowHead(frame.Origin + frame.YAxis * iArrowLengths[1], frame.YAxis, iArrowColors[1], 0.0, iArrowLengths[1] * 0.2);
                }
                if (iArrowLengths[2] > 0)
                {
                    args.Display.DrawLine(frame.Origin, frame.Origin + frame.ZAxis * iArrowLengths[2] * 0.8, iArrowColors[2], iArrowWidths[2]);
                    args.Display.DrawArrowHead(frame.Origin + frame.ZAxis * iArrowLengths[2], frame.ZAxis, iArrowColors[2], 0.0, iArrowLengths[2] * 0.2);
                }
            }
        }
    }
}
