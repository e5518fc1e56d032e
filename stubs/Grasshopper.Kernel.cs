// Stand-in for Grasshopper (Grasshopper.dll), the host program inside Rhino that loads this plug-in,
// creates its components and solves them. It can't be had here: this plain stand-in does Grasshopper's
// part for the members that the plug-in and the core library call, and no more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Runtime;

namespace Grasshopper
{
    /// <summary>Application-wide settings.</summary>
    public static class CentralSettings
    {
        /// <summary>Whether mesh edges are drawn in previews.</summary>
        public static bool PreviewMeshEdges { get; set; } = true;
    }
}

namespace Grasshopper.GUI.Canvas
{
    // The plug-in names this namespace in a using directive only.
    internal static class NamespaceAnchor { }
}

namespace Grasshopper.Kernel.Types
{
    /// <summary>Wraps any object that flows through a generic parameter.</summary>
    public class GH_ObjectWrapper
    {
        public GH_ObjectWrapper(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>An input or output parameter of a component: its description, data and wire.</summary>
    public class GH_DataParam
    {
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }

        /// <summary>The data used when the input has neither data of its own nor a wire.</summary>
        public List<object> DefaultData { get; } = new List<object>();

        /// <summary>The data set on the input by the user, or the output data of the last solution.</summary>
        public List<object> Data { get; } = new List<object>();

        /// <summary>The output parameter wired into this input, if any.</summary>
        public GH_DataParam Source { get; set; }

        /// <summary>Sets one item as the parameter's data.</summary>
        public void SetData(object item)
        {
            SetDataList(new[] { item });
        }

        /// <summary>Sets a list as the parameter's data; null or nulls are no data.</summary>
        public void SetDataList(IEnumerable items)
        {
            Data.Clear();
            if (items != null)
            {
                Data.AddRange(items.Cast<object>().Where(item => item != null));
            }
        }

        /// <summary>Wires the output parameter of another component into this input.</summary>
        public void Connect(GH_DataParam output)
        {
            Source = output;
        }

        /// <summary>The data that a solution reads: the wire's, else its own, else the default.</summary>
        public List<object> CollectData()
        {
            if (Source != null)
            {
                return Source.Data;
            }
            return Data.Count > 0 ? Data : DefaultData;
        }
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_Exposure
    {
        primary,
        secondary,
        tertiary,
        hidden
    }

    public enum GH_ParamAccess
    {
        item,
        list
    }

    public enum GH_RuntimeMessageLevel
    {
        Warning,
        Error
    }

    /// <summary>The description of a plug-in assembly that Grasshopper reads when it loads it.</summary>
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public virtual string Version => "";
    }

    /// <summary>What a component is given to draw its preview with.</summary>
    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public DisplayPipeline Display { get; } = new DisplayPipeline();
    }

    /// <summary>A component's access to its inputs and outputs during a solution.</summary>
    public interface IGH_DataAccess
    {
        bool GetData<T>(string name, ref T destination);
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(string paramName, object data);
        bool SetData(int paramIndex, object data);
        bool SetDataList(string paramName, IEnumerable data);
        bool SetDataList(int paramIndex, IEnumerable data);
    }

    public class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;

        public GH_DataAccess(GH_Component component)
        {
            this.component = component;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(component.Input(name), ref destination);

        public bool GetData<T>(int index, ref T destination) => GetData(component.Inputs[index], ref destination);

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(component.Input(name), list);

        public bool GetDataList<T>(int index, List<T> list) => GetDataList(component.Inputs[index], list);

        public bool SetData(string paramName, object data) => SetData(component.Output(paramName), data);

        public bool SetData(int paramIndex, object data) => SetData(component.Outputs[paramIndex], data);

        public bool SetDataList(string paramName, IEnumerable data) => SetDataList(component.Output(paramName), data);

        public bool SetDataList(int paramIndex, IEnumerable data) => SetDataList(component.Outputs[paramIndex], data);

        private static bool GetData<T>(GH_DataParam param, ref T destination)
        {
            List<object> data = param.CollectData();
            if (data.Count == 0 || !TryCast(data[0], out T value))
            {
                return false;
            }
            destination = value;
            return true;
        }

        private static bool GetDataList<T>(GH_DataParam param, List<T> list)
        {
            List<object> data = param.CollectData();
            if (data.Count == 0)
            {
                return false;
            }
            foreach (object item in data)
            {
                if (TryCast(item, out T value))
                {
                    list.Add(value);
                }
            }
            return true;
        }

        private static bool SetData(GH_DataParam param, object data)
        {
            param.SetData(data);
            return true;
        }

        private static bool SetDataList(GH_DataParam param, IEnumerable data)
        {
            param.SetDataList(data);
            return true;
        }

        // Converts data as Grasshopper's parameters do: a generic wrapper holds any object,
        // numbers, booleans and text convert into each other, everything else by its own type.
        private static bool TryCast<T>(object item, out T value)
        {
            value = default(T);
            if (typeof(T) == typeof(GH_ObjectWrapper))
            {
                value = (T)(object)(item as GH_ObjectWrapper ?? new GH_ObjectWrapper(item));
                return true;
            }
            if (item is GH_ObjectWrapper wrapper)
            {
                item = wrapper.Value;
            }
            if (item is T same)
            {
                value = same;
                return true;
            }
            if (item is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    value = (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    return false;
                }
            }
            return false;
        }
    }

    /// <summary>Converts Rhino geometry to and from bytes, as Grasshopper stores it.</summary>
    public static class GH_Convert
    {
        public static byte[] CommonObjectToByteArray(CommonObject data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                return stream.ToArray();
            }
        }

