/// <summary>
/// Base of AFile and AFileImage.
/// </summary>
public abstract class AFileBase
{
}
