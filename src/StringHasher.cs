/// <summary>
/// Computes 32-bit FNV-1a over UTF-16 chars; null gives 0 and an empty string gives 2166136261.
/// </summary>
sealed class StringHasher
{
    internal static uint ComputeStringHash(string s)
    {
        uint hash = 0U;
        if (s != null)
        {
            hash = 2166136261U;
            for (int i = 0; i < s.Length; i++)
            {
                hash = (s[i] ^ hash) * 16777619U;
            }
        }
        return hash;
    }
}
