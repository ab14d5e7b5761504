// Stand-in for Mono.Android's Java.Lang.Class: the class of a peer, here its .NET type. GetMethod finds a method by
// its Java name (the .NET method of that name, any visibility, case-insensitive), as hidden Android APIs are reached.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        internal Class(Type type) => Type = type;

        internal Type Type { get; }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var types = (parameterTypes ?? new Class[0]).Select(c => c.Type).ToArray();
            var method = Type
                .GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
                    && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(types));
            return method == null ? null : new Reflect.Method(method);
        }

        public override string ToString() => "class " + Type.FullName;
    }
}
