// Stand-in for the engine's physics queries and layers: raycasts hit box colliders only (no simulation).
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    // A box of size around center, in the object's local space (so it turns and scales with it).
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        // The nearest box on a layer in layerMask, on an active object, within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            foreach (GameObject root in EngineHost.SceneRoots())
            {
                foreach (BoxCollider box in root.GetComponentsInChildren<BoxCollider>())
                {
                    float d;
                    if ((layerMask & (1 << box.gameObject.layer)) != 0 && Hit(box, ray, best, out d))
                    {
                        best = d;
                        hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(d) };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        // Slab test in the box's local space; the affine map keeps the ray's parameter a world distance.
        static bool Hit(BoxCollider box, Ray ray, float maxDistance, out float near)
        {
            Vector3 o = box.transform.InverseTransformPoint(ray.origin) - box.center;
            Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
            near = 0f;
            float far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-7f)
                {
                    if (Mathf.Abs(os[i]) > hs[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            return true;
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
