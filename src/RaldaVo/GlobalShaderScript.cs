/*
 * Drives a toon-style pipeline from a camera's pre-render callback. Each frame it pushes lighting,
 * hatching and outline settings from the param object into global shader properties. When outlines
 * are on, it first runs a hidden camera pass that picks outline tags from five depth buckets
 * (filled through SetDrawnOutlineTags) and draws their renderers with an extraction material. A
 * one-shot post-render handler then unbinds the manager's write target and notifies each picked
 * tag. A command buffer on the main camera then copies the screen colour and draws each picked
 * tag's segments as procedural points. Initialize must run and MyCam must be set before rendering,
 * because both paths read the extraction camera, the materials and myCam.
 */
using FileIO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVo
{
	public class GlobalShaderScript : MonoBehaviour
	{
		/// <summary>
		/// Besides gating the outline path in OnPreRender, this decides whether Initialize fetches
		/// the buffer manager, and it is sent to shaders as a 1 or 0 float in SetHatchingParams.
		/// </summary>
		public bool enableOutline;
		public bool enableHatching;
		public GlobalShaderParams param;
		
		[Space]
			public bool forceMyCamera; // for debug

		/// <summary>
		/// Created lazily by SetupOutlineMaterial and used for every procedural outline draw;
		/// destroyed in OnDestroy.
		/// </summary>
		private Material outlineMaterial;
		private Material trigonClearMaterial;
		private Material trigonExtractionMaterial;
		
		/// <summary>
		/// Attached to myCam after opaque geometry; it is cleared and re-recorded every pre-render.
		/// </summary>
		private CommandBuffer outlineCommandBuffer;
		/// <summary>
		/// Attached to the extraction camera before opaque geometry; it holds one DrawRenderer per
		/// picked tag.
		/// </summary>
		private CommandBuffer trigonCommandBuffer;
		
		private Camera myCam;
		/// <summary>
		/// Child camera that renders only the extraction command buffer; it is kept disabled and
		/// rendered by an explicit Render call.
		/// </summary>
		private Camera triCam;

		private GameObject triCamGameObject;
		private OutlineBufferManager outlineBufferManager;
		
		private int drawnOutlineTagCounter = 0;
		/// <summary>
		/// Tags picked for the current frame, in pick order; only the first drawnOutlineTagCounter
		/// entries are valid.
		/// </summary>
		private OutlineTag[] drawnOutlineTags = new OutlineTag[128];
		/// <summary>
		/// Row index is the depthId 0 to 4, and drawnOutlineTagCandidatesNum holds each row's fill
		/// count; SetDrawnOutlineTags stores at most 127 entries per row.
		/// </summary>
		private OutlineTag[,] drawnOutlineTagCandidates = new OutlineTag[5, 128];
		private int[] drawnOutlineTagCandidatesNum = new int[5];

		/// <summary>
		/// Set only by the first Initialize call; later instances leave it pointing at the first
		/// one.
		/// </summary>
		private static GlobalShaderScript instance = null;

		/// <summary>
		/// UpdateParams sets this true every frame, so PreRenderSetup re-sends the outline
		/// parameters every frame while outlines are on.
		/// </summary>
		private bool valueChanged = true;
		public static Dictionary<Mesh, int> meshDictionary = new Dictionary<Mesh, int>();

		public static GlobalShaderScript GetInstance()
		{
			return instance;
		}

		public Camera MyCam {
			get {
				return myCam;
			}
			set {
				// ReleaseCommandBuffer detaches through myCam, so it must run before myCam is
				// overwritten with null.
				if (value == null)
					ReleaseCommandBuffer();

				myCam = value;

				if (myCam != null)
				{
					
				}
			}
		}

		// onload時に呼ばれる関数
		void Awake()
		{
			
		}

		public void Initialize()
		{
			if (instance == null)
			{
				instance = this;
			}

			// The manager is fetched only here, so the outline path expects enableOutline to have
			// been true when Initialize ran.
			if (enableOutline)
				outlineBufferManager = OutlineBufferManager.GetInstance();

			// Builds the extraction camera, its command buffer and both extraction materials from
			// the shaders in param, so param must be assigned first.
			AllocTriCam();

			SetLightingParams();

			SetHatchingParams();

			UpdateOutlineParams();
		}

		// リリース用
		void OnDestroy()
		{
			// Releases extraction resources, the outline material and the main-camera buffer; the
			// singleton reference is dropped only when it points at this component.
			ReleaseTriCam();
			ReleaseOutlineMaterial();
			ReleaseCommandBuffer();
			if (instance == this)
				instance = null;
		}

		// リリース用
		void OnApplicationQuit()
		{
			// The buffer manager is a shared instance, so it is released at application quit
			// rather than per component.
			OutlineBufferManager.ReleaseInstance();
		}

		//----End Instance and Event Function Section-----

		public void OnPreRender()
		{
			// Re-sending lighting and hatching values each frame makes edits to param take effect
			// without calling Initialize again.
			UpdateParams();

			// w is set to 1 so the vector reads as a point, e.g. a camera at (2,3,4) gives
			// (2,3,4,1).
			Vector4 camPos = myCam.transform.position; camPos.w = 1.0f;
			// Viewport size in pixels, e.g. a 1920×1080 camera gives (1920,1080,1,1).
			Vector4 screenWH = new Vector4(myCam.pixelRect.width, myCam.pixelRect.height, 1, 1);

			// 変数の更新
			Shader.SetGlobalVector(Constants.TBT_CAMERA_POS, camPos);
			Shader.SetGlobalVector(Constants.TBT_SCREEN_WH, screenWH);
			Shader.SetGlobalFloat(Constants.TBT_SCREEN_FLIP, -1.0f);
			Shader.SetGlobalFloat(Constants.TBT_IS_SCENE_VIEW, 0);

			// TBT_LineTexture設定
			Shader.SetGlobalTexture("LineTexture", param.LineTexture);

			// Empties last frame's outline commands before PreRenderSetup records them again.
			if (enableOutline) {
				// OutlineのCommandBuffer
				ClearCommandBuffer();
			}

			// 輪郭描画プリパス
			if (triCam != null)
				triCam.enabled = false;

			// PreRenderSetup renders the extraction pass synchronously, so the picked tags'
			// triangle data exist before the main camera's after-opaque outline draws run.
			if (enableOutline) {
				PreRenderSetup(myCam);
			}
		}

		public void OnPostRender()
		{
			
		}


		// triangle extraction path の後で发火
		// CameraCallback MonoBehaviour.OnPostRender (Unity Script Reference) https://msdn.microsoft.com/en-us/library/dn840247.aspx
		public void PostTriangleExtraction(Camera cam)
		{
			// 三角形構造化バッファを読む
			if (cam.name == "Triangle Extraction") {
				// Camera.onPostRender fires for every camera, hence the name check; removing the
				// handler here makes it run once per subscription made in TriangleExtractionPath.
				Camera.onPostRender -= PostTriangleExtraction;

				// 三角形構造化バッファから読む
				outlineBufferManager.UnsetRandomWriteTarget();

				// Each picked tag is notified in the same order in which it was picked and drawn.
				for (int i = 0; i < drawnOutlineTagCounter; i++)
				{
					var ot = drawnOutlineTags[i];
					ot.OnAfterTriangleExtraction();
				}
			}
		}

		/// <summary>
		/// Called from Initialize and from every pre-render via UpdateParams.
		/// </summary>
		private void SetLightingParams()
		{
			Shader.SetGlobalFloat("_LightOffset", param.LightOffsetRate);
			Shader.SetGlobalFloat("_AmbientOffset", param.AmbientOffsetRate);
			Shader.SetGlobalFloat("_TextureMixRange", param.TextureSwitchBrightness);

			Shader.SetGlobalFloat(Constants.TBT_SHADOW_AREA_THR, param.ShadowAreaThr);
			Shader.SetGlobalFloat(Constants.TBT_SHADE_HUE_OFFSET, param.ShadeHueOffset);
			Shader.SetGlobalFloat(Constants.TBT_SHADE_SATURATION_OFFSET, param.ShadeSaturationOffset);
			Shader.SetGlobalFloat(Constants.TBT_SHADE_LUMINOSITY_OFFSET, param.ShadeLuminosityOffset);
		}

		/// <summary>
		/// Hatching uses five distance bands (near, near-mid, mid, far-mid, falloff), each with a
		/// distance and a rate; the enable flags are sent as 1 or 0 floats.
		/// </summary>
		private void SetHatchingParams()
		{
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_ALPHA_OFFSET, param.HatchingFalloffOffset);

			Shader.SetGlobalFloat(Constants.TBT_HATCHING_NEAR_DISTANCE, param.HatchingNearDistance);
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_NEAR_RATE, param.HatchingNearRate);

			Shader.SetGlobalFloat(Constants.TBT_HATCHING_NEAR_MID_DISTANCE, param.HatchingNearMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_NEAR_MID_RATE, param.HatchingNearMidRate);

			Shader.SetGlobalFloat(Constants.TBT_HATCHING_MID_DISTANCE, param.HatchingMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_MID_RATE, param.HatchingMidRate);

			Shader.SetGlobalFloat(Constants.TBT_HATCHING_FAR_MID_DISTANCE, param.HatchingFarMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_FAR_MID_RATE, param.HatchingFarMidRate);

			Shader.SetGlobalFloat(Constants.TBT_HATCHING_FALLOFF_DISTANCE, param.HatchingFalloffDistance);
			Shader.SetGlobalFloat(Constants.TBT_HATCHING_FALLOFF_RATE, param.HatchingFalloffRate);

			Shader.SetGlobalFloat(Constants.TBT_ENABLE_HATCHING, enableHatching ? 1.0f : 0.0f);
			Shader.SetGlobalFloat(Constants.TBT_ENABLE_OUTLINE, enableOutline ? 1.0f : 0.0f);
		}

		/// <summary>
		/// Each resource is created only when its field is null, so a second call adds nothing new.
		/// </summary>
		private void AllocTriCam()
		{
			if (triCam == null)
			{
				// 常に同じインスタンスが生成される
				// Staticメンバの挙動が確定的でないことと関係ありそう
				triCamGameObject = GameObject.Find("CaltenexPreCam");
				triCamGameObject = new GameObject("CaltenexPreCam");
				// Parenting the camera object to this transform ties it to this component;
				// ReleaseTriCam destroys it explicitly.
				triCamGameObject.transform.parent = transform;
				triCam = triCamGameObject.AddComponent<Camera>();
			}

			// alocate command buffer
			if (trigonCommandBuffer == null)
			{
				trigonCommandBuffer = new CommandBuffer();
				trigonCommandBuffer.name = "for trigon extraction";
				// TriangleExtractionPath removes all of the camera's buffers after CopyFrom and
				// re-adds this one every frame.
				triCam.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, trigonCommandBuffer);
			}

			if (trigonClearMaterial == null)
			{
				trigonClearMaterial = new Material(param.triangleClearShader);
				// HideAndDontSave keeps the runtime material out of the hierarchy and scene saves,
				// which is why ReleaseTriCam destroys it explicitly.
				trigonClearMaterial.hideFlags = HideFlags.HideAndDontSave;

				trigonClearMaterial.SetPass(0);
			}


			if (trigonExtractionMaterial == null)
			{
				trigonExtractionMaterial = new Material(param.triangleExtractionShader);
				trigonExtractionMaterial.hideFlags = HideFlags.HideAndDontSave;

				trigonExtractionMaterial.SetPass(0);
			}
		}

		private void ReleaseTriCam()
		{
			if (trigonCommandBuffer != null)
			{
				// Detaches the buffer from the camera before the camera object is destroyed below.
				triCam.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, trigonCommandBuffer);
				trigonCommandBuffer = null;
			}

			if (trigonClearMaterial != null)
			{
				DestroyImmediate(trigonClearMaterial);
				trigonClearMaterial = null;
			}

			if (trigonExtractionMaterial != null)
			{
				DestroyImmediate(trigonExtractionMaterial);
				trigonExtractionMaterial = null;
			}

			DestroyImmediate(triCamGameObject);
		}

		private void AllocOutlineMaterial()
		{
			outlineMaterial = new Material(param.outlineShader);
			outlineMaterial.hideFlags = HideFlags.HideAndDontSave;
		}

		private void ReleaseOutlineMaterial()
		{
			if (outlineMaterial == null)
				return;
			DestroyImmediate(outlineMaterial);
			outlineMaterial = null;
		}
		
		/// <summary>
		/// Binds the manager's global buffers before activating pass 0, so the outline shader reads
		/// the current segment data.
		/// </summary>
		private void SetupOutlineMaterial()
		{
			if (outlineMaterial == null)
				AllocOutlineMaterial();

			outlineBufferManager.SetGlobalBuffers();
			outlineMaterial.SetPass(0);
		}
		
		private void ReleaseCommandBuffer()
		{
			// This goes through myCam, so it must run while the camera the buffer was added to is
			// still assigned.
			if (outlineCommandBuffer != null)
				myCam.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, outlineCommandBuffer);
			outlineCommandBuffer = null;
		}

		/// <summary>
		/// Creates the outline buffer once and attaches it to myCam after opaque geometry, where
		/// SetupCommandBuffer's draws execute.
		/// </summary>
		private void AllocCommandBuffer()
		{
			if (outlineCommandBuffer == null)
			{
				outlineCommandBuffer = new CommandBuffer();
				//new CommandBufferで作ったコマンドバッファにはnameを指定しよう
				outlineCommandBuffer.name = "for outline drawing";
				myCam.AddCommandBuffer(CameraEvent.AfterForwardOpaque, outlineCommandBuffer);
			}
		}

		private void ClearCommandBuffer()
		{
			if (outlineCommandBuffer != null)
				outlineCommandBuffer.Clear();
		}

		/// <summary>
		/// Records the outline pass: copy the currently bound colour target into a temporary
		/// texture exposed to shaders as ScreenColorTexture, draw each picked tag, then release the
		/// texture at the end of the buffer.
		/// </summary>
		private void SetupCommandBuffer()
		{
			ClearCommandBuffer();

			var target = Shader.PropertyToID("ScreenColorTexture");
			// Width and height of -1 request the camera's pixel size; depth 0 means the texture
			// has no depth buffer.
			outlineCommandBuffer.GetTemporaryRT(target, -1, -1, 0, FilterMode.Bilinear);
			// これは冗長な気がする。場合によっては必要かも
			outlineCommandBuffer.Blit(BuiltinRenderTextureType.CurrentActive, target);

			for (int i = 0; i < drawnOutlineTagCounter; i++)
			{
				var ot = drawnOutlineTags[i];
				// Point topology with one vertex per segment and a single instance; each tag's
				// property block supplies that tag's data to the outline shader.
				outlineCommandBuffer.DrawProcedural(Matrix4x4.identity, outlineMaterial, -1, MeshTopology.Points, ot.GetSegmentCount(), 1, ot.GetOutlineMaterialPropertyBlock());
			}

			outlineCommandBuffer.ReleaseTemporaryRT(target);
		}

		// OnPreRender
		private void UpdateParams()
		{
			SetLightingParams();

			SetHatchingParams();

			valueChanged = true;
		}

		/// <summary>
		/// Uses the same five distance bands as hatching, plus a depth offset, colour offsets and
		/// an overall width multiplier.
		/// </summary>
		private void UpdateOutlineParams()
		{
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_NEAR_DISTANCE, param.OutlineNearDistance);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_NEAR_RATE, param.OutlineNearRate);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_NEAR_MID_DISTANCE, param.OutlineNearMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_NEAR_MID_RATE, param.OutlineNearMidRate);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_MID_DISTANCE, param.OutlineMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_MID_RATE, param.OutlineMidRate);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_FAR_MID_DISTANCE, param.OutlineFarMidDistance);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_FAR_MID_RATE, param.OutlineFarMidRate);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_FALLOFF_DISTANCE, param.OutlineFalloffDistance);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_FALLOFF_RATE, param.OutlineFalloffRate);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_DEPTH_OFFSET, param.OutlineDepthOffset);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_HUE_OFFSET, param.OutlineHueOffset);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_SATURATION_OFFSET, param.OutlineSaturationOffset);
			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_LUMINOSITY_OFFSET, param.OutlineLuminosityOffset);

			Shader.SetGlobalFloat(Constants.TBT_OUTLINE_WIDTH_OVERALL_RATE, param.OutlineWidthOverallRate);
		}

		/// <summary>
		/// Order matters: extraction renders first, then outline parameters and bindings are
		/// refreshed, then the command buffer is recorded for the tags just picked.
		/// </summary>
		private void PreRenderSetup(Camera camArg)
		{
			// setup triangle extraction path.
			TriangleExtractionPath(camArg);
			
			// 励起値が変わっていたら再設定
			if (valueChanged)
			{
				UpdateOutlineParams();
				valueChanged = false;
			}
			
			SetupOutlineMaterial();
			SetupCommandBuffer();
		}
		
		private void TriangleExtractionPath(Camera camArg)
		{
			// どのOutlineTagをtrianglextractionさせるか求める
			drawnOutlineTagCounter = 0;
			OutlineTag[] ots = outlineBufferManager.outlineTags;
			// Per-frame cap on picked tags, truncated to int; e.g. MaxOutlineRate 0.5 gives
			// (int)62.5 = 62, and 1 gives 125.
			int maxDrawnOutlineTag = (int)(125 * param.MaxOutlineRate);
			// 異種パスの統一はしない

			for (int di = 0; di < 5; di++)
			{
				// Buckets are read from depthId 0 upward in insertion order, so lower depth ids
				// are kept first when the cap is reached.
				for (int i = drawnOutlineTagCandidatesNum[di], counter = 0; counter < i && drawnOutlineTagCounter < maxDrawnOutlineTag; counter++)
				{
					var ot_ = drawnOutlineTagCandidates[di, counter];
					// A tag that declines extraction ends selection for all buckets, not only its
					// own; the two assignments below force both loops to exit.
					if (ot_.OnBeforeTriangleExtraction(drawnOutlineTagCounter))
						drawnOutlineTags[drawnOutlineTagCounter++] = ot_;
					else
					{
						di = 5;// break double for
						counter = i;
					}
				}
			}

			// 周期毎に三角形データ位置の更新
			outlineBufferManager.Update();

			// 抽出用カメラ設定
			triCam.enabled = false;
			// PostTriangleExtraction recognises this camera by this exact name.
			triCam.name = "Triangle Extraction";
			// CopyFrom overwrites the camera's settings with camArg's, so the overrides below must
			// come after it.
			triCam.CopyFrom(camArg);		// copy parameters from Main used Camera.
			triCam.RemoveAllCommandBuffers();
			// Together with a culling mask of 0, no clear and no scene objects are drawn, so only
			// the command buffer's draws reach the target.
			triCam.clearFlags = CameraClearFlags.Nothing;
			triCam.cullingMask = 0; // nothing
			triCam.useOcclusionCulling = false;

			// 抽出用パスCommand Bufferセットアップ
			Camera.onPostRender += PostTriangleExtraction;

			// Rebuilt every frame so it holds draws only for the tags picked above.
			trigonCommandBuffer.Clear();
			for (int i = 0; i < drawnOutlineTagCounter; i++)
			{
				var ot_ = drawnOutlineTags[i];
				// Draws the tag's renderer with the extraction material instead of its own
				// materials.
				trigonCommandBuffer.DrawRenderer(ot_.GetRenderer(), trigonExtractionMaterial);
			}

			triCam.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, trigonCommandBuffer);

			// 抽出用パスカメラレンダリング開始
			triCam.Render();
		}

		/// <summary>
		/// Resets both picked and candidate counts; candidates must be refilled through
		/// SetDrawnOutlineTags before the next extraction.
		/// </summary>
		public void ClearDrawnOutlineTags()
		{
			drawnOutlineTagCounter = 0;
			for (int i = 0; i < 5; i++)
				drawnOutlineTagCandidatesNum[i] = 0;
		}

		/// <summary>
		/// Appends to the bucket for depthId; ids of 5 and above are ignored, and a full bucket
		/// drops the tag (with 127 stored, n becomes 128 and nothing is written).
		/// </summary>
		public void SetDrawnOutlineTags(OutlineTag ot, int depthId)
		{
			if (depthId >= 5)
				return;
			int n = drawnOutlineTagCandidatesNum[depthId] + 1;
			if (depthId < 5 && n < 128)
			{
				drawnOutlineTagCandidates[depthId, n - 1] = ot;
				drawnOutlineTagCandidatesNum[depthId] = n;
			}
		}
	}
}
