// Hand-written: one static property per resource in Resources.resx.
namespace VALSANO.FuzzyDupesNet.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("VALSANO.FuzzyDupesNet.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap about
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("about"); }
        }

        internal static string DlgTitleMatch
        {
            get { return ResourceManager.GetString("DlgTitleMatch"); }
        }

        internal static string DlgTitleMerge
        {
            get { return ResourceManager.GetString("DlgTitleMerge"); }
        }

        internal static string ErrNotDistinct
        {
            get { return ResourceManager.GetString("ErrNotDistinct"); }
        }
    }
}
