/*
 * Describes a page by namespace, class and assembly name, and builds an instance by reflection
 * with the given constructor arguments.
 */
using System;
using Xamarin.Forms;

namespace ScanPayGo.Routing
{
    public class RoutingPage
    {
        public string NameSpace { get; set; }
        public string PageName { get; set; }
        public string AssemblyName { get; set; }

        public Page ToPage(object[] navigationParameters)
        {
            // For example, "App.Views", "HomePage" and "App" give "App.Views.HomePage, App".
            var typeName = NameSpace + "." + PageName + ", " + AssemblyName;
            var type = Type.GetType(typeName);
            return (Page)Activator.CreateInstance(type, navigationParameters);
        }
    }
}
