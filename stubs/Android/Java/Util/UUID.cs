// Stand-in for Mono.Android's Java.Util.UUID: a 128-bit id parsed from and printed as the 8-4-4-4-12 hex form.
using System;

namespace Java.Util
{
    public sealed class UUID : Lang.Object
    {
        internal UUID(Guid value) => Value = value;

        internal Guid Value { get; }

        public static UUID FromString(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // Only the exact 8-4-4-4-12 form parses, while Java's fromString also takes shorter
            // groups, such as 1-2-3-4-5.
            if (!Guid.TryParseExact(name, "D", out var value))
            {
                throw new ArgumentException("Invalid UUID string: " + name, nameof(name));
            }
            return new UUID(value);
        }

        public override bool Equals(object obj) => obj is UUID other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString("D");
    }
}
