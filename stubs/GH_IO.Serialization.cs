// Stand-in for GH_IO (GH_IO.dll), Grasshopper's file format: what a component writes when a document
// is saved and reads when it is opened again. This plain stand-in keeps the values in memory.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetBoolean(string itemName, bool itemValue);
        void SetString(string itemName, string itemValue);
    }

    public interface GH_IReader
    {
        bool GetBoolean(string itemName);
        string GetString(string itemName);
    }

    /// <summary>A chunk of a document, written and then read back.</summary>
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public void SetBoolean(string itemName, bool itemValue) => items[itemName] = itemValue;

        public void SetString(string itemName, string itemValue) => items[itemName] = itemValue;

        public bool GetBoolean(string itemName) => (bool)items[itemName];

        public string GetString(string itemName) => (string)items[itemName];
    }
}
