using UnityEngine;

/// <summary>
/// Holds inspector-editable debug switches and counters. Nothing in Tick updates the counters.
/// </summary>
public class CEngineDebug : MonoBehaviour
{
	// Log Variables

	/////////////////////////
	// Music Log Control

	// enable z sorting track log
	public bool EnableZOrderLog;

	// music log control, 0: no log, 1: Music Load/Unload/PlayStop, 2: Every Update Log
	public int MusicLog;

	/////////////////////////
	// Gfx Log Control

	// enable gfx basecore debug log control
	public bool GfxLog;

	// meshset number counter
	public int GfxMeshSetNum;
	// max mesh set num in all scenes
	public int GfxMaxMeshSetNum;

	// vertex number counter
	public int GfxVertNum;
	// max vertex num in current frame
	public int GfxMaxVertNumThisFrame;
	// max vertex num in all scenes
	public int GfxMaxVertNum;

	// indice number counter
	public int GfxIdxNum;
	// max idx num in current frame
	public int GfxMaxIdxNumThisFrame;
	// max idx num in all scenes
	public int GfxMaxIdxNum;

	// enable rendering debug
	public bool EnableGfxDbg;

	//////
	// Move Map Control
	public bool ShowMoveMap;
	// the scale of the display of movemap 
	public int ShowMoveMapScale;

	//////
	// Rendering Control
	public bool BatchDraw;
	public bool[] BatchDrawElements;

	// init
	public void Init()
	{
		ShowMoveMapScale = 10;
		// Eight batch-draw flags; the default on/off pattern is set here.
		BatchDrawElements = new bool[] { true, true, false, true, false, false, true, true };
	}

	public void Tick(float fDeltaTime)
	{
	}
}
