/// <summary>
/// Equipment slots of EquipManCombiner, in the order of its KEY_WORDS.
/// </summary>
public enum CharEquip
{
    e_Hair,
    e_Torso,
    e_Leg,
    e_Feet,
    count,
}
