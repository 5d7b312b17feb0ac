/*
 * Loads animation-event data from a packaged data pool into one static pool, and turns a clip's
 * stored entries into Unity AnimationEvent arrays. LoadData must run first: it releases any
 * earlier pool before opening the package. TryGetAnimEventByName then reads the first element of
 * the "animevent" variable, follows the member named after the clip to its "anim" array, and
 * copies each entry's "func", "param" and "time" fields. When isDebug is set, loading also logs
 * the top-level members and the first element's id.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataAnimEvent {
    public static bool isDebug = false;

    private static DataPool dataPool = null;

    public DataAnimEvent() {

    }

    public static bool LoadData() {
        // Reloading releases the earlier native pool first, so calling LoadData twice does not
        // keep two pools open.
        if (dataPool != null) {
            dataPool.Release();
            dataPool = null;
        }
        dataPool = new DataPool();
        dataPool.LoadFromPackage("DataPool\\anim.dpc", DataPool.DataPoolLoad.ReadOnly);    
        if (isDebug) {
            // Debug-only check: lists the members of "animevent" and reads "id" from its first
            // element.
            DataPoolVariable var = dataPool.Query("animevent");
            if (var.IsValid()) {
                DataPoolIterator it = var.begin();
                DataPoolIterator it_e = var.end();
                EnumMember(it, it_e);

                // Index 0 selects the first element; every clip lookup in TryGetAnimEventByName
                // goes through this same element.
                DataPoolVariable idDynArray = var[0];
                if (!idDynArray.IsValid())
                {
                    UnityEngine.Debug.LogError("Animation Event Datapool Error");
                }

                DataPoolVariable idDynArrayVar = idDynArray["id"];
                int id = idDynArrayVar.ToInterger();
                Debug.Log("ID = " + id);
            }
        }
         return true;
    }

    /// <summary>
    /// 尝试获取动画回调数据
    /// </summary>
    public static AnimationEvent[] TryGetAnimEventByName(string animclipName) {
        // Returns null if LoadData has never run.
        if (dataPool == null) {
            return null;
        }

        List<AnimationEvent> animationEvents = new List<AnimationEvent>();//AnimationEvent 数据

        DataPoolVariable varIDS = dataPool.Query("animevent")[0];
        if (varIDS.IsValid())
        {
            // The clip name is used as a member name of the first "animevent" element. A clip with
            // no entry yields an invalid variable and a null result.
            DataPoolVariable var = varIDS[animclipName]["anim"];
            if (!var.IsValid())
            {
                return null;
            }

            // Invalid entries are logged and skipped, so the returned array can be shorter than
            // GetLength. Three stored entries with one invalid give an array of two.
            for (int i = 0; i != var.GetLength(); ++i)
            {
                var entry = var[i];
                if (!entry.IsValid())
                {
                    UnityEngine.Debug.LogWarning("Animation Event Data pool load Error: " + animclipName + " Var Is Not Vaild");
                    continue;
                }

                AnimationEvent animationEvent = new AnimationEvent();
                // ToString decodes the native UTF-16 text of each field.
                animationEvent.functionName = entry["func"].ToString();
                animationEvent.stringParameter = entry["param"].ToString();
                animationEvent.time = entry["time"].ToFloat();
                animationEvents.Add(animationEvent);
            }
            // A valid "anim" array of length zero gives an empty array, not null.
            return animationEvents.ToArray();
        }
        else {
            return null;
        }
    }
    

    /// <summary>
    /// Each increment moves the iterator that was passed in, because ++ returns the same object.
    /// </summary>
    private static void EnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd) {
        Debug.Log("EnumMember");
        for (DataPoolIterator it = itBegin; it != itEnd; ++it) {
            DataPoolVariable var = it.ToVariable();
            Debug.Log(var.GetTypeCategory() + " " + var.VariableName() + "=" + var);
        }
    }
    private static void EnumArray(DataPoolElementIterator itFirst, DataPoolElementIterator itLast) {
        // Cloning keeps itFirst where it is while the copy walks forward.
        for (DataPoolElementIterator cit = itFirst.Clone(); cit != itLast; ++cit) {
            EnumMember(cit.begin(), cit.end());
        }
    }
}
