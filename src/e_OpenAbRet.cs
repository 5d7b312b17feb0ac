/// <summary>
/// Result of AFileWrapper.exp_af_ReadAndWriteToDisk; the native library returns the same numbers.
/// </summary>
public enum e_OpenAbRet
{
    Fail = 0,
    Pack = 1,
}
