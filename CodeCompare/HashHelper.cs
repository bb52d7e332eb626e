/*
 * Computes a 32-bit FNV-1a hash over the string's UTF-16 chars, letting the multiply wrap on
 * overflow; null hashes to 0.
 */
using System;

internal sealed class HashHelper
{
    internal static UInt32 ComputeHash(string str)
    {
        const UInt32 fnv32InitialValue = 2166136261;
        const UInt32 fnv32Prime = 16777619;

        UInt32 result = 0;

        if (str != null)
        {
            result = fnv32InitialValue;
            for (int i = 0; i < str.Length; i++)
            {
                result = unchecked(((UInt32)str[i] ^ result) * fnv32Prime);
            }
        }

        return result;
    }
}
