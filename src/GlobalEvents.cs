/// <summary>
/// Keys of GlobalEventDispatcher, whose tables have 3 slots.
/// </summary>
public enum GlobalEvents
{
    e_LoadScene,
    e_LoadSceneFinished,
}
