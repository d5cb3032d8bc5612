/*
 * Hosts a Blazor component chosen at navigation time. Shell passes query attributes, and the page
 * takes the title and component name from them. The name is resolved to a component type by
 * reflection, and that type replaces the web view's root component. Other query entries become
 * component parameters, and serviceEventId is turned into a Guid when it parses. If no type is
 * found, the web view is left with no root component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using System.Reflection;

namespace IXVIRO.Mobile
{
    public partial class BlazorHostPage : ContentPage, IQueryAttributable
    {
        public string? PageTitle { get; set; }

        public string? ComponentName { get; set; }

        public BlazorHostPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shell calls this with each navigation's query. A query without title or component keeps
        /// the earlier value of that property.
        /// </summary>
        public  void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.TryGetValue("title", out var titleObj))
            {
                PageTitle = Uri.UnescapeDataString(titleObj?.ToString() ?? "");
            }

            if (query.TryGetValue("component", out var componentObj))
            {
                ComponentName = Uri.UnescapeDataString(componentObj?.ToString() ?? "");
            }

            // Set the page title
            Title = PageTitle;

            // Dynamically load the Blazor component
            var componentType = ResolveComponentType(ComponentName);

            if (componentType is not null)
            {
                // Clearing first means only one component is mounted at "#app".
                BlazorWebView.RootComponents.Clear();
                
                var parameters = new Dictionary<string, object>();
                foreach (var kvp in query)
                {
                    // Title and component are used by the page, so they are not passed to the
                    // component as parameters.
                    if (kvp.Key is not ("title" or "component"))
                    {
                        // Only a string that parses as a Guid is converted. Any other value,
                        // including a string that fails to parse, is passed on unchanged.
                        if (kvp.Key == "serviceEventId" && kvp.Value is String idStr && Guid.TryParse(idStr, out var guidValue))
                        {
                            parameters[kvp.Key] = guidValue;
                            continue;
                        }
                        parameters[kvp.Key] = kvp.Value;
                    }
                }
                BlazorWebView.RootComponents.Add(new()
                {
                    Selector = "#app",
                    ComponentType = componentType,
                    Parameters = parameters
                });
            }
            else
            {
                BlazorWebView.RootComponents.Clear(); // optional: avoid breaking UI
            }
        }


        /// <summary>
        /// A name with a dot is first looked up as a type in the TechLocation assembly. If that
        /// fails, or there is no dot, all loaded assemblies are scanned for the first IComponent
        /// type with that exact simple name, such as "Index". A dotted name can't match in the
        /// scan, because Type.Name has no namespace.
        /// </summary>
        private static Type? ResolveComponentType(string componentName)
        {
            // Attempt to get type by full name
            if (componentName.Contains('.')) // likely fully qualified name
            {
                var type = Type.GetType(componentName + ", TechLocation");
                if (type != null && typeof(IComponent).IsAssignableFrom(type))
                {
                    return type;
                }
            }

            // Try matching by name suffix (just Index, Counter, etc.)
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == componentName && typeof(IComponent).IsAssignableFrom(t));
        }
    }
}
