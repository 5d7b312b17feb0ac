/*
 * Loads the minimap icon prefab that matches an entity's minimap type and gives that entity its
 * own copy of it. Init maps the type to a resource path, starts a low-priority asynchronous load
 * and waits on the AsyncObjectQueue singleton. The two overridden handlers then either instantiate
 * the icon into the entity's m_miniMapIcon and call SetMiniMapIcon, or log the failure. state goes
 * from e_invalid to e_loading in Init, then to e_loaded or back to e_invalid, and reset clears
 * everything so the holder can be reused.
 */
using UnityEngine;
using Game3DAbout;

public class C3DMiniMapHolder : IAsyncObject
{
    /// <summary>
    /// The loaded prefab asset itself; the entity receives an instantiated copy, not this object.
    /// </summary>
    public GameObject icon;
    Entity parent;
    int type;
    public LoadState state = LoadState.e_invalid;
    /// <summary>
    /// Reads the asset before handing the loader back with RecycleLoader. Then it instantiates the
    /// copy, and only after that calls SetMiniMapIcon with the type saved by Init.
    /// </summary>
    protected override void updateForItem( AsyncLoadInfo loadInfo )
    {
        icon = loadInfo.asset as GameObject;
        ResourcesManager.Instance.RecycleLoader(loadInfo);
        state = LoadState.e_loaded;
        parent.m_miniMapIcon = GameObject.Instantiate(icon) as GameObject;

        parent.SetMiniMapIcon(type);
    }
    protected override void updateForBadResource( AsyncLoadInfo loadInfo )
    {
        Debug.LogError( string.Format("load minimapIcon {0} failed !",loadInfo.m_path) );
        ResourcesManager.Instance.RecycleLoader(loadInfo);
        state = LoadState.e_invalid;
    }

    #region minimap
    
    /// <summary>
    /// Pending waits are cancelled before parent is cleared. type is set to -1, which matches no
    /// E_MiniMap case handled by Init.
    /// </summary>
    public void reset()
    {
        CancelAllWaitResources();

        icon = null;
        state = LoadState.e_invalid;
        parent = null;
        type = -1;
    }

    /// <summary>
    /// A null entity, or one with no game object, returns false without touching parent, type or
    /// state.
    /// </summary>
    public bool Init(Entity e , int mini )
    {
        if (e == null)
            return false;

        if (e.gameObject == null)
            return false;

        parent = e;
        type = mini;
        // Types with no path (none, door, wall, unknown) start no load and return false.
        string path = string.Empty;
        switch( (E_MiniMap)mini )
        {
            case E_MiniMap.e_none:
                break;
            case E_MiniMap.e_main_player:
                path = "other/miniMap_Icon_mainPlayer";
				break;
            case E_MiniMap.e_other_player:
                path = "other/miniMap_Icon_otherPlayer";
                break;
            case E_MiniMap.e_enemy:
                path = "other/miniMap_Icon_enemy";
                break;
            case E_MiniMap.e_mine:
                path = "other/miniMap_Icon_mine";
                break;
            case E_MiniMap.e_tree:
                path = "other/miniMap_Icon_tree";
                break;
            case E_MiniMap.e_building:
                path = "other/miniMap_Icon_building";
                break;
            case E_MiniMap.e_floor:
                path = "other/miniMap_Icon_floor";
                break;
            case E_MiniMap.e_hint:
                path = "other/miniMap_Icon_hint";
                break;
            case E_MiniMap.e_corpse:
                path = "other/miniMap_Icon_corpse";
                break;
            case E_MiniMap.e_glass:
                path = "other/miniMap_Icon_grass";
                break;
            case E_MiniMap.e_rock:
                path = "other/miniMap_Icon_rock";
                break;
            case E_MiniMap.e_stick:
                path = "other/miniMap_Icon_stick";
                break;
			case E_MiniMap.e_backpack:
				path = "other/miniMap_Icon_backpack";
				break;
			case E_MiniMap.e_door:
				break;
			case E_MiniMap.e_wall:
				break;
			case E_MiniMap.e_pick_up:
                path = "other/miniMap_Icon_pickUp";
                break;
            case E_MiniMap.e_deadbox:
                path = "other/miniMap_Icon_deadBox";
                break;
            case E_MiniMap.e_box:
                path = "other/miniMap_Icon_box";
				break;
            default:
                break;
        }

        if (path == string.Empty)
            return false;

        // Icons load at low priority. state becomes e_loading only after the wait is registered.
        AsyncLoadInfo info = ResourcesManager.Instance.AsyncLoadGameObject(path, LoadPriority.eLow);
        WaitforResource( Singleton<AsyncObjectQueue>.instance,info);

        state = LoadState.e_loading;

        return true;
    }

    #endregion
}
