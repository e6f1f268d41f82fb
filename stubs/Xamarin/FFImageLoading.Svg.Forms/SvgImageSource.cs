// Stand-in for the FFImageLoading.Svg.Forms library: an image source made from an SVG embedded in an assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        private SvgImageSource(string resource)
        {
            Resource = resource;
        }

        public string Resource { get; }

        /// <summary>
        /// Finds the resource in resolvingAssembly, or, when none is given, in the loaded assemblies,
        /// and opens it; a resource that is not there throws FileNotFoundException.
        /// </summary>
        public static SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null, int vectorWidth = 0, int vectorHeight = 0, bool UseDipUnits = true, Dictionary<string, string> replaceStringMap = null)
        {
            if (string.IsNullOrEmpty(resource))
            {
                throw new ArgumentNullException(nameof(resource));
            }

            IEnumerable<Assembly> candidates = resolvingAssembly != null
                ? new[] { resolvingAssembly }
                : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);

            foreach (Assembly assembly in candidates)
            {
                using (Stream stream = assembly.GetManifestResourceStream(resource))
                {
                    if (stream != null)
                    {
                        return new SvgImageSource(resource);
                    }
                }
            }

            string where = resolvingAssembly != null ? resolvingAssembly.GetName().Name : "the loaded assemblies";
            throw new FileNotFoundException("Embedded resource " + resource + " was not found in " + where + ".", resource);
        }
    }
}
