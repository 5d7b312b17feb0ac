/// <summary>
/// Lines up with StateAnimNames: a value is also its stand animation (above 0) and its walk
/// animation's offset from walkB.
/// </summary>
public enum CharStandState
{
    e_standing,
    e_prowl,
    e_prone,
    e_supine,
}
