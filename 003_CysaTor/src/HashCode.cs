using System.Linq;

namespace CysaTor
{
    /// <summary>
    /// Generates hash codes by combining multiple hash values.
    /// </summary>
    internal static class HashCode
    {
        /// <summary>
        /// Combines multiple hash code values into one.
        /// </summary>
        public static int Combine(params int[] input)
        {
            // Starts at 17 and multiplies by 31 for each value. For example, the input (1, 2)
            // gives (17*31+1)*31+2 = 16370.
            int result = 17;
            foreach (var h in input)
            {
                // Unchecked, so large values wrap around instead of throwing.
                result = unchecked((result * 31) + h);
            }

            return result;
        }

        /// <summary>
        /// Combines the hash codes of the specified objects into one.
        /// </summary>
        public static int FromObjects(params object[] input) =>
            Combine(input.Select(x => x.GetHashCode()).ToArray());
    }
}
