namespace Game3DAbout
{
    /// <summary>
    /// Slots of AnimGroup (15). The stand animations 0..3 and the walks from walkB follow
    /// CharStandState order.
    /// </summary>
    public enum StateAnimNames
    {
        stand,
        prowlStand,
        proneStand,
        supineStand,
        fightStand,
        run,
        walkB,
        prowlWalk,
        proneWalk,
        supineWalk,
        die,
        proneDie,
        supineDie,
        proneMoveFast,
        supineMoveFast,
    }
}
