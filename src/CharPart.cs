/// <summary>
/// Body parts of MonsterCombiner, in the order of its KEY_WORDS.
/// </summary>
public enum CharPart
{
    e_head,
    e_armL,
    e_armR,
    e_legL,
    e_legR,
    e_torso,
    e_pelvis,
    count,
}
