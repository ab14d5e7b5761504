// Part of the stand-in for Mono.Android's JNI runtime: the Java VM that the JNI calls reach, in this process. A Java
// object is a .NET object held under a reference (an opaque handle, local or global as JNI has them; deleting one
// leaves the others). Java strings are .NET strings, a java.util.List an IList, a java.util.Map an IDictionary. A Java
// class is a type of this assembly marked [Register("pkg/Class")]; its methods and constructors are the members marked
// [Register("name", "signature", "")], its fields those marked [Register("name")]. The managed peer of a Java object is
// remembered, so that the object comes back to .NET as the same peer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Runtime;

namespace Java.Interop
{
    internal static unsafe class JavaVM
    {
        private const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly ConcurrentDictionary<IntPtr, object> references = new ConcurrentDictionary<IntPtr, object>();
        private static readonly ConcurrentDictionary<string, JavaClass> classes = new ConcurrentDictionary<string, JavaClass>();
        private static readonly ConcurrentDictionary<MethodInfo, IntPtr> methodIds = new ConcurrentDictionary<MethodInfo, IntPtr>();
        private static readonly ConditionalWeakTable<object, Lang.Object> peers = new ConditionalWeakTable<object, Lang.Object>();
        private static long lastReference;

        internal static IntPtr NewReference(object target)
        {
            if (target == null)
            {
                return IntPtr.Zero;
            }
            var handle = new IntPtr(Interlocked.Increment(ref lastReference));
            references[handle] = target;
            return handle;
        }

        internal static object Target(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            if (!references.TryGetValue(handle, out var target))
            {
                throw new ArgumentException($"0x{handle.ToInt64():x} is not a live JNI reference.", nameof(handle));
            }
            return target;
        }

        internal static void DeleteReference(IntPtr handle) => references.TryRemove(handle, out _);

        internal static JavaClass FindClass(string name)
        {
            return classes.GetOrAdd(name, _ =>
            {
                var type = typeof(JavaVM).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name);
                return type == null
                    ? throw new TypeLoadException($"java.lang.NoClassDefFoundError: {name}")
                    : new JavaClass(name, type);
            });
        }

        internal static JavaClass ClassOf(object target)
        {
            var type = target.GetType();
            var name = type.GetCustomAttribute<RegisterAttribute>(false)?.Name
                ?? (target is string ? "java/lang/String" : type.FullName.Replace('.', '/'));
            return classes.GetOrAdd(name, _ => new JavaClass(name, type));
        }

        internal static IntPtr MethodId(Type type, string name, string signature) =>
            methodIds.GetOrAdd(FindMethod(type, name, signature, false), method => NewReference(method));

        internal static MethodInfo Method(IntPtr methodId) => (MethodInfo)Target(methodId);

        internal static object Construct(Type type, string signature, JniArgumentValue* parameters)
        {
            var constructor = type.GetConstructors(BindingFlags.Instance | AnyMember)
                .FirstOrDefault(c => c.GetCustomAttribute<RegisterAttribute>()?.Signature == signature)
                ?? throw new MissingMethodException($"java.lang.NoSuchMethodError: {type.Name}.<init>{signature}");
            return Run(() => constructor.Invoke(Arguments(signature, parameters)));
        }

        /// <summary>Calls the instance method "name.signature" of the object's own class.</summary>
        internal static object Invoke(object self, string encodedMember, JniArgumentValue* parameters)
        {
            var (name, signature) = Split(encodedMember);
            return Call(FindMethod(self.GetType(), name, signature, false), self, parameters);
        }

        internal static object InvokeStatic(Type type, string encodedMember, JniArgumentValue* parameters)
        {
            var (name, signature) = Split(encodedMember);
            return Call(FindMethod(type, name, signature, true), null, parameters);
        }

        internal static object Call(MethodInfo method, object self, JniArgumentValue* parameters)
        {
            var arguments = Arguments(method.GetCustomAttribute<RegisterAttribute>().Signature, parameters);
            return Run(() => method.Invoke(self, arguments));
        }

        internal static FieldInfo Field(Type type, string encodedMember, bool isStatic)
        {
            var (name, _) = Split(encodedMember);
            return type.GetFields((isStatic ? BindingFlags.Static : BindingFlags.Instance) | AnyMember)
                .FirstOrDefault(f => f.GetCustomAttribute<RegisterAttribute>()?.Name == name)
                ?? throw new MissingFieldException($"java.lang.NoSuchFieldError: {type.Name}.{name}");
        }

        internal static void AddPeer(object target, Lang.Object peer) => peers.AddOrUpdate(target, peer);

        internal static Lang.Object PeerOf(object target) => peers.TryGetValue(target, out var peer) ? peer : null;

        internal static void RemovePeer(object target, Lang.Object peer)
        {
            if (PeerOf(target) == peer)
            {
                peers.Remove(target);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, string signature, bool isStatic)
        {
            return type.GetMethods((isStatic ? BindingFlags.Static : BindingFlags.Instance) | AnyMember)
                .FirstOrDefault(m => m.GetCustomAttribute<RegisterAttribute>() is RegisterAttribute r && r.Name == name && r.Signature == signature)
                ?? throw new MissingMethodException($"java.lang.NoSuchMethodError: {type.Name}.{name}{signature}");
        }

        private static (string Name, string Signature) Split(string encodedMember)
        {
            var dot = encodedMember.IndexOf('.');
            return (encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1));
        }

        /// <summary>The arguments of a call as the Java side takes them, read by the parameter types of the signature.</summary>
        private static object[] Arguments(string signature, JniArgumentValue* parameters)
        {
            var arguments = new List<object>();
            for (var i = 1; signature[i] != ')'; i++)
            {
                var kind = signature[i];
                while (signature[i] == '[')
                {
                    i++;
                }
                if (signature[i] == 'L')
                {
                    i = signature.IndexOf(';', i);
                }
                var value = parameters[arguments.Count];
                // Only boolean, int, object and array parameters can be read. A signature with any
                // other JNI type (B, C, S, J, F or D), which real JNI accepts, throws
                // NotSupportedException here.
                arguments.Add(kind switch
                {
                    'Z' => value.Boolean,
                    'I' => value.Int32,
                    'L' or '[' => Target(value.Reference),
                    _ => throw new NotSupportedException($"JNI type {kind} in {signature}"),
                });
            }
            return arguments.ToArray();
        }

        private static object Run(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        internal sealed class JavaClass
        {
            internal JavaClass(string name, Type type)
            {
                Name = name;
                Type = type;
            }

            internal string Name { get; }

            internal Type Type { get; }
        }
    }
}
