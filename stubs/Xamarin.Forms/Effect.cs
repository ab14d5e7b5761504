// Stand-in for Xamarin.Forms: Effect, RoutingEffect and the resolution of effects exported with
// [assembly: ResolutionGroupName("Group")] and [assembly: ExportEffect(typeof(T), "Name")] as "Group.Name".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract class Effect
    {
        protected Effect()
        {
        }

        public Element Element { get; private set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        /// <summary>Creates the effect registered under "Group.Name", or an effect that does nothing.</summary>
        public static Effect Resolve(string name)
        {
            Effect result = null;
            var type = EffectRegistry.Find(name);
            if (type != null)
                result = (Effect)Activator.CreateInstance(type);
            result ??= new NullEffect();
            result.ResolveId = name;
            return result;
        }

        /// <summary>
        /// In this stub, OnAttached runs as soon as the effect is added to an element's Effects. In
        /// Xamarin.Forms, the platform renderer calls it once the element has a native view to
        /// apply the effect to.
        /// </summary>
        internal virtual void Attach(Element element)
        {
            if (IsAttached)
                throw new InvalidOperationException("An Effect can only be attached once.");
            Element = element;
            IsAttached = true;
            OnAttached();
        }

        internal virtual void Detach()
        {
            if (!IsAttached)
                return;
            OnDetached();
            IsAttached = false;
            Element = null;
        }

        sealed class NullEffect : Effect
        {
            protected override void OnAttached()
            {
            }

            protected override void OnDetached()
            {
            }
        }
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId)
        {
            Inner = Resolve(effectId);
        }

        internal Effect Inner { get; }

        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }

        internal override void Attach(Element element)
        {
            base.Attach(element);
            Inner.Attach(element);
        }

        internal override void Detach()
        {
            Inner.Detach();
            base.Detach();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name)
        {
            ShortName = name;
        }

        internal string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName)
        {
            if (uniqueName.Contains("."))
                throw new ArgumentException("uniqueName must not contain a .");
            Type = effectType;
            Id = uniqueName;
        }

        internal string Id { get; }
        internal Type Type { get; }
    }

    /// <summary>The exported effects of the loaded assemblies, read when first needed and again for assemblies loaded later.</summary>
    static class EffectRegistry
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Type> effects = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static Type Find(string name)
        {
            lock (gate)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!scanned.Add(assembly) || assembly.IsDynamic)
                        continue;
                    var exports = assembly.GetCustomAttributes<ExportEffectAttribute>().ToArray();
                    if (exports.Length == 0)
                        continue;
                    var group = assembly.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName ?? "Xamarin";
                    foreach (var export in exports)
                        effects[group + "." + export.Id] = export.Type;
                }
                return name != null && effects.TryGetValue(name, out var type) ? type : null;
            }
        }
    }
}
