/// <summary>
/// A higher value is served first.
/// </summary>
public enum LoadPriority
{
    eLow,
    eNormal,
    eHigh,
}
