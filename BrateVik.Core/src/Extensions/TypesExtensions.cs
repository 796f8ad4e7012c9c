/*
 * Reflection queries over assemblies: finding concrete types assignable to a base, types
 * implementing a closed form of an open generic interface, and types carrying attributes, plus
 * creating instances by constructor lookup. The assembly-sequence overloads optionally filter by
 * AssemblyName, then flatten the per-assembly results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrateVik.Core.Extensions {
    public static class TypesExtensions {
        /// <summary>
        /// Reverses IsAssignableFrom so the type being tested reads first:
        /// typeof(List&lt;int&gt;).IsAssignableTo(typeof(IEnumerable&lt;int&gt;)) is true.
        /// </summary>
        public static bool IsAssignableTo(this Type type, Type baseType) => baseType.IsAssignableFrom(type);

        public static bool IsAssignableTo<T>(this Type type) => type.IsAssignableTo(typeof(T));

        /// <summary>
        /// Matches only implemented interfaces, so a type deriving from an open generic base class
        /// is not found, while abstract types and derived interfaces are included.
        /// </summary>
        public static IEnumerable<Type> FindAllDescendantsOfOpenGeneric(this Assembly assembly, Type openGenericType) {
            if (!openGenericType.IsGenericTypeDefinition) {
                throw new ArgumentException(openGenericType.FullName + " is not open-generic type");
            }

            return assembly
                .GetTypes()
                .Where(t => {
                    return t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == openGenericType);
                });
        }

        public static IEnumerable<Type> FindAllDescendants<T>(this Assembly assembly) {
            var baseType = typeof(T);
            // Abstract classes and interfaces are excluded, while T itself is kept when it is
            // concrete.
            return assembly.GetTypes().Where(t => !t.IsAbstract && t.IsAssignableTo(baseType));
        }

        public static IEnumerable<Type> FindAllDescendants<T>(this IEnumerable<Assembly> assemblies, Func<AssemblyName, bool> asmFilter = null) {
            if (asmFilter != null) {
                assemblies = assemblies.Where(a => asmFilter(a.GetName()));
            }

            return assemblies.SelectMany(FindAllDescendants<T>);
        }

        /// <summary>
        /// GetCustomAttribute&lt;T&gt; throws AmbiguousMatchException on types carrying more than
        /// one T; FindAllWithAttributes returns them all.
        /// </summary>
        public static IEnumerable<(Type Type, T Attribute)> FindAllWithAttribute<T>(this Assembly assembly) where T : Attribute {
            return assembly.GetTypes()
                .Select(t => (t, t.GetCustomAttribute<T>()))
                .Where(t => (object)t.Item2 != null);
        }

        public static IEnumerable<(Type Type, T Attribute)> FindAllWithAttribute<T>(this IEnumerable<Assembly> assemblies, Func<AssemblyName, bool> asmFilter = null) where T : Attribute {
            if (asmFilter != null) {
                assemblies = assemblies.Where(a => asmFilter(a.GetName()));
            }

            return assemblies.SelectMany(FindAllWithAttribute<T>);
        }

        public static IEnumerable<(Type Type, IEnumerable<T> Attributes)> FindAllWithAttributes<T>(this IEnumerable<Assembly> assemblies, Func<AssemblyName, bool> asmFilter = null) where T : Attribute {
            if (asmFilter != null) {
                assemblies = assemblies.Where(a => asmFilter(a.GetName()));
            }

            // Unlike FindAllWithAttribute, inherited attributes count and abstract types are
            // skipped.
            return assemblies.SelectMany(a => a.GetTypes()
                .Select(t => (t, t.GetCustomAttributes<T>(true)))
                .Where(t => !t.Item1.IsAbstract && t.Item2.Any()));
        }

        public static object Activate(this Type type, params object[] arguments) {
            // The constructor is looked up by the arguments' runtime types, so every argument must
            // be non-null.
            return type.GetConstructor(arguments.Select(a => a.GetType()).ToArray()).Invoke(arguments);
        }

        public static T Activate<T>(this Type type, params object[] arguments) => (T)type.Activate(arguments);
    }
}
