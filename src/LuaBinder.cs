using LuaInterface;

/// <summary>
/// Registers every wrap in src with a Lua state (called from LuaClient.Init). DataPoolMgr's nested
/// enum goes in after DataPoolMgr itself, so the class table doubles as its module.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        ChannelSdkManagerWrap.Register(L);
        CharEquipWrap.Register(L);
        CharPartWrap.Register(L);
        CharStandStateWrap.Register(L);
        CharStatesWrap.Register(L);
        CharacterConstWrap.Register(L);
        CustomQualitySettingWrap.Register(L);
        DataPoolMgrWrap.Register(L);
        L.BeginModule("DataPoolMgr");
        DataPoolMgr_EDataPoolStoreWrap.Register(L);
        L.EndModule();
        L.BeginModule("Game3DAbout");
        Game3DAbout_C3DCharacterWrap.Register(L);
        Game3DAbout_C3DDynamicObjectWrap.Register(L);
        L.EndModule();
        L.EndModule();
        SysWarp.Bind(L);
    }
}
