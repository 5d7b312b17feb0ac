/// <summary>
/// Kind of a scene object; also its key in C3DObjectManager's pool. The first four are
/// characters.
/// </summary>
public enum ObjectType
{
    e_character,
    e_Player,
    e_EquipNPC,
    e_CombineMonster,
    e_UIModel,
    e_Build,
    e_Pickup,
    e_DeadBox,
    e_DynamicObj,
    e_Weapon,
    e_Backpack,
}
