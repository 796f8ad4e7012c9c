/*
 * Scans assemblies already loaded in the current AppDomain, keeping only those whose name starts
 * with RootNamespace, and collects matching types through the TypesExtensions search methods.
 * Results are materialised into arrays, so the optional predicate runs once per candidate at call
 * time.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BrateVik.Core.Extensions {
    public static class ReflectionHelpers {
        /// <summary>
        /// Taken from this class's own namespace through SubstringBefore('.'), so it tracks the
        /// namespace declared here.
        /// </summary>
        public static readonly string RootNamespace = typeof(ReflectionHelpers).Namespace.SubstringBefore('.');

        public static bool DefaultAssemblyFilter(AssemblyName assembly) => assembly.Name.StartsWith(RootNamespace, StringComparison.InvariantCultureIgnoreCase);

        public static Type[] CollectDescendants<T>(Func<Type, bool> predicate = null) {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => DefaultAssemblyFilter(a.GetName()))
                .SelectMany(a => a.FindAllDescendants<T>());

            if (predicate != null) {
                types = types.Where(predicate);
            }

            return types.ToArray();
        }

        public static Type[] CollectDescendants(Type openGenericType, Func<Type, bool> predicate = null) {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => DefaultAssemblyFilter(a.GetName()))
                .SelectMany(a => a.FindAllDescendantsOfOpenGeneric(openGenericType));

            if (predicate != null) {
                types = types.Where(predicate);
            }

            return types.ToArray();
        }
    }
}
