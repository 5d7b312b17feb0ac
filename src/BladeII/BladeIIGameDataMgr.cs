using UnityEngine;





namespace BladeII
{
	public partial class BladeIIGameDataMgr
	{	
	}
}
