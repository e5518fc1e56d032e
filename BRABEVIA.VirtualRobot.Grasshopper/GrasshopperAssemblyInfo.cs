using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace BRABEVIA.VirtualRobot.Grasshopper
{
    public class GrasshopperAssemblyInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "Virtual Robot";
            }
        }

        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override string Description
        {
            get
            {
                return "";
            }
        }

        public override Guid Id
        {
            get
            {
                return new Guid("58d3b13b-ad24-4f76-bd19-cff1b6f73127");
            }
        }

        public override string AuthorName
        {
            get
            {
                return "Example Design Institute";
            }
        }

        public override string AuthorContact
        {
            get
            {
                return "contact@institute.example";
            }
        }

        public override string Version
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
    }
}
