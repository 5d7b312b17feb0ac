/// <summary>
/// Declared globally so it wins over UnityEngine.QualityLevel.
/// </summary>
public enum QualityLevel
{
    low,
    middle,
    high,
}
