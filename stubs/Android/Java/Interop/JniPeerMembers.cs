// Stand-in for Java.Interop's JniPeerMembers: the members of a bound Java class, reached by their JNI names
// ("name.signature" for methods, "name.type" for fields) through the in-process Java VM (JavaVM). Static members are
// the Java class's; instance members are looked up on the Java object's own class, as virtual calls are.
using System;

namespace Java.Interop
{
    public unsafe class JniPeerMembers
    {
        private readonly Lazy<JniType> peerType;

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            peerType = new Lazy<JniType>(() => new JniType(jniPeerTypeName));
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            StaticFields = new JniStaticFields(this);
            InstanceFields = new JniInstanceFields();
        }

        public JniType JniPeerType => peerType.Value;

        public Type ManagedPeerType { get; }

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        public JniStaticFields StaticFields { get; }

        public JniInstanceFields InstanceFields { get; }

        private static object Target(IJavaPeerable self) => JavaVM.Target(self.PeerReference.Handle);

        private static JniObjectReference Reference(object value) => new JniObjectReference(JavaVM.NewReference(value));

        public sealed class JniInstanceMethods
        {
            private readonly JniPeerMembers members;

            internal JniInstanceMethods(JniPeerMembers members) => this.members = members;

            /// <summary>Creates the Java object by its class's constructor of that signature.</summary>
            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) =>
                Reference(JavaVM.Construct(members.JniPeerType.Class.Type, constructorSignature, parameters));

            /// <summary>Nothing is left to do: StartCreateInstance ran the constructor.</summary>
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
            }

            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                JavaVM.Invoke(Target(self), encodedMember, parameters);

            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                Reference(JavaVM.Invoke(Target(self), encodedMember, parameters));
        }

        public sealed class JniStaticMethods
        {
            private readonly JniPeerMembers members;

            internal JniStaticMethods(JniPeerMembers members) => this.members = members;

            public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => Invoke(encodedMember, parameters);

            public bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => (bool)Invoke(encodedMember, parameters);

            public int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters) => (int)Invoke(encodedMember, parameters);

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) =>
                Reference(Invoke(encodedMember, parameters));

            private object Invoke(string encodedMember, JniArgumentValue* parameters) =>
                JavaVM.InvokeStatic(members.JniPeerType.Class.Type, encodedMember, parameters);
        }

        public sealed class JniStaticFields
        {
            private readonly JniPeerMembers members;

            internal JniStaticFields(JniPeerMembers members) => this.members = members;

            public JniObjectReference GetObjectValue(string encodedMember) =>
                Reference(JavaVM.Field(members.JniPeerType.Class.Type, encodedMember, true).GetValue(null));
        }

        public sealed class JniInstanceFields
        {
            internal JniInstanceFields()
            {
            }

            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self) => Reference(Get(encodedMember, self));

            public bool GetBooleanValue(string encodedMember, IJavaPeerable self) => (bool)Get(encodedMember, self);

            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) =>
                Set(encodedMember, self, JavaVM.Target(value.Handle));

            public void SetValue(string encodedMember, IJavaPeerable self, bool value) => Set(encodedMember, self, value);

            private static object Get(string encodedMember, IJavaPeerable self)
            {
                var target = Target(self);
                return JavaVM.Field(target.GetType(), encodedMember, false).GetValue(target);
            }

            private static void Set(string encodedMember, IJavaPeerable self, object value)
            {
                var target = Target(self);
                JavaVM.Field(target.GetType(), encodedMember, false).SetValue(target, value);
            }
        }
    }
}
