using UnityEngine;

namespace Wednesday
{
    /// <summary>
    /// Expansion packs are Android's expansion files (OBB): ObbPathUtility finds one and
    /// AssetBundleLoader reads the packs inside it.
    /// </summary>
    public class ExpansionPackManager
    {
        public void Init()
        {
            Debug.Log("Expansion pack: " + (ObbPathUtility.isObbPathReady ? ObbPathUtility.RawObbPath : "none"));
        }
    }
}
