// Stand-in for Xamarin.Forms: DependencyService (implementations registered with
// [assembly: Dependency(typeof(X))], found by scanning the loaded assemblies, again when more are loaded).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance,
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object gate = new object();
        static readonly List<Type> implementations = new List<Type>();
        static readonly Dictionary<Type, object> globalInstances = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (gate)
            {
                ScanAssemblies();
                var implementation = FindImplementation(typeof(T));
                if (implementation == null)
                    return null;
                // Implementations are created with Activator.CreateInstance only, so each needs a
                // public parameterless constructor. Xamarin.Forms first asks any resolver set
                // through DependencyResolver.ResolveUsing.
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                    return (T)Activator.CreateInstance(implementation);
                if (!globalInstances.TryGetValue(implementation, out var instance))
                {
                    instance = Activator.CreateInstance(implementation);
                    globalInstances.Add(implementation, instance);
                }
                return (T)instance;
            }
        }

        static Type FindImplementation(Type target)
        {
            return implementations.FirstOrDefault(target.IsAssignableFrom);
        }

        static void ScanAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !scanned.Add(assembly))
                    continue;
                foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                {
                    if (attribute.Implementor != null && !implementations.Contains(attribute.Implementor))
                        implementations.Add(attribute.Implementor);
                }
            }
        }
    }
}
