using UnityEngine;

/*
 * this is the Engine setting.
 */
public class CEngineSetting : MonoBehaviour
{
	public bool SfxOn;			// sfx switch
	public bool BloomOn;		// bloom effect switch

	////////////////
	// Gfx Setting
	
	public bool EnableGfx;






	/////////////////
	// tick for effect finish/failure timer
	public float GfxTickCycle;		// effect finish/failure tick cycle, in second

	// level
	public int GfxLevel;

	// init
	public void Init()
	{
		EnableGfx = true;
	}

	// tick
	public void Tick(float fDeltaTime)
	{
	}

}
