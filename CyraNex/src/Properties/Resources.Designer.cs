/*
 * Strongly typed access to CyraNex.Properties.Resources (Properties/Resources.resx), in the form the resource
 * generator writes: the 19 ribbon bitmaps that the ribbon's GetImage reads.
 */
namespace CyraNex.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CyraNex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap save_asa
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("save_asa", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap document
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("document", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap collaborate
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("collaborate", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap others
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("others", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap save_local1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("save_local1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap save_online1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("save_online1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap open1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("open1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap share
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("share", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap co_author1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("co_author1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap update1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("update1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap social1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("social1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap settings1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("settings1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap help1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("help1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap check_updates
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("check_updates", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap merge
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("merge", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap overwrite
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("overwrite", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap offline1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("offline1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap online1
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("online1", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap go_offline
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("go_offline", resourceCulture))); }
        }
    }
}
