/*
 * Merges a character's part meshes into one skinned mesh with one texture atlas, and shares
 * identical results through a reference-counted cache. CombineMesh picks each slot's part,
 * collects submeshes, UVs, textures and matching bones from the root hierarchy, then builds a name
 * key from the meshes and textures. On a cache hit it reuses the stored mesh, texture and UVs;
 * otherwise it packs the textures, remaps the UVs into the atlas and stores the result.
 * RecycleMesh releases one reference and destroys the assets once none remain, and SwapMesh only
 * rebinds part bones to the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Game3DAbout
{
	public static class C3DGameAssist
    {


        #region mesh combine

        /// <summary>
        /// One cached merge result. m_ref counts the renderers using it: CombineMesh raises it and
        /// RecycleMesh lowers it.
        /// </summary>
        struct CombineCache
        {
            public int m_ref;
            public Mesh combineMeshCache;
            public Texture2D combineTexCache;
            public Vector2[] combineUVCache;
        }

        static Dictionary<string, CombineCache> m_cacheData = new Dictionary<string, CombineCache>();
        static bool useCache = true;
        /// <summary>
        /// Largest atlas size passed to PackTextures; if the textures do not fit, Unity scales them
        /// down.
        /// </summary>
        public static int maxAltasSize = 512;
        /// <summary>
        /// switchRenders must be at least as long as baseRenders, because both are read with the
        /// same index.
        /// </summary>
        public static void CombineMesh(SkinnedMeshRenderer mainRender,
                                       SkinnedMeshRenderer[] baseRenders,
                                       SkinnedMeshRenderer[] switchRenders,
                                       Transform root,
                                       bool isEquipMode)
        {
			
            List<CombineInstance> instanceList = new List<CombineInstance>();
            List<Transform> transformList = new List<Transform>();//一共完整的bone
            // Only active transforms are searched, and the root itself is included.
            Transform[] roots = root.GetComponentsInChildren<Transform>(false);

            List<Texture2D> texs = new List<Texture2D>();

            int totalWidth = 0;
            int totalHeight = 0;
            int totalVertex = 0;
            List<Vector2[]> uvList = new List<Vector2[]>();
            for (int i = 0; i < baseRenders.Length; i++)
            {
                SkinnedMeshRenderer render = baseRenders[i];
                Transform[] bones = render != null ? render.bones : null;
                // With no switch renderer the base part is kept only in equip mode; otherwise, or
                // when the slot has no base part, it is left out of the merge.
                if (switchRenders[i] == null)
                {
                    if (!isEquipMode || render == null)
                        continue;
                }
                else
                {
                    render = switchRenders[i];//完整的部位Renders
                    bones = render.bones;   //部位的Bones
                }

                // Each submesh becomes its own CombineInstance. UVs, textures and bones, however,
                // are collected once per part, so rects[i] and uvList[i] line up per part, not per
                // submesh.
                for (int j = 0; j < render.sharedMesh.subMeshCount; j++)
                {
                    //一个部位一个instance
                    CombineInstance instance = new CombineInstance();
                    instance.mesh = render.sharedMesh; //一个部位的mesh
                    instance.subMeshIndex = j;  			//子网格索引
                    instanceList.Add(instance);
                }
                uvList.Add(render.sharedMesh.uv);
                totalVertex += render.sharedMesh.uv.Length;
                // A part without a texture gets a white one in the atlas, as it renders untextured,
                // so rects[i] and uvList[i] stay matched.
                if (render.material.mainTexture != null)
                {
                    texs.Add(render.GetComponent<Renderer>().material.mainTexture as Texture2D);
                    totalWidth += render.GetComponent<Renderer>().material.mainTexture.width;
                    totalHeight += render.GetComponent<Renderer>().material.mainTexture.height;
                }
                else
                {
                    texs.Add(Texture2D.whiteTexture);
                }
                // Each part bone is matched by name to the first transform with that name. A bone
                // with no match is skipped, and bones from all parts pile up in part order.
                foreach (Transform bone in bones)//取得一个部位上面的骨骼 如：头发，眼睛上的骨骼
                {
                    foreach (Transform t in roots)//取所有的骨骼 
                    {
                        if (t.name != bone.name) continue;
                        //如果骨骼名字相同 这将改部位骨骼添加到 transformList中
                        transformList.Add(t); //取部位上面的骨骼
                        break;
                    }
                }
            }


            string name = "combine";
            for (int i = 0; i < instanceList.Count; i++)
            {
                // The cache key joins the submesh mesh names in reverse, e.g. meshes A, B give
                // "B_A_combine", and then the parts' own texture names the same way; the same
                // parts in the same order with the same textures share one result.
                name = string.Format("{0}_{1}", instanceList[i].mesh.name, name);
            }
            for (int i = 0; i < texs.Count; i++)
            {
                if (texs[i] != Texture2D.whiteTexture)
                {
                    name = string.Format("{0}_{1}", texs[i].name, name);
                }
            }
            // On a hit, the stored mesh, texture and UVs go straight onto mainRender with freshly
            // matched bones. The reference count is raised and written back, because the struct is
            // a copy.
            if (m_cacheData.ContainsKey(name))
            {
                CombineCache data = m_cacheData[name];
                mainRender.sharedMesh = data.combineMeshCache;
                mainRender.bones = transformList.ToArray();
                mainRender.material.mainTexture = data.combineTexCache;
                mainRender.sharedMesh.uv = data.combineUVCache;
                ++data.m_ref;
                m_cacheData[name] = data;
                return;
            }
            //实例化了mainRender
            mainRender.sharedMesh = new Mesh();
            mainRender.sharedMesh.name = name;
            // The submeshes are merged into one, and the instances' transform matrices are not
            // applied.
            mainRender.sharedMesh.CombineMeshes(instanceList.ToArray(), true, false);
            mainRender.bones = transformList.ToArray();

            //创建2次幂纹理
            int w = CMath.get2Pow(totalWidth);
            int h = CMath.get2Pow(totalHeight);
            Texture2D tex;
            if (useCache)
            {//重新创建了纹理
                // A new texture is made here, so the stored result is not shared with whatever
                // texture mainRender had before.
                tex = new Texture2D(w, h);
            }
            else if (mainRender.material.mainTexture != null && mainRender.material.mainTexture.width >= w && mainRender.material.mainTexture.height >= h)
            {//使用本地纹理
                tex = mainRender.material.mainTexture as Texture2D;
            }
            else
            {
                tex = new Texture2D(w, h);
            }

            tex.name = mainRender.sharedMesh.name;//合并接口
            // PackTextures returns one rect per input texture in 0..1 atlas coordinates, in the
            // order of texs.
            Rect[] rects = tex.PackTextures(texs.ToArray(), 0, maxAltasSize);//获取纹理相对于 贴图上的纹理位置信息
                                                    //PackTextures 将多张图片  放置在 烘培贴图上 通过返回 的rect 知道纹理区域
                                                    //转接uv值
            Vector2[] uv = new Vector2[totalVertex];
            int index = 0;
            for (int i = 0; i < uvList.Count; i++)
            {
                foreach (Vector2 origUV in uvList[i])
                {
                    // Each UV is moved into its part's rect; with xMin 0.5, xMax 1.0 and an
                    // original x of 0.2, the new x is 0.6.
                    uv[index].x = Mathf.Lerp(rects[i].xMin, rects[i].xMax, origUV.x);
                    uv[index].y = Mathf.Lerp(rects[i].yMin, rects[i].yMax, origUV.y);
                    ++index;
                }
            }
            mainRender.material.mainTexture = tex;
            mainRender.sharedMesh.uv = uv;
            // The new result starts with a count of 1 and is stored under the same name the mesh
            // carries. RecycleMesh later looks it up by that mesh name.
            if (useCache)
            {
                CombineCache data = new CombineCache();
                ++data.m_ref;
                data.combineMeshCache = mainRender.sharedMesh;
                data.combineTexCache = tex;
                data.combineUVCache = uv;
                m_cacheData.Add(name, data);
            }
        }
        
        /// <summary>
        /// 回收换装后的mesh和 aotuUI图 这里不生成到缓存池
        /// </summary>
        /// <param name="render"></param>
        public static void RecycleMesh(SkinnedMeshRenderer render)
        {
            // Mesh and texture are detached from the renderer first. If the mesh name is still
            // cached with references left, the method returns without destroying anything.
            Mesh mesh = render.sharedMesh;
            Texture tex = render.material.mainTexture;
            render.sharedMesh = null;
            render.material.mainTexture = null;

            string name = mesh.name;
            CombineCache data;
            if (m_cacheData.TryGetValue(name, out data))
            {
                --data.m_ref;
                // When the last reference goes, the entry is removed and the mesh and texture are
                // destroyed below. A mesh that was never cached is destroyed at once.
                if (data.m_ref <= 0)
                    m_cacheData.Remove(name);
                else
                {
                    m_cacheData[name] = data;
                    return;
                }
            }

            Object.Destroy(mesh);
            Object.Destroy(tex);
        }

        public static void ClearCacheCombineData()
        {
            // Entries are dropped without destroying their meshes or textures, and later
            // RecycleMesh calls then destroy them directly.
            m_cacheData.Clear();
        }

        /// <summary>
        /// 当武器切换换时 系统执行不带武器的装备 通过获取曾经换装后的baserenders然后
        /// 使用这个函数对已经换装的 Render替换 保证装备和武器
        /// </summary>
        /// <param name="baseRenders"></param>
        /// <param name="switchRenders"></param>
        /// <param name="root"></param>
        public static void SwapMesh(SkinnedMeshRenderer[] baseRenders,
                                    SkinnedMeshRenderer[] switchRenders,
                                    Transform root)
        {
            Transform[] roots = root.GetComponentsInChildren<Transform>(false);
            for (int i = 0; i < baseRenders.Length; i++)
            {
                SkinnedMeshRenderer baseRender = baseRenders[i];
                SkinnedMeshRenderer switchRender = switchRenders[i];
                // Slots without a switch renderer are left untouched.
                if (switchRenders[i] != null)
                {
                    List<Transform> transformList = new List<Transform>();
                    // Bones without a same-named transform under root are dropped, so the new
                    // bones array can be shorter than the old one.
                    foreach (Transform bone in switchRender.bones)
                    {
                        foreach (Transform t in roots)
                        {
                            if (t.name != bone.name) continue;

                            transformList.Add(t);
                            break;
                        }
                    }
                    switchRender.bones = transformList.ToArray();
                    // The root bone is taken from the base renderer only when that slot has one;
                    // otherwise the switch renderer keeps its own root bone.
                    if (baseRender != null)
                    {
                        switchRender.rootBone = baseRender.rootBone;
                    }
                }
            }
        }

        #endregion

       
    }
}//namespace
