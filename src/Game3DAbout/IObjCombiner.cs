using UnityEngine;

namespace Game3DAbout
{
    /// <summary>
    /// Puts parts on a character's model and takes them off.
    /// </summary>
    public interface IObjCombiner
    {
        void Init(GameObject obj);
        void PartOn(int idx, string prefabPath);
        void PartOff(int idx, bool bCreateLimbs);
        bool HasPart(int mask);
        bool OnLateUpdate();
        void reset();
    }
}
