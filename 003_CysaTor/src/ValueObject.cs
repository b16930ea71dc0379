/*
 * Base class for types compared by value. Subclasses supply the equality, hash and text, and the
 * base routes Equals, ==, !=, GetHashCode and ToString to them. Equals returns true only for
 * objects of exactly the same runtime type. The static constructor checks once for each TSelf that
 * TSelf derives from ValueObject<TSelf>.
 */
using System;

namespace CysaTor
{
    public abstract class ValueObject<TSelf>
        where TSelf : ValueObject<TSelf>
    {
        static ValueObject()
        {
            if (!typeof(ValueObject<TSelf>).IsAssignableFrom(typeof(TSelf)))
            {
                throw new ArgumentException(
                    $"The type argument {nameof(TSelf)} must be a subclass of ValueObject<{nameof(TSelf)}>");
            }
        }

        public static bool operator ==(ValueObject<TSelf> a, ValueObject<TSelf> b)
        {
            // Two nulls are equal and one null is unequal, so Equals is never called on a null
            // reference.
            if (a is null && b is null)
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            // Equals is virtual, so this path also goes through the exact-type check.
            return a.Equals(b);
        }

        public static bool operator !=(ValueObject<TSelf> a, ValueObject<TSelf> b) => !(a == b);

        public override bool Equals(object obj)
        {
            var other = obj as TSelf;

            if (other is null)
            {
                return false;
            }

            // The cast above accepts subclasses of TSelf. This check rejects them so that
            // a.Equals(b) and b.Equals(a) always agree.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return EqualsCore(other);
        }

        public override int GetHashCode() => GetHashCodeCore();

        public override string ToString() => ToStringCore();

        protected abstract bool EqualsCore(TSelf other);

        protected abstract int GetHashCodeCore();

        protected abstract string ToStringCore();
    }
}
