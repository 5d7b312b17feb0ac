namespace Game3DAbout
{
    /// <summary>
    /// Mini-map icon of an entity, as numbered by the Lua scripts.
    /// </summary>
    public enum E_MiniMap
    {
        e_none,
        e_main_player,
        e_other_player,
        e_enemy,
        e_mine,
        e_tree,
        e_building,
        e_floor,
        e_hint,
        e_corpse,
        e_glass,
        e_rock,
        e_stick,
        e_backpack,
        e_door,
        e_wall,
        e_pick_up,
        e_deadbox,
        e_box,
    }
}
