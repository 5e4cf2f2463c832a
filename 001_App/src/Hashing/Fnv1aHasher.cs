/*
 * Hashes a string to 32 bits, XORing in each UTF-16 character, then multiplying with wraparound.
 */
namespace App.Hashing {
    internal sealed class Fnv1aHasher {
        internal static uint ComputeHash(string value) {
            uint hash = 0;
            // Null returns 0, while an empty string returns the seed unchanged.
            if (value != null) {
                hash = 2166136261;
                for (int index = 0; index < value.Length; index++)
                    hash = unchecked((value[index] ^ hash) * 16777619);
            }
            return hash;
        }
    }
}
