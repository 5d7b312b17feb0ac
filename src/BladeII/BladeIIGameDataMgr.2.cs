using UnityEngine;






namespace BladeII
{
	public partial class BladeIIGameDataMgr : MonoSingleton<BladeIIGameDataMgr>
	{
	} // public partial class BladeIIGameDataMgr
}
