using System;
using UnityEngine;
using System.Collections.Generic;
namespace Game3DAbout
{
    public class RenderComponent
    {

        public struct RenderState
        {
            public Renderer m_render;
            public Material m_oriMaterial;
        }

        public List<RenderState> m_renders = new List<RenderState>();
    }

    public static class RenderEffectSystem
    {


        /// <summary>
        /// Reads sharedMaterial, as reading r.material would make Unity create a per-renderer
        /// instance. The new material takes the current main texture before it is assigned.
        /// </summary>
        static Material ChangeMaterial(Renderer r, Material newMat)
        {
            Material oriMat = r.sharedMaterial;
            newMat.mainTexture = r.sharedMaterial.mainTexture;
            r.material = newMat;
            return oriMat;
        }

        /// <summary>
        /// Any material that differs from the recorded original goes back to materialPool. This
        /// assumes the material came from that pool.
        /// </summary>
        public static void RestoreMaterial(RenderComponent rc)
        {
            foreach (var render in rc.m_renders)
            {
                if (render.m_render.material != render.m_oriMaterial)
                {
                    materialPool.Recycle(render.m_render.material);
                    render.m_render.material = render.m_oriMaterial;
                }
            }
        }

        public static void SetMaterial(RenderComponent rc, Material newMat)
        {
            foreach (var render in rc.m_renders)
            {
                render.m_render.material = newMat;
            }
        }

        /// <summary>
        /// Each renderer gets its own copy of newMat, which takes that renderer's main texture.
        /// </summary>
        public static void ChangeMaterial(RenderComponent rc, Material newMat)
        {
            foreach (var render in rc.m_renders)
            {
                ChangeMaterial(render.m_render, UnityEngine.Object.Instantiate(newMat));
            }
        }

        public static TUnityObjectPool<Material> materialPool = new TUnityObjectPool<Material>();


        /// <summary>
        /// The normal map name is the main texture name up to its last '_' with "_n" added.
        /// Example: "body_d" gives "models/tex/normal/body_n". A renderer whose texture name has no
        /// '_' is skipped.
        /// </summary>
        public static void DoBumpedSpecular(RenderComponent rc)
        {
            RenderEffectSystem.RestoreMaterial(rc);
            foreach (var render in rc.m_renders)
            {
                Renderer r = render.m_render;
                //get _n.tga
                string texName = r.material.mainTexture.name;

                int rm_index = texName.LastIndexOf('_');
                if (rm_index < 0)
                {
                    continue;
                }
                texName = texName.Substring(0, rm_index);
                texName = string.Format("models/tex/normal/{0}_n", texName);
                Texture2D tex = ResourcesManager.Instance.LoadResource<Texture2D>(texName, ".tga");
                if (tex == null)
                {
                    continue;
                }

                Material newMat = materialPool.InstantiateObject("models/tex/materials/bumped_specular", ".mat");
                // If the material cannot be loaded, the loop ends for all remaining renderers, not
                // just this one.
                if (newMat == null)
                {
                    return;
                }

                newMat.SetTexture("_BumpMap", tex);
                ChangeMaterial(r, newMat);
            }

        }


        public static void DoRim(RenderComponent rc)
        {
            RenderEffectSystem.RestoreMaterial(rc);
            foreach (var render in rc.m_renders)
            {
                Renderer r = render.m_render;
                Material newMat = materialPool.InstantiateObject("models/tex/materials/rim", ".mat");
                if (newMat == null)
                {
                    return;
                }
                ChangeMaterial(r, newMat);
            }

        }
    }
}
