/*
 * Prepares a model's toon materials and meshes. On start, and after every scene start reported by
 * SceneSequencer, it collects child renderers and gathers the shared materials whose shader name
 * contains TBToon for fading, then resets them to opaque. When resolverData enables hatching, it
 * also writes vertex positions and normals into spare UV channels of the shared meshes. The
 * fadeAlpha property clamps its value and pushes the fade keyword, blend factors, depth write and
 * render queue to every gathered material. Outline tags under the object are loaded or unloaded as
 * a group and are unloaded on destroy.
 */
using FileIO;
using BRIMELIN;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVo
{
	public class LocalShaderScript : MonoBehaviour
	{
		/// <summary>
		/// One preset of render queue, RenderType tag, blend factors and depth write; modes is
		/// indexed by casting RenderingMode, so the array order must match Opaque, Cutout, Fade.
		/// </summary>
		struct RenderingSettings
		{
			public RenderQueue queue;
			public string renderType;
			public BlendMode srcBlend;
			public BlendMode dstBlend;
			public bool zWrite;

			public static RenderingSettings[] modes = {
				new RenderingSettings() {
					queue = RenderQueue.Geometry,
					renderType = "",
					srcBlend = BlendMode.One,
					dstBlend = BlendMode.Zero,
					zWrite = true
				},
				new RenderingSettings() {
					queue = RenderQueue.AlphaTest,
					renderType = "TransparentCutout",
					srcBlend = BlendMode.One,
					dstBlend = BlendMode.Zero,
					zWrite = true
				},
				new RenderingSettings() {
					queue = RenderQueue.Transparent,
					renderType = "Transparent",
					srcBlend = BlendMode.SrcAlpha,
					dstBlend = BlendMode.OneMinusSrcAlpha,
					zWrite = true // false->true for HIGH-QUALITY Transparent. https://forum.unity.com/threads/create-high-quality-transparent-shader.886986/
				}
			};
		}

		/// <summary>
		/// Only Opaque and Fade are chosen by SetupFade; each value's int cast indexes
		/// RenderingSettings.modes.
		/// </summary>
		enum RenderingMode
		{
			Opaque, Cutout, Fade
		}

		// Outline
		protected OutlineTag[] outlineTags;

		protected GlobalShaderScript globalShaderScript_;
		protected GlobalShaderScript globalShaderScript
		{
			get
			{
				// Falls back to the global singleton when no script is assigned, so the result is
				// null if no GlobalShaderScript has run Initialize.
				return (globalShaderScript_ == null) ? GlobalShaderScript.GetInstance() : globalShaderScript_; 
			}
		}
		
		protected bool isEnableOutline
		{
			get
			{
				// With no global script, outlines count as off.
				if (globalShaderScript == null)
				{
					return false;
				}
				return globalShaderScript.enableOutline;
			}
		}

		public RaldaVoResolverData resolverData;

		// Fade
		protected List<Material> fadeAlphaMaterials = new List<Material>();

		[Range(0,1)]
		public float fadeAlpha_ = 1;
		public float fadeAlpha {
			get
			{
				return fadeAlpha_;
			}

			set
			{
				// Clamps to [0,1] before applying, e.g. 1.3 becomes 1 and turns fading off, while
				// -0.2 becomes 0 and stays faded.
				fadeAlpha_ = value;
				if (fadeAlpha_ < 0)
				{
					fadeAlpha_ = 0;
				}
				else if(fadeAlpha_ > 1)
				{
					fadeAlpha_ = 1;
				}

				SetupFade(isFade, fadeAlpha_);
			}
		}

		public bool isFade {
			get {
				// Exact comparison: any value other than 1, even 0.999, counts as fading.
				return fadeAlpha != 1;
			}
		}
		public bool hasOutline
		{
			get
			{
				return outlineTags != null && outlineTags.Length != 0;
			}
		}

		void Start()
		{
			ResetOutlineAndHatching();

			if (!SceneSequencer.IsNullInstance) {
				// Re-runs setup on each scene start; the matching removal in OnDestroy stops the
				// sequencer from calling a destroyed component.
				SceneSequencer.Instance.OnStartedScenes += OnStartedScenes;
			}
		}

		void OnDestroy()
		{
			if (!SceneSequencer.IsNullInstance) {
				SceneSequencer.Instance.OnStartedScenes -= OnStartedScenes;
			}

			DeleteOutlineTags();
		}
		
		public void ResetOutlineAndHatching()
		{
			InitCommon();
		}


		private void InitCommon()
		{
			// The renderer arrays are gathered once and passed to both the fade and the hatching
			// setup.
			var smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			var mrs = gameObject.GetComponentsInChildren<MeshRenderer>();
			var mfs = gameObject.GetComponentsInChildren<MeshFilter>();

			InitFade(smrs, mrs, mfs);


			// Assigning through the property applies the opaque preset to every gathered material.
			fadeAlpha = 1;

			// リソースによってホギングの使用をかえる
			// 遅くなる原因　もしかしてスキンメッシュレンダラー・メッシュレンダラー・メッシュフィルターを全部取っている？
			// シーンに複数のオブジェクトがあるときは一度に呼んで配ったほうが速い
			if (resolverData != null && resolverData.EnableHatching)
			{
				InitHatching(smrs, mrs, mfs);
			}
		}

		/// <summary>
		/// collect materials for fade
		/// </summary>
		private void InitFade(SkinnedMeshRenderer[] smrs, MeshRenderer[] mrs, MeshFilter[] mfs)
		{
			// Only each renderer's sharedMaterial is checked; because it is shared, fade changes
			// reach every object using that material asset.
			for (int i = 0; i < smrs.Length; i++)
			{
				var smr = smrs[i];
				Material mat = smr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					fadeAlphaMaterials.Add(mat);
				}
			}
			for (int i = 0; i < mrs.Length; i++)
			{
				var mr = mrs[i];
				Material mat = mr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					fadeAlphaMaterials.Add(mat);
				}
			}
		}

		//ホギングオフ用
		private void DeleteHatching()
		{
			var smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			var mrs = gameObject.GetComponentsInChildren<MeshRenderer>();
			var mfs = gameObject.GetComponentsInChildren<MeshFilter>();


			// smr
			for (int i = 0; i < smrs.Length; i++)
			{
				var smr = smrs[i];
				Material mat = smr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					// Removes the extra UV channels that InitHatching writes, under the same
					// keyword test; the shared mesh is edited, so every user of that mesh loses
					// them.
					if (mat.IsKeywordEnabled("USE_HATCHING") && mat.IsKeywordEnabled("HAS_ANIMATION"))
					{
						smr.sharedMesh.uv3 = null;
						smr.sharedMesh.uv4 = null;
					}
				}
			}

			// mr
			for (int i = 0; i < mrs.Length; ++i)
			{
				var mr = mrs[i];
				var mf = mr.GetComponent<MeshFilter>();
				var mat = mr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					if (mat.IsKeywordEnabled("USE_HATCHING") && mat.IsKeywordEnabled("HAS_ANIMATION"))
					{
						mf.sharedMesh.uv3 = null;
						mf.sharedMesh.uv4 = null;
					}
				}

			}
		}

		/// <summary>
		/// For materials with both USE_HATCHING and HAS_ANIMATION enabled, copies each vertex
		/// position into UV channel 2 and each normal into channel 3; the shared mesh asset itself
		/// is modified.
		/// </summary>
		private void InitHatching(SkinnedMeshRenderer[] smrs, MeshRenderer[] mrs, MeshFilter[] mfs)
		{
			foreach (var smr in smrs)
			{
				Material mat = smr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					if (mat.IsKeywordEnabled("USE_HATCHING") && mat.IsKeywordEnabled("HAS_ANIMATION"))
					{
						smr.sharedMesh.SetUVs(2, new List<Vector3>(smr.sharedMesh.vertices));
						smr.sharedMesh.SetUVs(3, new List<Vector3>(smr.sharedMesh.normals));
					}
				}
			}
			for (int i = 0; i < mrs.Length; i++)
			{
				var mr = mrs[i];
				var mf = mr.GetComponent<MeshFilter>();
				var mat = mr.sharedMaterial;
				if (mat.shader.name.Contains("TBToon"))
				{
					if (mat.IsKeywordEnabled("USE_HATCHING") && mat.IsKeywordEnabled("HAS_ANIMATION"))
					{
						mf.sharedMesh.SetUVs(2, new List<Vector3>(mf.sharedMesh.vertices));
						mf.sharedMesh.SetUVs(3, new List<Vector3>(mf.sharedMesh.normals));
					}
				}
			}
		}

		public void SetupFade(bool isFade, float fadeAlpha)
		{
			// Fading selects the Fade preset (Transparent queue, alpha blending); otherwise the
			// Opaque preset is used, and Cutout is never chosen here.
			foreach (var mat in fadeAlphaMaterials)
			{
				mat.SetFloat("_UseFade", isFade ? 1.0f : 0.0f);
				mat.SetFloat("_FadeAlpha", fadeAlpha);
				if (isFade)
				{
					mat.EnableKeyword("USE_FADE");
				}
				else
				{
					mat.DisableKeyword("USE_FADE");
				}


				// CUTOUTは適用外
				RenderingMode renderingMode = isFade ? RenderingMode.Fade : RenderingMode.Opaque;

				RenderingSettings settings = RenderingSettings.modes[(int)renderingMode];
				mat.renderQueue = (int)settings.queue;
				mat.SetOverrideTag("RenderType", settings.renderType);
				int srcBlend = (int)settings.srcBlend;
				int dstBlend = (int)settings.dstBlend;
				int zWrite = settings.zWrite ? 1 : 0;
				mat.SetInt("_SrcBlend", srcBlend);
				mat.SetInt("_DstBlend", dstBlend);
				// Depth write is on in both presets used here.
				mat.SetInt("_ZWrite", zWrite);
			}
		}


		// for Outline - begin

		// べつの輪郭線は別のＣＯＭＭＡＮＤ　＝　パスで描く
		// 輪郭OnOFF用


		private void InitOutlineTags()
		{
			// Unloads the current tags before rescanning, so a tag is not loaded twice.
			if (hasOutline)
			{
				DeleteOutlineTags();
			}

			// このローカルシェーダ下のOutline materialを探し、Outlineを作る
			outlineTags = gameObject.GetComponentsInChildren<OutlineTag>();
			// An empty result counts as having no outline, so nothing is loaded.
			if (hasOutline)
				foreach(var ot in outlineTags)
					ot.Load();
		}

		private void DeleteOutlineTags()
		{
			if (hasOutline)
			{
				foreach(var ot in outlineTags)
					ot.Unload();
			}
		}

		/// <summary>
		/// Subscribed in Start; rebuilds fade and hatching state for newly started scenes.
		/// </summary>
		private void OnStartedScenes()
		{
			ResetOutlineAndHatching();
		}
	}
}
