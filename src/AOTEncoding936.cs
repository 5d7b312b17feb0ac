using System.Text;

/// <summary>
/// Code page 936 (GBK), which .NET only knows once the code page provider is registered.
/// </summary>
public static class AOTEncoding936
{
    static AOTEncoding936()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public static Encoding GetEncoding()
    {
        return Encoding.GetEncoding(936);
    }
}
