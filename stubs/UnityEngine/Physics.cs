// Stand-in for the engine's physics queries and layers: no colliders are simulated, so raycasts hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { value = intVal };
        }

        // Names from EngineHost.Layers (built-in layers plus "UIModel"); -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            int layer;
            return EngineHost.Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
