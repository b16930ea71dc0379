using System;

namespace Veldevik.Common
{
    /// <summary>
    /// Argument checks and the exceptions they throw.
    /// </summary>
    public static class Check
    {
        public static void NonNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// The exception for a switch that meets an enum value it does not handle.
        /// </summary>
        public static Exception GetEnumValueNotSupportedException(Enum value)
        {
            return new NotSupportedException(string.Format("The value {0} of {1} is not supported.", value, value.GetType().Name));
        }
    }
}
