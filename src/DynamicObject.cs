using UnityEngine;

public class GfxData
{
    public string data;
    public float time;

    public OutLivedGFXParam param;
}

public class SfxData
{
    public string data;
    public float time;

    public OutLivedSoundParam param;
}

/// <summary>
/// Straight-line motion toward one destination at a constant speed, with no overshoot.
/// </summary>
public class MoveAgent
{
    private bool m_isMoving = false;
    private Vector3 m_Dest = Vector3.zero;
    private float m_speed = 0;
    public bool isMoving
    {
        get
        {
            return m_isMoving;
        }
    }

    public void MoveTo(Vector3 pos,float speed)
    {
        m_isMoving = true;
        m_Dest = pos;
        m_speed = speed;
    }

    public Vector3 OnUpdate(Vector3 oriPos,float deltaTime)
    {
        if (m_isMoving == false)
            return oriPos;

        // The step is speed * deltaTime along the direction. Example: speed 2 and dt 0.5 move 1
        // unit.
        Vector3 newPos = oriPos + (m_Dest - oriPos).normalized * m_speed * deltaTime;

        Vector3 step = newPos - oriPos;
        Vector3 pastDest = newPos - m_Dest;
        // A positive dot product means the step passed the destination, and a step that lands on
        // it reached it, so the position snaps to it. A zero-length step from the destination also
        // ends the move; one from elsewhere (a paused frame or speed 0) leaves it moving.
        float dot = Vector3.Dot(step, pastDest);
        if (dot > 0 || newPos == m_Dest)
        {
            m_isMoving = false;
            newPos = m_Dest;
            return m_Dest;
        }

        return newPos;
    }
    /// <summary>
    /// 提前结束移动过程
    /// </summary>
    public void Stop()
    {
        m_isMoving = false;
    }
}
