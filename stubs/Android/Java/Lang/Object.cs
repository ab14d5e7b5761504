// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java peer. Here a plain .NET object; a Java array
// handed back as an Object (SparseArray.ValueAt) converts back to byte[] through the explicit operator.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public static explicit operator byte[](Object value)
        {
            if (value is null)
            {
                return null;
            }
            if (value is ByteArray array)
            {
                return (byte[])array.Bytes.Clone();
            }
            throw new InvalidCastException($"{value.GetType().FullName} is not a Java byte array.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A Java byte[] seen as a Java.Lang.Object.
    /// </summary>
    internal sealed class ByteArray : Object
    {
        internal ByteArray(byte[] bytes) => Bytes = bytes ?? new byte[0];

        internal byte[] Bytes { get; }
    }
}
