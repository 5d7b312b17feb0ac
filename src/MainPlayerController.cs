/*
 * Singleton that holds the main character and turns movement input into calls on Lua. Move makes
 * the input camera-relative and passes a unit direction and a strength to MainPlayer.MoveOffset,
 * and StopMove calls MainPlayer.MoveStop; both Lua functions are looked up on first use and
 * cached. GetMoveDest works out where a move can actually go, sliding along an obstacle's edges
 * when blocked. The camera methods pass through to the engine's main camera.
 */
using UnityEngine;
using LuaInterface;
using Game3DAbout;

public class MainPlayerController
{
    private static MainPlayerController _instance = null;
    private C3DCharacter m_3DChar;
	LuaFunction _luaMovFunction;
	LuaFunction _luaStopFunction;
    private MainPlayerController() { }
    public static MainPlayerController Instance
    {
        get
        {
            if (_instance == null)
			{
				_instance = new MainPlayerController();
			}
			return _instance;
        }
    }
    public C3DCharacter GetChar()
    {
        return m_3DChar;
    }
    public void SetMainPlayer(C3DCharacter cc)
    {
        m_3DChar = cc;
    }
	[NoToLua]
    public void Move(Vector3 offset)
    {
		if (m_3DChar == null)
		{
			return;
		}
		// This only logs when the character already stands in an obstacle; the move still goes
		// ahead.
		if( CGamePathFinder.isInObstacle(m_3DChar.Position) )
		{
			Debug.LogError( string.Format("{0},({1},{2},{3}) in obstacle", m_3DChar._prefabName,m_3DChar.Position.x,m_3DChar.Position.y,m_3DChar.Position.z) );
		}
		// Strength is the squared length of the raw input, e.g. (0.3, 0, 0.4) gives 0.25. The
		// direction is then rotated, flattened and normalized so only the horizontal heading
		// remains.
		float speed = offset.sqrMagnitude;
		offset = CMainCamera.instance.GetCameraRotation() * offset;
		offset.y = 0;
		offset.Normalize();

		if( _luaMovFunction == null )
		{
			_luaMovFunction = LuaClient.Instance.Lua.GetFunction( "MainPlayer.MoveOffset", true );
		}
		_luaMovFunction.Call<Vector3, float>(offset, speed);
    }

    /// <summary>
    /// Requires a main character. When the straight move is blocked, a reachable point farther than
    /// MOVE_STOP_DISTANCE (compared against the squared distance) is used as is. Otherwise the move
    /// is retried along the blocking box's x edge, then along its z edge, and the last try returns
    /// whatever point it reaches.
    /// </summary>
    public Vector3 GetMoveDest(Vector3 offset, float speed)
    {
        Vector3 myPos = m_3DChar.Position;
        Vector3 dest = myPos + offset * speed;
        Vector3 newDest;
        Vector3 stopLeftTop;
        Vector3 result = dest;
        Vector3 stopRightBottom;
        if (!CGamePathFinder.GetReachablePos(myPos, dest, out newDest,out stopLeftTop,out stopRightBottom))
        {
            float dis = Vector3.SqrMagnitude(newDest - myPos);
            if (dis > CharacterConst.MOVE_STOP_DISTANCE)
            {
                return newDest;
            }
            // Replacing one coordinate of stopLeftTop gives the two edge vectors, e.g. corners
            // (1,0,5) and (4,0,2) give (3,0,0) along x and (0,0,-3) along z.
            Vector3 newDir = stopLeftTop;
            Vector3 newDir2 = stopLeftTop;
            newDir.x = stopRightBottom.x;
            newDir2.z = stopRightBottom.z;
            Vector3 tempDir = (newDir - stopLeftTop);
            Vector3 offsetNormal = offset;
            float offsetScalar = Vector3.Dot(tempDir, offsetNormal);
            offsetNormal = tempDir;
            // The edge is flipped when it points against the input, e.g. offset (-1,0,0.2) against
            // (3,0,0) has dot -3, so (-3,0,0) is used.
            if (offsetScalar < 0.0f)
            {
                offsetNormal = -tempDir;
            }

            offsetNormal.y = 0.0f;
            offsetNormal.Normalize();
            dest = myPos + offsetNormal * speed;
            result = dest;
            if (!CGamePathFinder.GetReachablePos(myPos, dest, out newDest))
            {
                dis = Vector3.SqrMagnitude(newDest - myPos);
                if (dis > CharacterConst.MOVE_STOP_DISTANCE)
                {
                    return newDest;
                }
                tempDir = (newDir2 - stopLeftTop);
                offsetNormal = offset;
                offsetScalar = Vector3.Dot(tempDir, offsetNormal);
                offsetNormal = tempDir;
                if (offsetScalar < 0.0f)
                {
                    offsetNormal = -tempDir;
                }

                offsetNormal.y = 0.0f;
                offsetNormal.Normalize();
                dest = myPos + offsetNormal * speed;

                CGamePathFinder.GetReachablePos(myPos, dest, out newDest);
                result = newDest;
            }
        }
        return result;
    }
    public void StopMove()
    {
		if (m_3DChar == null)
		{
			return;
		}
		if( _luaStopFunction == null )
		{
			_luaStopFunction = LuaClient.Instance.Lua.GetFunction( "MainPlayer.MoveStop", true );
		}
		_luaStopFunction.Call();
    }
    public void SetCameraShakeParam(float shake, float shakeAmount, float decreaseFactor)
    {
        GameEngine.Instance.mainCamera.SetCameraShakeParam(shake, shakeAmount, decreaseFactor);
    }

    public void ChangeCameraViewField(float field, float rate)
    {
        GameEngine.Instance.mainCamera.SetFieldOfView(field,rate);
        ChangeCameraViewField(true);
    }

    public void ChangeCameraViewField(bool isConcentrated)
    {
        GameEngine.Instance.mainCamera.Concentrate(isConcentrated);
    }
}
