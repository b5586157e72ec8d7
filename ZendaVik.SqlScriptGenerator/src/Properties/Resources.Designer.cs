namespace ZendaVik.SqlScriptGenerator.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the bitmaps in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("ZendaVik.SqlScriptGenerator.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap database
        {
            get { return (Bitmap)ResourceManager.GetObject("database"); }
        }

        internal static Bitmap server
        {
            get { return (Bitmap)ResourceManager.GetObject("server"); }
        }

        internal static Bitmap table
        {
            get { return (Bitmap)ResourceManager.GetObject("table"); }
        }
    }
}
