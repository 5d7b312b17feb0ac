/*
 * Loads Unity asset bundles stored inside PCK files, or inside an OBB archive that holds PCK
 * files, and returns objects read from them. It also keeps per-object reference counts so bundles
 * can be unloaded again. Each public call normalizes the asset name, maps it to a file in PCK, and
 * then either works synchronously or starts a coroutine on the supplied MonoBehaviour that fills
 * in a request object. Loaded bundles are tracked as AssetBundleInfo records in one registry,
 * linked both ways into a dependency graph read from the manifest. A shared lock set serializes
 * work on each bundle: coroutines wait on it, while synchronous calls report the locked file and
 * skip it. Init must run before any load, because it parses the OBB table and loads the manifest
 * that dependency lookup relies on.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace AssetBundleSystem
{
    public class AssetBundleLoader
    {
        /// <summary>
        /// Set by Init. _GetPckPath joins these directories with a PCK name to form a file path.
        /// </summary>
        private string _pckDir;
        private string _innerPckDir;
        /// <summary>
        /// Path of the OBB archive. When null or empty, no OBB offset table is built and every
        /// bundle is read from a PCK file.
        /// </summary>
        private string _obbFile;
        /// <summary>
        /// Every coroutine in this class is started on this MonoBehaviour.
        /// </summary>
        private readonly MonoBehaviour _mb;
        /// <summary>
        /// Applied to every public load and unload. Init always uses Early for the manifest.
        /// </summary>
        private readonly AssetBundleUnloadMode _assetBundleUnloadMode;
        /// <summary>
        /// Null until Init loads it. While null, dependencies are not looked up and
        /// _FileInPckToRelativeFile accepts its first candidate name.
        /// </summary>
        private AssetBundleManifest _manifest;
        /// <summary>
        /// Lazily filled path caches, one for each of the two PCK directories.
        /// </summary>
        private Dictionary<string, string> _pckNameToPath = new Dictionary<string, string>();
        private Dictionary<string, string> _innerPckNameToPath = new Dictionary<string, string>();
        /// <summary>
        /// Null when no OBB path was given, and empty when the path does not exist. Otherwise it
        /// maps a PCK name without extension to its byte offset inside the OBB.
        /// </summary>
        private Dictionary<string, int> _pckNameToOffsetInObb;
        /// <summary>
        /// Registry of bundle infos keyed by file in PCK. A new info is added only after its bundle
        /// loads, and it is removed once it has no referenced objects and no bundle depends on it.
        /// </summary>
        private Dictionary<string, AssetBundleInfo> _fileInPckToInfo = new Dictionary<string, AssetBundleInfo>();
        /// <summary>
        /// Files in PCK under work. A coroutine polls once per frame until its file is absent and
        /// then adds it. Synchronous methods never wait; they report the file as locked instead.
        /// </summary>
        private HashSet<string> _filesInPckLocked = new HashSet<string>();

        /// <summary>
        /// The unload mode defaults to Early, in which a bundle is unloaded as soon as an object
        /// has been read from it.
        /// </summary>
        public AssetBundleLoader(MonoBehaviour mb, AssetBundleUnloadMode assetBundleUnloadMode = AssetBundleUnloadMode.Early)
        {
            _mb = mb;
            _assetBundleUnloadMode = assetBundleUnloadMode;
        }

        /// <summary>
        /// Returns false when the manifest object could not be loaded. ParseObbFile must run first,
        /// because the manifest bundle is located through GetAssetBundleFileAndOffset, which reads
        /// the OBB table.
        /// </summary>
        public bool Init(string pckDir, string innerPckDir, string obbFile)
        {
            _pckDir = pckDir;
            _innerPckDir = innerPckDir;
            _obbFile = obbFile;
            ParseObbFile();
            // _manifest is still null here, so the manifest bundle is loaded without any
            // dependency resolution.
            _manifest = (AssetBundleManifest) _LoadAssetObject(AssetBundleLoadUtility.manifestInPck,
                typeof(AssetBundleManifest).Name, typeof(AssetBundleManifest), AssetBundleUnloadMode.Early).obj;
            if (_manifest == null)
                return false;
            return true;
        }

        public LoadAssetObjAsyncRequest LoadAssetObjectAsync<T>(string assetName) where T : UnityEngine.Object
        {
            return LoadAssetObjectAsync(assetName, typeof(T));
        }

        /// <summary>
        /// When AFileWrapper.exp_af_IsFileExist reports false, the request returns already done
        /// with a null obj and no failure list. Otherwise the coroutine sets obj and isDone later.
        /// The request can be yielded, because AsyncRequest is a CustomYieldInstruction.
        /// </summary>
        public LoadAssetObjAsyncRequest LoadAssetObjectAsync(string assetName, Type type)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            var req = new LoadAssetObjAsyncRequest();
            if (AFileWrapper.exp_af_IsFileExist(fileInPck))
                _mb.StartCoroutine(_LoadAssetObjectCoroutine(fileInPck, assetName, type, _assetBundleUnloadMode, req));
            else
                req.isDone = true;
            return req;
        }

        /// <summary>
        /// obj must be an object returned by an earlier load of the same asset name, because its
        /// count is looked up in that bundle's info.
        /// </summary>
        public UnloadAssetObjAsyncRequest UnloadAssetObjectAsync(string assetName, UnityEngine.Object obj)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            var req = new UnloadAssetObjAsyncRequest();
            _mb.StartCoroutine(_UnloadAssetObjectCoroutine(fileInPck, obj, req));
            return req;
        }

        public LoadAssetObjRequest LoadAssetObject<T>(string assetName) where T : UnityEngine.Object
        {
            return LoadAssetObject(assetName, typeof(T));
        }

        /// <summary>
        /// Returns an empty request when the file does not exist. A locked bundle is reported in
        /// filesInPckLocked instead of being waited for.
        /// </summary>
        public LoadAssetObjRequest LoadAssetObject(string assetName, Type type)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            return AFileWrapper.exp_af_IsFileExist(fileInPck) ? _LoadAssetObject(fileInPck, assetName, type, _assetBundleUnloadMode) : new LoadAssetObjRequest();
        }

        public UnloadAssetObjRequest UnloadAssetObject(string assetName, UnityEngine.Object obj)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            return _UnloadAssetObject(fileInPck, obj);
        }

        /// <summary>
        /// Unlike asset loads, this does not check whether the file exists first. A missing or
        /// failed bundle shows up in filesInPckFail.
        /// </summary>
        public LoadSceneAssetBundleAsyncRequest LoadSceneAssetBundleAsync(string assetName)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            var req = new LoadSceneAssetBundleAsyncRequest();
            _mb.StartCoroutine(_LoadSceneAssetBundleCoroutine(fileInPck, _assetBundleUnloadMode, req));
            return req;
        }

        public UnloadSceneAssetBundleAsyncRequest UnloadSceneAssetBundleAsync(string assetName)
        {
            assetName = AssetBundleLoadUtility.NormalizePath(assetName);
            var fileInPck = _AssetNameToFileInPck(assetName);
            var req = new UnloadSceneAssetBundleAsyncRequest();
            _mb.StartCoroutine(_UnloadSceneAssetBundleCoroutine(fileInPck, _assetBundleUnloadMode, req));
            return req;
        }

        /// <summary>
        /// Holds the lock on the root file for the whole call, including the load of the bundle and
        /// its dependencies, and releases it on every exit path.
        /// </summary>
        private IEnumerator _LoadAssetObjectCoroutine(string fileInPck, string assetName, Type type, AssetBundleUnloadMode unloadMode, LoadAssetObjAsyncRequest req)
        {
            while (_filesInPckLocked.Contains(fileInPck))
                yield return null;
            _filesInPckLocked.Add(fileInPck);

            UnityEngine.Object obj = null;
            var info = _GetAssetBundleInfo(fileInPck);
            // A bundle load is needed when there is no info, or when the bundle was already
            // unloaded (as Early does) and this asset name is not cached. If the bundle is gone
            // but the name is cached, obj is taken from the cache and no load happens. An existing
            // info is passed on so the load fills it in rather than creating a second one.
            if (null == info || (null == info.assetBundle && (null == info.assetNameToObj || !info.assetNameToObj.TryGetValue(assetName, out obj))))
            {
                var relativeFile = _FileInPckToRelativeFile(fileInPck, false);
                var r = new LoadAssetBundleAsyncResult();
                // isRoot is true, so the root bundle is not fully loaded. Only the requested asset
                // is read from it below.
                _mb.StartCoroutine(_LoadAssetBundleRecursiveCoroutine(fileInPck, relativeFile, true, unloadMode, info, r));
                while (!r.isDone)
                    yield return null;

                info = r.assetBundleInfo;
                req.filesInPckFail = r.filesInPckFail;
            }

            // A null info means the bundle failed to load. The failures have already been copied
            // into req.filesInPckFail.
            if (null == info)
            {
                req.isDone = true;
                _filesInPckLocked.Remove(fileInPck);
                yield break;
            }

            var add = false;
            // add marks an object freshly read from the bundle. Only such objects go into the name
            // cache, whose Add throws on a name already present, so a kept bundle is read only for
            // a name not cached yet.
            if (null == obj && null != info.assetBundle && (null == info.assetNameToObj || !info.assetNameToObj.TryGetValue(assetName, out obj)))
            {
                // In Early mode, once the object is read, the root bundle is unloaded with
                // Unload(false), which keeps loaded objects. Its dependencies are then released,
                // but the root info stays registered because checkToRemoveInfo is false.
                var abReq = info.assetBundle.LoadAssetAsync(assetName, type);
                while (!abReq.isDone)
                    yield return null;

                obj = abReq.asset;
                add = true;
                if (unloadMode == AssetBundleUnloadMode.Early)
                    _CheckToUnloadAssetBundlesEarlyRecursive(info, false);
            }

            if (null == obj)
            {
                req.isDone = true;
                _filesInPckLocked.Remove(fileInPck);
                Debug.LogWarningFormat("Failed to load asset {0} of type {1} from asset bundle {2}", assetName, type.Name, fileInPck);
                yield break;
            }

            if (add)
            {
                if (null == info.assetNameToObj)
                    info.assetNameToObj = new Dictionary<string, UnityEngine.Object>();
                // The name cache lets later loads return this object even after the bundle itself
                // has been unloaded.
                info.assetNameToObj.Add(assetName, obj);
            }

            // Counts each load of the same object. Two loads of one sprite give a count of 2, and
            // each unload lowers it by one.
            if (null == info.objToReferenceCount)
                info.objToReferenceCount = new Dictionary<UnityEngine.Object, int>();
            if (info.objToReferenceCount.ContainsKey(obj))
                ++info.objToReferenceCount[obj];
            else
                info.objToReferenceCount.Add(obj, 1);

            req.obj = obj;
            req.isDone = true;
            _filesInPckLocked.Remove(fileInPck);
        }

        private IEnumerator _UnloadAssetObjectCoroutine(string fileInPck, UnityEngine.Object obj, UnloadAssetObjAsyncRequest req)
        {
            while (_filesInPckLocked.Contains(fileInPck))
                yield return null;
            _filesInPckLocked.Add(fileInPck);

            var info = _GetAssetBundleInfo(fileInPck);
            // Example: a count of 2 drops to 1 and is stored back. A count of 1 drops to 0, and
            // the entry is removed. The dictionary becomes null once it is empty, which is the
            // test the removal methods use.
            var refCount = info.objToReferenceCount[obj];
            if (--refCount == 0)
            {
                info.objToReferenceCount.Remove(obj);
                if (0 == info.objToReferenceCount.Count)
                    info.objToReferenceCount = null;
            }
            else
                info.objToReferenceCount[obj] = refCount;
            // Tries to remove this info and, through it, any dependencies that nothing else uses.
            // Removal stops at once if other objects or bundles still hold the info.
            var r = new AsyncResult();
            _mb.StartCoroutine(_CheckToRemoveAssetBundleInfosRecursiveCoroutine(info, r));
            while (!r.isDone)
                yield return null;

            req.isDone = true;
            _filesInPckLocked.Remove(fileInPck);
        }

        /// <summary>
        /// Synchronous twin of _LoadAssetObjectCoroutine. It takes no lock of its own and returns
        /// an empty request listing the file if a coroutine currently holds it.
        /// </summary>
        private LoadAssetObjRequest _LoadAssetObject(string fileInPck, string assetName, Type type, AssetBundleUnloadMode unloadMode)
        {
            var req = new LoadAssetObjRequest();
            if (_filesInPckLocked.Contains(fileInPck))
            {
                if (null == req.filesInPckLocked)
                    req.filesInPckLocked = new List<string>();
                req.filesInPckLocked.Add(fileInPck);
                Debug.LogWarningFormat("Failed to access locked asset bundle {0}", fileInPck);
                return req;
            }

            UnityEngine.Object obj = null;
            var info = _GetAssetBundleInfo(fileInPck);
            if (null == info || (null == info.assetBundle && (null == info.assetNameToObj || !info.assetNameToObj.TryGetValue(assetName, out obj))))
            {
                var relativeFile = _FileInPckToRelativeFile(fileInPck, false);
                var r = new LoadAssetBundleResult();
                // Locked dependencies met during the load are skipped, left unbound and reported
                // through filesInPckLocked.
                _LoadAssetBundleRecursive(fileInPck, relativeFile, true, unloadMode, info, r);
                info = r.assetBundleInfo;
                req.filesInPckFail = r.filesInPckFail;
                req.filesInPckLocked = r.filesInPckLocked;
            }

            if (null == info)
                return req;

            var add = false;
            if (null == obj && null != info.assetBundle && (null == info.assetNameToObj || !info.assetNameToObj.TryGetValue(assetName, out obj)))
            {
                obj = info.assetBundle.LoadAsset(assetName, type);
                add = true;
                if (unloadMode == AssetBundleUnloadMode.Early)
                    _CheckToUnloadAssetBundlesEarlyRecursive(info, false);
            }

            if (null == obj)
            {
                Debug.LogWarningFormat("Failed to load asset {0} of type {1} from asset bundle {2}", assetName, type.Name, fileInPck);
                return req;
            }

            if (add)
            {
                if (null == info.assetNameToObj)
                    info.assetNameToObj = new Dictionary<string, UnityEngine.Object>();
                info.assetNameToObj.Add(assetName, obj);
            }

            if (null == info.objToReferenceCount)
                info.objToReferenceCount = new Dictionary<UnityEngine.Object, int>();
            if (info.objToReferenceCount.ContainsKey(obj))
                ++info.objToReferenceCount[obj];
            else
                info.objToReferenceCount.Add(obj, 1);
            req.obj = obj;

            return req;
        }

        /// <summary>
        /// Synchronous twin of _UnloadAssetObjectCoroutine. It refuses, with the file listed as
        /// locked, rather than waiting for a coroutine that holds the bundle.
        /// </summary>
        private UnloadAssetObjRequest _UnloadAssetObject(string fileInPck, UnityEngine.Object obj)
        {
            var req = new UnloadAssetObjRequest();
            if (_filesInPckLocked.Contains(fileInPck))
            {
                if (null == req.filesInPckLocked)
                    req.filesInPckLocked = new List<string>();
                req.filesInPckLocked.Add(fileInPck);
                Debug.LogWarningFormat("Failed to access locked asset bundle {0}", fileInPck);
                return req;
            }

            var info = _GetAssetBundleInfo(fileInPck);
            var refCount = info.objToReferenceCount[obj];
            if (--refCount == 0)
            {
                info.objToReferenceCount.Remove(obj);
                if (0 == info.objToReferenceCount.Count)
                    info.objToReferenceCount = null;
            }
            else
                info.objToReferenceCount[obj] = refCount;
            // Returns the first locked dependency met during removal. Removal stops there, and
            // that dependency and any others still unvisited stay bound.
            var lockedFileInPck = _CheckToRemoveAssetBundleInfosRecursive(info);
            if (null != lockedFileInPck)
            {
                if (null == req.filesInPckLocked)
                    req.filesInPckLocked = new List<string>();
                req.filesInPckLocked.Add(lockedFileInPck);
            }
            return req;
        }

        /// <summary>
        /// Starts reading the bundle first, so the file load runs while its dependencies are
        /// resolved. Each dependency is locked, then either bound at once if its bundle is loaded,
        /// or loaded by a child coroutine and bound when that finishes. Every dependency's failures
        /// are merged into result.
        /// </summary>
        private IEnumerator _LoadAssetBundleRecursiveCoroutine(string fileInPck, string relativeFile, bool isRoot, AssetBundleUnloadMode unloadMode, AssetBundleInfo infoIn, LoadAssetBundleAsyncResult result)
        {
            var file = string.Empty;
            var offset = 0;
            if (!GetAssetBundleFileAndOffset(fileInPck, ref file, ref offset))
            {
                if (null == result.filesInPckFail)
                    result.filesInPckFail = new List<string>();
                result.filesInPckFail.Add(fileInPck);
                result.isDone = true;
                yield break;
            }

            var abCreateReq = AssetBundle.LoadFromFileAsync(file, 0, (ulong)offset);
            var info = infoIn ?? new AssetBundleInfo();
            info.fileInPck = fileInPck;
            if (null != _manifest)
            {
                var relativeFilesDependOn = _manifest.GetDirectDependencies(relativeFile);
                // With no dependencies both arrays stay null. The loop below never indexes them,
                // because Length is 0, and the first pass ends it.
                var filesInPckDependOn = 0 == relativeFilesDependOn.Length ? null : new string[relativeFilesDependOn.Length];
                var results = 0 == relativeFilesDependOn.Length ? null : new LoadAssetBundleAsyncResult[relativeFilesDependOn.Length];
                // Each pass visits every dependency. A relative name set to null marks it as
                // started, and a null results slot marks it as finished. The loop repeats each
                // frame until a pass meets no locked dependency and no running child. Example:
                // with dependencies A and B, where A is locked elsewhere, the first pass starts B
                // and keeps polling until A is free and both children are done.
                while (true)
                {
                    var isDone = true;
                    for (var i = 0; i < relativeFilesDependOn.Length; ++i)
                    {
                        if (null != relativeFilesDependOn[i])
                        {
                            // The file in PCK is computed once and kept across passes, because the
                            // relative name is cleared after it starts.
                            if (null == filesInPckDependOn[i])
                                filesInPckDependOn[i] = _RelativeFileToFileInPck(relativeFilesDependOn[i]);
                            if (_filesInPckLocked.Contains(filesInPckDependOn[i]))
                            {
                                isDone = false;
                                continue;
                            }
                            // The lock stays held while the child coroutine loads this dependency,
                            // and is released only when its result is collected.
                            _filesInPckLocked.Add(filesInPckDependOn[i]);
                            var infoDependOn = _GetAssetBundleInfo(filesInPckDependOn[i]);
                            if (null == infoDependOn || null == infoDependOn.assetBundle)
                            {
                                results[i] = new LoadAssetBundleAsyncResult();
                                _mb.StartCoroutine(_LoadAssetBundleRecursiveCoroutine(filesInPckDependOn[i], relativeFilesDependOn[i], false, unloadMode, infoDependOn, results[i]));
                            }
                            else
                            {
                                _BindInfos(info, infoDependOn);
                                _filesInPckLocked.Remove(filesInPckDependOn[i]);
                            }
                            relativeFilesDependOn[i] = null;
                        }
                        if (null != results[i])
                        {
                            if (!results[i].isDone)
                                isDone = false;
                            else
                            {
                                var infoDependOn = results[i].assetBundleInfo;
                                // Failure lists from children are merged into this result, so the
                                // root request lists failures from the whole tree.
                                if (null != results[i].filesInPckFail)
                                {
                                    if (null == result.filesInPckFail)
                                        result.filesInPckFail = results[i].filesInPckFail;
                                    else
                                        result.filesInPckFail.AddRange(results[i].filesInPckFail);
                                }
                                if (null != infoDependOn)
                                    _BindInfos(info, infoDependOn);
                                _filesInPckLocked.Remove(filesInPckDependOn[i]);
                                results[i] = null;
                            }
                        }
                    }

                    if (isDone)
                        break;
                    yield return null;
                }
            }

            while (!abCreateReq.isDone)
                yield return null;
            if (null == abCreateReq.assetBundle)
            {
                if (null == result.filesInPckFail)
                    result.filesInPckFail = new List<string>();
                result.filesInPckFail.Add(fileInPck);
                // A new info is never registered, so the dependencies bound to it are released here.
                if (null == infoIn)
                {
                    var r = new AsyncResult();
                    _mb.StartCoroutine(_CheckToRemoveAssetBundleInfosRecursiveCoroutine(info, r));
                    while (!r.isDone)
                        yield return null;
                }
                result.isDone = true;
                Debug.LogWarningFormat("Failed to load asset bundle {0}", fileInPck);
                yield break;
            }
            info.assetBundle = abCreateReq.assetBundle;
            // In Early mode, a dependency that is not the root has all its assets loaded. This
            // happens before the root's early unload later releases it with Unload(false).
            if (!isRoot && unloadMode == AssetBundleUnloadMode.Early && null != info.assetBundle)
            {
                var abReq = info.assetBundle.LoadAllAssetsAsync();
                while (!abReq.isDone)
                    yield return null;
            }
            // An info passed in is already registered. Only a newly created one is added, since
            // Dictionary.Add throws on a key that is already present.
            if (null == infoIn)
                _fileInPckToInfo.Add(fileInPck, info);
            result.assetBundleInfo = info;
            result.isDone = true;
        }

        /// <summary>
        /// Depth-first synchronous load that shares one result object across the whole recursion.
        /// Each nested call overwrites result.assetBundleInfo, which is why it is read right after
        /// that call. This call sets it to its own info at the end. Unlike the coroutine, the
        /// bundle is loaded before its dependencies.
        /// </summary>
        private void _LoadAssetBundleRecursive(string fileInPck, string relativeFile, bool isRoot, AssetBundleUnloadMode unloadMode, AssetBundleInfo infoIn, LoadAssetBundleResult result)
        {
            var file = string.Empty;
            var offset = 0;
            if (!GetAssetBundleFileAndOffset(fileInPck, ref file, ref offset))
            {
                if (null == result.filesInPckFail)
                    result.filesInPckFail = new List<string>();
                result.filesInPckFail.Add(fileInPck);
                return;
            }

            // Reads the bundle starting at the byte offset inside the PCK or OBB file, with a CRC
            // argument of 0.
            var ab = AssetBundle.LoadFromFile(file, 0, (ulong)offset);
            if (null == ab)
            {
                if (null == result.filesInPckFail)
                    result.filesInPckFail = new List<string>();
                result.filesInPckFail.Add(fileInPck);
                Debug.LogWarningFormat("Failed to load asset bundle {0}", fileInPck);
                return;
            }
            var info = infoIn ?? new AssetBundleInfo();
            info.fileInPck = fileInPck;
            info.assetBundle = ab;
            if (null != _manifest)
            {
                var relativeFilesDependOn = _manifest.GetDirectDependencies(relativeFile);
                for (var i = 0; i < relativeFilesDependOn.Length; ++i)
                {
                    var fileInPckDependOn = _RelativeFileToFileInPck(relativeFilesDependOn[i]);
                    // A locked dependency is not waited for. It is recorded and left unbound, so
                    // this bundle's info does not reference it.
                    if (_filesInPckLocked.Contains(fileInPckDependOn))
                    {
                        if (null == result.filesInPckLocked)
                            result.filesInPckLocked = new List<string>();
                        result.filesInPckLocked.Add(fileInPckDependOn);
                        Debug.LogWarningFormat("Failed to access locked asset bundle {0}", fileInPckDependOn);
                    }
                    else
                    {
                        var infoDependOn = _GetAssetBundleInfo(fileInPckDependOn);
                        if (null == infoDependOn || null == infoDependOn.assetBundle)
                        {
                            _LoadAssetBundleRecursive(fileInPckDependOn, relativeFilesDependOn[i], false, unloadMode, infoDependOn, result);
                            infoDependOn = result.assetBundleInfo;
                        }
                        if (null != infoDependOn)
                            _BindInfos(info, infoDependOn);
                    }
                }
            }
            if (!isRoot && unloadMode == AssetBundleUnloadMode.Early && null != info.assetBundle)
                info.assetBundle.LoadAllAssets();
            if (null == infoIn)
                _fileInPckToInfo.Add(fileInPck, info);
            result.assetBundleInfo = info;
        }

        /// <summary>
        /// Loads a scene bundle only when it has no info yet. An info that already exists is left
        /// as it is, so repeated calls do not load it again.
        /// </summary>
        private IEnumerator _LoadSceneAssetBundleCoroutine(string fileInPck, AssetBundleUnloadMode unloadMode, LoadSceneAssetBundleAsyncRequest req)
        {
            while (_filesInPckLocked.Contains(fileInPck))
                yield return null;
            _filesInPckLocked.Add(fileInPck);

            var info = _GetAssetBundleInfo(fileInPck);
            if (null == info)
            {
                // isScene is true, so only the scene form of the relative name is tried.
                var relativeFile = _FileInPckToRelativeFile(fileInPck, true);
                var r = new LoadAssetBundleAsyncResult();
                _mb.StartCoroutine(_LoadAssetBundleRecursiveCoroutine(fileInPck, relativeFile, true, unloadMode, info, r));
                while (!r.isDone)
                    yield return null;

                info = r.assetBundleInfo;
                req.filesInPckFail = r.filesInPckFail;
            }

            req.isDone = true;
            _filesInPckLocked.Remove(fileInPck);
        }

        private IEnumerator _UnloadSceneAssetBundleCoroutine(string fileInPck, AssetBundleUnloadMode unloadMode, UnloadSceneAssetBundleAsyncRequest req)
        {
            while (_filesInPckLocked.Contains(fileInPck))
                yield return null;
            _filesInPckLocked.Add(fileInPck);

            var info = _GetAssetBundleInfo(fileInPck);
            // A scene that failed to load, or was never loaded or already unloaded, has no info.
            if (null == info)
            {
                req.isDone = true;
                _filesInPckLocked.Remove(fileInPck);
                yield break;
            }
            // In Early mode the bundle is unloaded with Unload(false). Its info is removed only if
            // no object counts remain, and its dependencies are released. In the other mode, full
            // removal runs, which stops if objects or other bundles still use it.
            if (unloadMode == AssetBundleUnloadMode.Early)
                _CheckToUnloadAssetBundlesEarlyRecursive(info, true);
            else
            {
                var r = new AsyncResult();
                _mb.StartCoroutine(_CheckToRemoveAssetBundleInfosRecursiveCoroutine(info, r));
                while (!r.isDone)
                    yield return null;
            }

            req.isDone = true;
            _filesInPckLocked.Remove(fileInPck);
        }

        /// <summary>
        /// Returns null when the file has no registered info.
        /// </summary>
        private AssetBundleInfo _GetAssetBundleInfo(string fileInPck)
        {
            AssetBundleInfo assetBundleInfo;
            return _fileInPckToInfo.TryGetValue(fileInPck, out assetBundleInfo) ? assetBundleInfo : null;
        }

        /// <summary>
        /// Stops at any bundle that others still depend on. Otherwise it unloads with
        /// Unload(false), optionally unregisters the info when it has no counted objects, and walks
        /// down the dependencies. The foreach takes one element and breaks, because _UnbindInfos
        /// changes the set. The while loop restarts until _UnbindInfos nulls the emptied set. Each
        /// dependency is unbound first, so it only unloads once no other bundle depends on it.
        /// </summary>
        private void _CheckToUnloadAssetBundlesEarlyRecursive(AssetBundleInfo info, bool checkToRemoveInfo)
        {
            if (null != info.infosSupplyTo)
                return;
            info.assetBundle.Unload(false);
            info.assetBundle = null;
            if (checkToRemoveInfo && null == info.objToReferenceCount)
                _fileInPckToInfo.Remove(info.fileInPck);
            while (null != info.infosDependOn)
            {
                foreach (var infoDependOn in info.infosDependOn)
                {
                    _UnbindInfos(info, infoDependOn);
                    _CheckToUnloadAssetBundlesEarlyRecursive(infoDependOn, true);
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing while objects are counted or other bundles depend on this info. Otherwise
        /// it unregisters it and calls Unload(true), which also destroys objects loaded from it. It
        /// then locks, unbinds and recursively removes each dependency, waiting for that
        /// dependency's lock first.
        /// </summary>
        private IEnumerator _CheckToRemoveAssetBundleInfosRecursiveCoroutine(AssetBundleInfo info, AsyncResult result)
        {
            if (null != info.objToReferenceCount || null != info.infosSupplyTo)
            {
                result.isDone = true;
                yield break;
            }
            _fileInPckToInfo.Remove(info.fileInPck);
            if (null != info.assetBundle)
            {
                info.assetBundle.Unload(true);
                info.assetBundle = null;
            }
            while (null != info.infosDependOn)
            {
                // The foreach exits after one element because the set is changed inside it. The
                // while loop picks the next one until the set becomes null.
                foreach (var infoDependOn in info.infosDependOn)
                {
                    while (_filesInPckLocked.Contains(infoDependOn.fileInPck))
                        yield return null;
                    _filesInPckLocked.Add(infoDependOn.fileInPck);
                    _UnbindInfos(info, infoDependOn);
                    var r = new AsyncResult();
                    _mb.StartCoroutine(_CheckToRemoveAssetBundleInfosRecursiveCoroutine(infoDependOn, r));
                    while (!r.isDone)
                        yield return null;
                    _filesInPckLocked.Remove(infoDependOn.fileInPck);
                    break;
                }
            }
            result.isDone = true;
        }

        /// <summary>
        /// Synchronous twin of the removal coroutine. Instead of waiting on a locked dependency it
        /// returns that dependency's file, leaving this info already removed but still bound to it
        /// and to any dependencies not yet visited.
        /// </summary>
        private string _CheckToRemoveAssetBundleInfosRecursive(AssetBundleInfo info)
        {
            if (null != info.objToReferenceCount || null != info.infosSupplyTo)
                return null;
            _fileInPckToInfo.Remove(info.fileInPck);
            if (null != info.assetBundle)
            {
                info.assetBundle.Unload(true);
                info.assetBundle = null;
            }
            while (null != info.infosDependOn)
            {
                foreach (var infoDependOn in info.infosDependOn)
                {
                    if (_filesInPckLocked.Contains(infoDependOn.fileInPck))
                    {
                        Debug.LogWarningFormat("Failed to access locked asset bundle {0}", infoDependOn.fileInPck);
                        return infoDependOn.fileInPck;
                    }
                    _UnbindInfos(info, infoDependOn);
                    var fileLocked = _CheckToRemoveAssetBundleInfosRecursive(infoDependOn);
                    if (null != fileLocked)
                        return fileLocked;
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Records the link in both directions. HashSet makes binding the same pair twice have no
        /// effect.
        /// </summary>
        private void _BindInfos(AssetBundleInfo info, AssetBundleInfo infoDependOn)
        {
            if (null == info.infosDependOn)
                info.infosDependOn = new HashSet<AssetBundleInfo>();
            if (null == infoDependOn.infosSupplyTo)
                infoDependOn.infosSupplyTo = new HashSet<AssetBundleInfo>();
            info.infosDependOn.Add(infoDependOn);
            infoDependOn.infosSupplyTo.Add(info);
        }

        /// <summary>
        /// Empty sets are replaced by null, because the unload and removal code tests for null
        /// rather than Count to decide whether an info is unused.
        /// </summary>
        private void _UnbindInfos(AssetBundleInfo info, AssetBundleInfo infoDependOn)
        {
            info.infosDependOn.Remove(infoDependOn);
            infoDependOn.infosSupplyTo.Remove(info);
            if (0 == info.infosDependOn.Count)
                info.infosDependOn = null;
            if (0 == infoDependOn.infosSupplyTo.Count)
                infoDependOn.infosSupplyTo = null;
        }

        /// <summary>
        /// For non-scene bundles, the non-scene form is tried first and then the scene form. A
        /// candidate is accepted when the manifest has a valid hash for it, or when there is no
        /// manifest. An empty string is returned when neither candidate matches.
        /// </summary>
        private string _FileInPckToRelativeFile(string fileInPck, bool isScene)
        {
            var relativeFile = string.Empty;
            if (!isScene)
            {
                relativeFile = AssetBundleLoadUtility.FileInPckToRelativeFile(fileInPck, false);
                if (null == _manifest || _manifest.GetAssetBundleHash(relativeFile).isValid)
                    return relativeFile;
            }
            relativeFile = AssetBundleLoadUtility.FileInPckToRelativeFile(fileInPck, true);
            if (null == _manifest || _manifest.GetAssetBundleHash(relativeFile).isValid)
                return relativeFile;
            Debug.LogWarningFormat("Failed to transfer file in PCK to relative file {0}", fileInPck);
            return string.Empty;
        }

        /// <summary>
        /// An empty string signals failure and is logged. It is still returned to the caller.
        /// </summary>
        private string _RelativeFileToFileInPck(string relativePath)
        {
            var fileInPck = AssetBundleLoadUtility.RelativeFileToFileInPck(relativePath);
            if (string.Empty == fileInPck)
                Debug.LogWarningFormat("Failed to transfer relative file to file in PCK {0}", relativePath);
            return fileInPck;
        }

        private string _AssetNameToFileInPck(string assetName)
        {
            var fileInPck = AssetBundleLoadUtility.AssetNameToFileInPck(assetName);
            if (string.Empty == fileInPck)
                Debug.LogWarningFormat("Failed to transfer asset name to file in PCK {0}", assetName);
            return fileInPck;
        }

        /// <summary>
        /// Builds the path once per PCK name and directory, then reuses it. Example: directory
        /// "data" and name "ui" give "data/ui.pck".
        /// </summary>
        private string _GetPckPath(string pckName, bool isInner)
        {
            var pckNameToPath = isInner ? _innerPckNameToPath : _pckNameToPath;
            var pckDir = isInner ? _innerPckDir : _pckDir;
            string path;
            if (!pckNameToPath.TryGetValue(pckName, out path))
            {
                path = string.Format("{0}/{1}.pck", pckDir, pckName);
                pckNameToPath.Add(pckName, path);
            }
            return path;
        }

        /// <summary>
        /// Reads the OBB entry table. It skips 4 bytes and reads a big-endian entry count. Each
        /// entry is a 1024-byte zero-terminated name followed by a big-endian 4-byte offset and a
        /// 4-byte size. Entries whose name has no zero byte, or does not end in ".pck", are skipped
        /// by seeking past those 8 bytes. A later entry with the same PCK name overwrites an
        /// earlier one.
        /// </summary>
        private void ParseObbFile()
        {
            if (string.IsNullOrEmpty(_obbFile))
                return;

            _pckNameToOffsetInObb = new Dictionary<string, int>();
            if (!File.Exists(_obbFile))
                return;

            const int fileNameSize = 1024;
            using (var fs = File.OpenRead(_obbFile))
            {
                var name = new byte[fileNameSize];
                var bytes = new byte[4];
                fs.Seek(4, SeekOrigin.Begin);
                fs.Read(bytes, 0, bytes.Length);
                // NetworkToHostOrder converts the big-endian value read from the file into host
                // byte order.
                var entryCount = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0));
                for (var i = 0; i < entryCount; ++i)
                {
                    fs.Read(name, 0, name.Length);
                    var j = 0;
                    for (; j < name.Length; ++j)
                    {
                        if (name[j] == 0)
                            break;
                    }
                    if (j == name.Length)
                    {
                        fs.Seek(8/*offset+size*/, SeekOrigin.Current);
                        continue;
                    }
                    var fileName = AssetBundleLoadUtility.NormalizePath(Encoding.UTF8.GetString(name, 0, j));
                    if (!AssetBundleLoadUtility.CustomEndsWith(fileName, ".pck"))
                    {
                        fs.Seek(8/*offset+size*/, SeekOrigin.Current);
                        continue;
                    }
                    // The key is the file name without its directory or extension, which matches
                    // the name GetPckName is looked up with.
                    var pckName = Path.GetFileNameWithoutExtension(fileName);
                    fs.Read(bytes, 0, bytes.Length);
                    var offset = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0));
                    fs.Seek(4/*size*/, SeekOrigin.Current);
                    _pckNameToOffsetInObb[pckName] = offset;
                }
            }
        }

        /// <summary>
        /// Returns false, and leaves file and offset unchanged, when the file offset is negative or
        /// when its PCK has no OBB entry.
        /// </summary>
        private bool GetAssetBundleFileAndOffset(string fileInPck, ref string file, ref int offset)
        {
            int fileType;
            var fileOffset = AFileWrapper.exp_af_GetFileOffset(fileInPck, null, 0, out fileType);
            if (fileOffset < 0)
            {
                Debug.LogWarningFormat("Failed to get file offset {0}", fileInPck);
                return false;
            }

            var pckName = AssetBundleLoadUtility.GetPckName(fileInPck);
            // A file type of 1 selects the OBB when an offset table exists, and the inner PCK
            // directory otherwise. Any other type uses the outer directory. Example: an OBB entry
            // at 1000 and a file offset of 200 give a read offset of 1200 in the OBB.
            if (1 == fileType && null != _pckNameToOffsetInObb)
            {
                int entryOffset;
                if (!_pckNameToOffsetInObb.TryGetValue(pckName, out entryOffset))
                {
                    Debug.LogWarningFormat("Failed to get OBB file entry for PCK {0}", pckName);
                    return false;
                }
                file = _obbFile;
                offset = entryOffset + fileOffset;
            }
            else
            {
                file = _GetPckPath(pckName, 1 == fileType);
                offset = fileOffset;
            }
            return true;
        }
    }

    /// <summary>
    /// Result of an asynchronous asset load. obj stays null on failure, and filesInPckFail lists
    /// the bundles in the tree that failed.
    /// </summary>
    public class LoadAssetObjAsyncRequest : AsyncRequest
    {
        public UnityEngine.Object obj;
        public List<string> filesInPckFail;
    }

    public class UnloadAssetObjAsyncRequest : AsyncRequest
    {
    }

    /// <summary>
    /// Result of a synchronous load. filesInPckLocked lists bundles that were skipped because a
    /// coroutine held them.
    /// </summary>
    public class LoadAssetObjRequest
    {
        public UnityEngine.Object obj;
        public List<string> filesInPckFail;
        public List<string> filesInPckLocked;
    }

    public class UnloadAssetObjRequest
    {
        public List<string> filesInPckLocked;
    }

    public class LoadSceneAssetBundleAsyncRequest : AsyncRequest
    {
        public List<string> filesInPckFail;
    }

    public class UnloadSceneAssetBundleAsyncRequest : AsyncRequest
    {
    }

    /// <summary>
    /// Can be yielded from a coroutine. keepWaiting stays true until isDone is set.
    /// </summary>
    public class AsyncRequest : CustomYieldInstruction
    {
        public bool isDone;
        public override bool keepWaiting { get { return !isDone; } }
    }

    /// <summary>
    /// Filled in by the asynchronous bundle load. assetBundleInfo stays null when the bundle itself
    /// failed to load.
    /// </summary>
    class LoadAssetBundleAsyncResult : AsyncResult
    {
        public AssetBundleInfo assetBundleInfo;
        public List<string> filesInPckFail;
    }
}