        public static T ByteArrayToCommonObject<T>(byte[] data) where T : CommonObject
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(stream) as T;
            }
        }
    }

    /// <summary>Any object on the Grasshopper canvas.</summary>
    public abstract class GH_DocumentObject
    {
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }

        public abstract Guid ComponentGuid { get; }

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>The 24x24 icon shown on the canvas and in the toolbar.</summary>
        public Bitmap Icon_24x24 => Icon;

        protected virtual Bitmap Icon => null;

        /// <summary>Adds the object's own items to its right-click menu.</summary>
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click) { Enabled = enabled, Checked = @checked };
            menu.Items.Add(item);
            return item;
        }
    }

    /// <summary>A component: inputs, outputs and a solution that Grasshopper runs.</summary>
    public abstract class GH_Component : GH_DocumentObject
    {
        private readonly List<string>[] messages = { new List<string>(), new List<string>() };

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(Inputs));
            RegisterOutputParams(new GH_OutputParamManager(Outputs));
        }

        public List<GH_DataParam> Inputs { get; } = new List<GH_DataParam>();
        public List<GH_DataParam> Outputs { get; } = new List<GH_DataParam>();

        /// <summary>A locked component draws no preview.</summary>
        public bool Locked { get; set; }

        public GH_DataParam Input(string name) => Find(Inputs, name);

        public GH_DataParam Output(string name) => Find(Outputs, name);

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>Runs a solution as Grasshopper does.</summary>
        public void ComputeData()
        {
            foreach (List<string> list in messages)
            {
                list.Clear();
            }
            foreach (GH_DataParam output in Outputs)
            {
                output.Data.Clear();
            }
            GH_DataParam missing = Inputs.FirstOrDefault(input => !input.Optional && input.CollectData().Count == 0);
            if (missing != null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + missing.Name + " failed to collect data");
                return;
            }
            try
            {
                // In this stub SolveInstance runs once with the whole input lists, and Locked
                // makes no difference. Grasshopper skips locked components and calls SolveInstance
                // once per iteration over the items of item-access inputs.
                SolveInstance(new GH_DataAccess(this));
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
            }
        }

        /// <summary>
        /// In this stub only this component is recomputed. Grasshopper also expires every
        /// downstream object and, when recompute is true, schedules a new solution of the document.
        /// </summary>
        public void ExpireSolution(bool recompute)
        {
            if (recompute)
            {
                ComputeData();
            }
        }

        /// <summary>
        /// Does nothing in this stub. Grasshopper drops the component's cached preview and, when
        /// redraw is true, redraws the Rhino viewports.
        /// </summary>
        public void ExpirePreview(bool redraw)
        {
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            messages[(int)level].Add(text);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => messages[(int)level];

        /// <summary>Grasshopper's own preview: the edges of the meshes among the outputs.</summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (Rhino.Geometry.Mesh mesh in OutputMeshes())
            {
                args.Display.DrawMeshWires(mesh, Color.Black);
            }
        }

        /// <summary>Grasshopper's own preview: the meshes among the outputs, shaded.</summary>
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (Rhino.Geometry.Mesh mesh in OutputMeshes())
            {
                args.Display.DrawMeshShaded(mesh, new DisplayMaterial(Color.FromArgb(150, 0, 0)));
            }
        }

        /// <summary>
        /// Write and Read store and restore nothing in this stub. Grasshopper's GH_Component saves
        /// and loads its parameters and state in the document file.
        /// </summary>
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;

        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;

        private IEnumerable<Rhino.Geometry.Mesh> OutputMeshes()
        {
            return Outputs.SelectMany(output => output.Data).OfType<Rhino.Geometry.Mesh>();
        }

        private static GH_DataParam Find(List<GH_DataParam> parameters, string name)
        {
            GH_DataParam param = parameters.FirstOrDefault(p => p.Name == name);
            if (param == null)
            {
                throw new ArgumentException("No parameter named " + name);
            }
            return param;
        }

        public class GH_InputParamManager
        {
            private readonly List<GH_DataParam> parameters;

            internal GH_InputParamManager(List<GH_DataParam> parameters)
            {
                this.parameters = parameters;
            }

            public GH_DataParam this[int index] => parameters[index];

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Rhino.Geometry.Plane @default) => Add(name, nickname, description, access, @default);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Rhino.Geometry.Point3d @default) => Add(name, nickname, description, access, @default);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Rhino.Geometry.Vector3d @default) => Add(name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> @default) => Add(name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<int> @default) => Add(name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<bool> @default) => Add(name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<Color> @default) => Add(name, nickname, description, access, @default.Cast<object>().ToArray());

            private int Add(string name, string nickname, string description, GH_ParamAccess access, params object[] @default)
            {
                GH_DataParam param = new GH_DataParam { Name = name, NickName = nickname, Description = description, Access = access };
                param.DefaultData.AddRange(@default);
                parameters.Add(param);
                return parameters.Count - 1;
            }
        }

        public class GH_OutputParamManager
        {
            private readonly List<GH_DataParam> parameters;

            internal GH_OutputParamManager(List<GH_DataParam> parameters)
            {
                this.parameters = parameters;
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);

            private int Add(string name, string nickname, string description, GH_ParamAccess access)
            {
                parameters.Add(new GH_DataParam { Name = name, NickName = nickname, Description = description, Access = access });
                return parameters.Count - 1;
            }
        }
    }
}
