public static class CMath
{
    /// <summary>
    /// The smallest power of two that is not below n, e.g. 300 gives 512.
    /// </summary>
    public static int get2Pow(int n)
    {
        int p = 1;
        while (p < n)
        {
            p <<= 1;
        }
        return p;
    }
}
