// Stand-in for Mono.Android's Java.Lang.Reflect.Method: a method found through Class.GetMethod, invoked on a peer.
using System.Reflection;

namespace Java.Lang.Reflect
{
    public sealed class Method : Object
    {
        private readonly MethodInfo method;

        internal Method(MethodInfo method) => this.method = method;

        public Object Invoke(Object receiver, params Object[] args)
        {
            try
            {
                return method.Invoke(receiver, args) as Object;
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // The method's own exception is rethrown, unlike Java, which wraps it in
                // InvocationTargetException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
