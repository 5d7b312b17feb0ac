/*
 * Base class for managers with virtual Init, Tick, FixedTick and Release hooks, each returning
 * true by default, plus an empty event hook.
 */
using UnityEngine;

public class CManagerBase
{
    public virtual bool Init()
    {
        return true;
    }


    public virtual bool Tick(float deltaTime)
    {
        return true;
    }

    public virtual bool FixedTick(float deltaTime)
    {
        return true;
    }



    public virtual bool Release()
    {
        return true;
    }

    public virtual void GameEventNotice(GAME_EVENT_TYPE eventType, object obj)
    {
    }
}
