/*
 * Holds the resource manager for this assembly's resources, whose base name is the string returned
 * by KLE.B(1810), together with an optional culture for lookups.
 */
namespace A
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal class OKE
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal OKE()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on the first read of this property and reused on every
                // later read.
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager(KLE.B(1810), typeof(OKE).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                // Stays null until a caller sets it.
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
