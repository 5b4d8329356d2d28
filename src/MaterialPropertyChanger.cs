/*
 * Overrides the main texture of child renderers per material without changing the shared
 * materials. Each serialized Property pairs a material with a texture, and on Awake every child
 * renderer whose shared material matches an entry gets that texture through a
 * MaterialPropertyBlock. In the editor, Reset fills the list from the distinct materials of the
 * child renderers and their current main textures. The textureIdx values are only stored and read
 * back through the accessors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace BRIMELIN
{
    public class MaterialPropertyChanger : MonoBehaviour
    {
        [Serializable]
        class Property
        {
            public Material material;
            public Texture texture;
            public int textureIdx;
        }

        [SerializeField]
        Property[] properties;


        public int GetPropertySize()
        {
            return (this.properties != null) ? this.properties.Length : 0;
        }
        /// <summary>
        /// An index at or past the end gives null here, false from SetTextureIdx and -1 from
        /// GetTextureIdx, instead of throwing.
        /// </summary>
        public Material GetMaterial(int i = 0)
        {
            if (this.properties != null && i < this.properties.Length)
            {
                return this.properties[i].material;
            }
            return null;
        }
        public Texture GetTexture(int i = 0)
        {
            if (this.properties != null && i < this.properties.Length)
            {
                return this.properties[i].texture;
            }
            return null;
        }
        public bool SetTextureIdx(int idx, int i = 0)
        {
            if (this.properties != null && i < this.properties.Length)
            {
                this.properties[i].textureIdx = idx;
                return true;
            }
            return false;
        }
        public int GetTextureIdx(int i = 0)
        {
            if (this.properties != null && i < this.properties.Length)
            {
                return this.properties[i].textureIdx;
            }
            return -1;
        }


        /// <summary>
        /// Cached property id shared by all instances; 0 means it has not been looked up yet.
        /// </summary>
        static int TextureNameId;


        void Awake()
        {
            if (TextureNameId == 0)
            {
                // 重い処理かもしれないので初回だけ
                TextureNameId = Shader.PropertyToID("_MainTex");
            }
            if (this.properties.IsNullOrEmpty())
            {
                return;
            }
            // One block is reused for every renderer; GetPropertyBlock first refills it with that
            // renderer's current values, so other overrides on the renderer are kept.
            var block = new MaterialPropertyBlock();
            var renderers = GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                // Renderers are matched by their first shared material only.
                var prop = Find(r.sharedMaterial);
                if (prop == null)
                {
                    continue;
                }
                r.GetPropertyBlock(block);
                block.SetTexture(TextureNameId, prop.texture);
                r.SetPropertyBlock(block);
            }
        }

        void Reset()
        {
            // Reset fills only an empty list, so an existing setup is not overwritten.
            if (!this.properties.IsNullOrEmpty())
            {
                return;
            }
            // The set removes duplicates, so a material shared by several renderers gets one
            // entry.
            var matSet = new HashSet<Material>();
            var renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    matSet.Add(renderers[i].sharedMaterial);
                }
            }
            if (matSet.Count > 0)
            {
                this.properties = new Property[matSet.Count];
                var pIdx = 0;
                foreach (var material in matSet)
                {
                    var p = new Property();
                    p.material = material;
                    p.texture = material.mainTexture;
                    this.properties[pIdx++] = p;
                }
            }
        }

        /// <summary>
        /// Linear search returning the first entry for the material, or null.
        /// </summary>
        Property Find(Material material)
        {
            if (this.properties.IsNullOrEmpty())
            {
                return null;
            }
            foreach (var p in this.properties)
            {
                if (p.material == material)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
