/// <summary>
/// Character states in declared order, numbered 0 (e_idle) to 3 (e_control).
/// </summary>
public enum CharStates
{
    e_idle,
    e_moving,
    e_death,
    e_control,
}
