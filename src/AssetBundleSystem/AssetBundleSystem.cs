/*
 * Data holders for asset bundle loading: a completion flag, a load result listing pack files that
 * failed or were locked, and per-bundle bookkeeping of loaded objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssetBundleSystem
{
    class AsyncResult
    {
        public bool isDone;
    }
    class LoadAssetBundleResult
    {
        public AssetBundleInfo assetBundleInfo;
        public List<string> filesInPckFail = new List<string>();
        public List<string> filesInPckLocked = new List<string>();
    }

    class AssetBundleInfo
    {
        public string fileInPck;
        public AssetBundle assetBundle;

        public Dictionary<Object, int> objToReferenceCount;
        public Dictionary<string, Object> assetNameToObj;

        /// <summary>
        /// Dependency links are kept in both directions: the bundles this one needs, and the
        /// bundles that need it.
        /// </summary>
        public HashSet<AssetBundleInfo> infosDependOn;
        public HashSet<AssetBundleInfo> infosSupplyTo;
    }
}
