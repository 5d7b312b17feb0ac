using UnityEngine;





namespace BladeII
{
	public class BladeIIGameDataMgr : MonoSingleton<BladeIIGameDataMgr>
	{	
	} // public class BladeIIGameDataMgr
}
