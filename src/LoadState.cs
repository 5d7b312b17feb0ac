/// <summary>
/// A load's state. Its zero value, and so default(LoadState), is e_invalid.
/// </summary>
public enum LoadState
{
    e_invalid,
    e_waiting,
    e_loading,
    e_loaded,
    e_loadFailed,
}
