/*
 * Loads the Grasshopper plug-in from the program's own folder, prints its assembly info and each
 * public, non-abstract component sorted by subcategory and name, then chains three of those
 * components. The predefined robot feeds the forward-kinematics component, whose TCP frame feeds
 * inverse kinematics, and each solved component reports its warnings and errors. Outputs are read
 * through wires only when a component computes, so the components must be computed in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace BRABEVIA.VirtualRobot.Example
{
    /// <summary>
    /// Does Grasshopper's part and no more: loads the plug-in, reads its assembly info, creates every
    /// component, then runs forward and inverse kinematics of the KUKA KR 10 R1100 for the axis values
    /// given on the command line (default 0,-90,90,0,0,0).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BRABEVIA.VirtualRobot.Grasshopper.dll"));
            // First throws if the plug-in holds no GH_AssemblyInfo subclass, and CreateInstance
            // needs a public parameterless constructor on it.
            GH_AssemblyInfo info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetTypes().First(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))));
            Console.WriteLine($"{info.Name} {info.Version} by {info.AuthorName} ({info.Id})");

            List<GH_Component> components = plugin.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(GH_Component)))
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .OrderBy(c => c.SubCategory).ThenBy(c => c.Name).ToList();
            foreach (GH_Component component in components)
            {
                string icon = component.Icon_24x24 == null ? "none" : $"{component.Icon_24x24.Width}x{component.Icon_24x24.Height}";
                Console.WriteLine($"{component.Category} / {component.SubCategory} / {component.Name} (icon {icon})");
            }

            string axisText = args.Length > 0 ? args[0] : "0,-90,90,0,0,0";
            // Invariant parsing makes the comma only a separator, so decimals must use a dot:
            // "0,-90.5,90,0,0,0" gives six values, and a malformed value throws.
            List<double> axisValues = axisText.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();

            GH_Component robot = components.First(c => c.Name == "Predefined KUKA KR 10 R1100");
            GH_Component fk = components.First(c => c.Name == "Robot Forward Kinematics");
            GH_Component ik = components.First(c => c.Name == "Robot Inverse Kinematics");
            robot.ComputeData();
            // The wire passes on the robot output's data as it stands when fk computes, which is
            // why robot.ComputeData runs first.
            fk.Input("Robot").Connect(robot.Output("Robot"));
            fk.Input("Axis Values").SetDataList(axisValues);
            fk.ComputeData();
            Report(fk);
            // A failed solution leaves the output empty, FirstOrDefault gives null, the pattern
            // fails and the frame is not printed.
            if (fk.Output("TCP Frame").Data.FirstOrDefault() is Plane tcp)
            {
                Console.WriteLine($"FK axis values {axisText} -> TCP frame origin ({tcp.Origin}), X ({tcp.XAxis}), Y ({tcp.YAxis})");
            }

            ik.Input("Robot").Connect(robot.Output("Robot"));
            ik.Input("Target TCP Frame").Connect(fk.Output("TCP Frame"));
            ik.ComputeData();
            Report(ik);
            Console.WriteLine("IK axis values: " + string.Join(", ", ik.Output("Axis Values").Data.Select(v => ((double)v).ToString("0.###", CultureInfo.InvariantCulture))));
        }

        private static void Report(GH_Component component)
        {
            // Warnings are printed before errors for each component.
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
            {
                foreach (string message in component.RuntimeMessages(level))
                {
                    Console.WriteLine($"{component.Name}: {level}: {message}");
                }
            }
        }
    }
}
