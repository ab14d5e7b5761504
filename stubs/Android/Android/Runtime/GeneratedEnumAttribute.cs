// Stand-in for Mono.Android's Android.Runtime.GeneratedEnumAttribute: marks a parameter whose int was bound as an enum.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
