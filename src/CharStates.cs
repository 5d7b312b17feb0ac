public enum CharStates
{
    e_idle,
    e_moving,
    e_death,
    e_control,
    // AnimStateMachine's name for idle.
    e_standing = e_idle,
}
