/*
 * Loads precomputed outline segment data from named resource assets, keyed per mesh, and ties it
 * to renderers in the scene. OutlineDictionary rebuilds its string-to-Outline map after
 * deserialization and, in play mode, uploads every entry to the GPU on enable. OutlineTag looks up
 * its entry on Load, reserves a slot in the shared common buffer, copies the material's outline
 * settings into that slot and takes a reference that Unload gives back. Each frame a tag seen by
 * the named cameras reports an LOD level, and before triangle extraction it reserves result space
 * and publishes its buffer offsets. Triangle links mesh triangles along shared edges, by index or
 * by near-equal position.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RaldaVo
{
	/// <summary>
	/// 輪郭線データユニットセグメントのデータ構造
	/// </summary>
	public class OutlineDictionary : ScriptableObject, ISerializationCallbackReceiver
	{
		// シリアライズ用のキー配列
		[SerializeField]
		[HideInInspector]
		private List<string> keys = new List<string>();

		// シリアライズ用のバ配列
		[SerializeField]
		[HideInInspector]
		private List<Outline> values = new List<Outline>();

		// シリアライズ対象外のディクショナリ
		private Dictionary<string, Outline> dict = new Dictionary<string, Outline>();

		// indexer
		public Outline this[string key]
		{
			// Throws KeyNotFoundException for an unknown key, so Load checks ContainsKey first.
			get { return dict[key]; }
			set{ dict[key] = value; }
		}
		/// <summary>
		/// Dictionary.Add throws on a duplicate key, whereas the indexer setter overwrites.
		/// </summary>
		public void Add(string k, Outline o){ dict.Add(k, o);}
		public bool ContainsKey(string k){ return dict.ContainsKey(k);}

		// シリアライズ可能になったら、ディクショナリの中身をロードする
		private void OnEnable()
		{
			// Skipped outside play mode, so GPU uploads happen only while the game runs.
			if ( !Application.isPlaying )
				return ;

			foreach( KeyValuePair<string, Outline> pair in dict )
			{
				Outline outline = pair.Value;
				outline.LoadToGPU();
			}
		}
		private void OnDestroy()
		{
			if ( !Application.isPlaying )
				return ;

			// Each outline is told its owning dictionary is going away, matching the uploads made
			// in OnEnable.
			foreach( KeyValuePair<string, Outline> pair in dict )
			{
				Outline outline = pair.Value;
				outline.OnDictionaryDestroy();
			}
		}
		public void OnBeforeSerialize()
		{
		}
		// シリアライズを解除したら、ディクショナリを復元する
		public void OnAfterDeserialize()
		{
			// keys and values are parallel lists: entry i of each forms one pair, so values must
			// hold at least keys.Count items, and a repeated key throws from Dictionary.Add.
			dict = new Dictionary<string, Outline>();
			for( int i=0; i<keys.Count; i++ )
				dict.Add( keys[i], values[i] );
		}
	}

	/// <summary>
	/// アウトラインの元となるメッシュを識別するディクショナリのキー
	/// </summary>
	public class OutlineTag : MonoBehaviour
	{
		// メッシュの識別
		public string key;
		// メッシュを識別する辞書の名前
		public string dictionaryName;

		protected OutlineDictionary dictionary;
		protected Outline outline;
		protected MaterialPropertyBlock materialPropertyBlock;
		protected MaterialPropertyBlock outlineMaterialPropertyBlock;
		protected Renderer outlineRenderer;

		// Obj内に登録した輪郭線描画パス用の情報
		protected bool renderFlg;
		/// <summary>
		/// Per-mesh settings for the shared common buffer: offsets and material values are filled
		/// by Load, trigonBufferTop and meshNo by OnBeforeTriangleExtraction.
		/// </summary>
		protected Structs.OUTLINE_SEGMENT_COMMON common = new Structs.OUTLINE_SEGMENT_COMMON();
		protected bool loadFlg;
		/// <summary>
		/// Slot handed out by AllocOutlineSegmentCommonBuffer; -1 until Load succeeds, and passed
		/// back on Unload.
		/// </summary>
		protected int registerNo = -1;
		protected BoundingSphere boundingSphere;

		// 検出の前準備
		protected int savedLayer;
		protected bool savedReceiveShadows;
		protected ShadowCastingMode savedShadowCastingMode ;

		// LODの区分情報のリスト
		static protected float[] lodDistances = null;


		/// <summary>
		/// ロードの有無
		/// </summary>
		public bool isLoaded
		{
			get{ return loadFlg; }
		}
		/// <summary> リソースパスの取得 </summary>
		public string path
		{
			// The path is relative to a Resources folder and includes the platform directory from
			// Constants, so each platform loads its own dictionary asset.
			get{ return "OutlineDictionaries/" + Constants.OutlinePlatformDir + "/" + dictionaryName;}
		}


		void Awake()
		{
			GlobalShaderScript gl = GlobalShaderScript.GetInstance();
			if(gl != null){
				// The LOD table is static, so the first tag to wake fills it and every later tag
				// reuses it; the limits are fifths of the falloff distance, so a falloff of 10
				// gives 2, 4, 6, 8, 10.
				if(lodDistances == null){
					lodDistances = new float[5];
					float rad = gl.param.OutlineFalloffDistance;
					for(int i=0;i<lodDistances.Length;i++){
						lodDistances[i] = rad * (i+1)/5.0f;
					}
				}
			}
		}
		void OnWillRenderObject(){
			// Only cameras with these two names drive outline LOD; every other camera is ignored.
			if(Camera.current.name == "Main Camera" || Camera.current.name == "PlayerCameraCafe"){
				if(lodDistances == null){
					return;
				}
				GlobalShaderScript gl = GlobalShaderScript.GetInstance();
				if(gl == null){
					return;
				}
				// Measured to the object's pivot, not to its bounds.
				float dist = Vector3.Distance(Camera.current.transform.position, transform.position);
				if(dist > gl.param.OutlineFalloffDistance){
					return;
				}
				// Picks the first band whose limit exceeds the distance: with falloff 10, a
				// distance of 5 fails 2 and 4 and stops at 6, giving level 2. A distance of
				// exactly 10 passes the check above but is below no limit, so the tag is not
				// reported.
				for(int i=0;i<lodDistances.Length;i++){
					if(dist < lodDistances[i])
					{
						gl.SetDrawnOutlineTags(this, i);
						break;
					}
				}
			}
		}


		/// <summary>
		/// アウトラインメッシュのセグメント数の取得
		/// </summary>
		public int GetSegmentCount()
		{
			// Valid only after a successful Load; before that outline is null.
			return outline.segmentCount;
		}
		/// <summary>
		/// レンダラーの取得
		/// </summary>
		public Renderer GetRenderer()
		{
			return outlineRenderer;
		}

		public MaterialPropertyBlock GetOutlineMaterialPropertyBlock()
		{
			return outlineMaterialPropertyBlock;
		}
		
		/// <summary>
		///アウトラインメッシュのロード
		/// </summary>
		public void Load()
		{
			// Repeated calls do nothing once loading succeeded; a failed load leaves loadFlg false
			// so the next call tries again.
			if(loadFlg == true){
				return;
			}
			outlineRenderer = FindRenderer();
			boundingSphere = new BoundingSphere();
			boundingSphere.position = outlineRenderer.bounds.center;
			// Sphere centred on the renderer's world bounds, with 0.9 times the half-diagonal of
			// the box as radius.
			boundingSphere.radius = (outlineRenderer.bounds.extents.magnitude) * 0.9f;//(0.9/1.1)
			
			dictionary = (OutlineDictionary)Resources.Load(path);

			// A missing asset or key stops here with a warning, before any buffer slot or
			// reference is taken, so Unload has nothing to undo.
			if ( dictionary == null || dictionary.ContainsKey(key) == false ){
				Debug.LogWarning("wrong dictionary "+path+" "+key);
				return;
			}

			outline = dictionary[key];
			// Several tags with the same key get the same Outline from the dictionary, so it is
			// uploaded only once.
			if(outline.isLoadedToGPU == false){
				outline.LoadToGPU();
			}
			// Replacement triangle indices are written into the renderer's shared mesh, which
			// changes every object using that mesh; IndexCopied is then reported to the Outline.
			if(outline.trigons != null){
				SetMesh(outline.trigons);
				outline.IndexCopied();
			}
			
			materialPropertyBlock = new MaterialPropertyBlock();
			outlineMaterialPropertyBlock = new MaterialPropertyBlock();
			
			OutlineBufferManager otlBufMgr = OutlineBufferManager.GetInstance();

			// 三角形描画パスで使うプロパティの取得
			registerNo = otlBufMgr.AllocOutlineSegmentCommonBuffer(this);
			common.outlineSegmentBufferTop = (uint)outline.segmentBufferTop;
			common.outlineSegmentLinkBufferTop = (uint)outline.linkBufferTop;
			// Renderer.material gives this renderer its own material instance, and the outline
			// settings are read from it.
			Material mat = outlineRenderer.material;
			common.color = mat.GetColor("_OutlineColor");
			common.width = mat.GetFloat("_OutlineWidth");
			common.hue = mat.GetFloat("_OutlineHue");
			common.saturation = mat.GetFloat("_OutlineSaturation");
			common.luminosity = mat.GetFloat("_OutlineLuminosity");
			common.camDotProductThr = mat.GetFloat("_OutlineCameraThr");
			common.edgDotProductThr = mat.GetFloat("_OutlineEdgeThr");
			common.depthOffset = mat.GetFloat("_OutlineDepthOffset");

			// 参照回数のカウント
			outline.Ref();

			loadFlg = true;
		}

		/// <summary>
		///アウトラインメッシュの解放
		/// </summary>
		public void Unload()
		{
			// Does nothing unless Load completed, which keeps the Ref and Unref calls balanced.
			if(loadFlg == false){
				return;
			}
			// With no buffer manager the slot release is skipped, but the reference is still given
			// back.
			OutlineBufferManager otlBufMgr = OutlineBufferManager.GetInstanceIfExists();
			if(otlBufMgr != null){
				otlBufMgr.ReleaseOutlineSegmentCommonBuffer(registerNo);
			}

			// 参照数のカウント
			outline.Unref();

			loadFlg = false;
		}
		
		/// <summary>
		/// シーン表示時の不適合三角形用輪郭線抽出の前処理
		/// </summary>
		public bool OnBeforeTriangleExtraction(int no)
		{
			OutlineBufferManager otlBufMgr = OutlineBufferManager.GetInstance();
			
			if(outline == null){
				return false;
			}
			
			// Reserves one result entry per triangle of the outline; a negative offset means no
			// room, and extraction is skipped for this mesh.
			int bufferTop = otlBufMgr.AllocResultTrigonBuffer(outline.trigonCount);
			if(bufferTop < 0) return false;
			
			// 頂点描画パスでも使うので登録
			common.trigonBufferTop = (uint)bufferTop;
			common.meshNo = (uint)no;
			// The record is stored at index no, the caller's number, not at registerNo.
			otlBufMgr.SetOutlineSegmentCommonBuffer((int)common.meshNo, common);

			// The renderer's current block is fetched first so properties already set on it are
			// kept when the offset is added.
			outlineRenderer.GetPropertyBlock(materialPropertyBlock);
			float bt = (float)bufferTop;
			materialPropertyBlock.SetFloat("_ResultTrigonBufferTop",bt);
			float mn = (float)common.meshNo;
			outlineMaterialPropertyBlock.SetFloat("_MeshNo",mn);
			outlineRenderer.SetPropertyBlock(materialPropertyBlock);

			// Saved here and restored by OnAfterTriangleExtraction, so these two calls must come
			// in pairs.
			savedLayer = gameObject.layer;

			return true;
		}
		
		/// <summary>
		/// シーン表示時の不適合三角形用輪郭線抽出の後処理
		/// </summary>
		public void OnAfterTriangleExtraction()
		{
			// レイヤーマスクの変更
			gameObject.layer = savedLayer;
		}

		/// <summary>
		/// アウトラインのレンダラーを探す
		/// </summary>
		protected Renderer FindRenderer()
		{
			// A skinned renderer is preferred when both kinds are present; null when neither is.
			SkinnedMeshRenderer smrenderer = (SkinnedMeshRenderer)GetComponent(typeof(SkinnedMeshRenderer));
			if(smrenderer)
				return smrenderer;
			MeshRenderer mrenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
			if(mrenderer)
				return mrenderer;
			return null;
		}
		
		/// <summary>
		/// Updates both a skinned mesh and a MeshFilter mesh when present; UploadMeshData(false)
		/// keeps the CPU copy readable.
		/// </summary>
		protected void SetMesh(int[] idcs)
		{
			SkinnedMeshRenderer smrenderer = (SkinnedMeshRenderer)GetComponent(typeof(SkinnedMeshRenderer));
			if(smrenderer != null){
				System.Array.Clear(smrenderer.sharedMesh.triangles, 0, smrenderer.sharedMesh.triangles.Length);
				smrenderer.sharedMesh.triangles = idcs;
				smrenderer.sharedMesh.UploadMeshData(false);
			}
			MeshFilter mfilter = (MeshFilter)GetComponent(typeof(MeshFilter));
			if(mfilter != null){
				System.Array.Clear(mfilter.sharedMesh.triangles, 0, mfilter.sharedMesh.triangles.Length);
				mfilter.sharedMesh.triangles = idcs;
				mfilter.sharedMesh.UploadMeshData(false);
			}
		}
	}

	public class Structs
	{
		/// <summary>
		/// 同一メッシュが共通して持つ情報、OUTLINE_SEGEMNTはバッファ毎に持つ単独の識別子
		/// </summary>
		public struct OUTLINE_SEGMENT_COMMON
		{
			/// <summary>
			/// 0xffffffff marks a free record, as set by Reset and tested by IsUsed.
			/// </summary>
			public uint meshNo;
			public uint outlineSegmentBufferTop;
			public uint outlineSegmentLinkBufferTop;
			public uint trigonBufferTop;
			
			public Vector4 color;
			public float width;
			public float hue;
			public float saturation;
			public float luminosity;
			public float camDotProductThr;
			public float edgDotProductThr;
			public float depthOffset;

			public void Reset()
			{
				meshNo = 0xffffffff;
			}
			public bool IsUsed()
			{
				if(meshNo == 0xffffffff)return false;
				return true;
			}
		};

		/// <summary>
		/// 輪郭線のセグメントの構成情報
		/// </summary>
    	[StructLayout(LayoutKind.Explicit)]
		[System.Serializable]
    	public struct OUTLINE_SEGMENT
		{
			/// <summary>
			/// Explicit offsets pack the record into 20 bytes: mesh number, two 16-bit triangle
			/// numbers, four single bytes, then two 32-bit offsets.
			/// </summary>
			[FieldOffset(0)]
    		public uint meshNo; // 所属するmeshの番号
			[FieldOffset(4)]
    		public ushort t0; // セグメント構成三角形１
			[FieldOffset(6)]
    		public ushort t1; // セグメント構成三角形２
			[FieldOffset(8)]
    		public byte tp0;   // 三角形1の片方の頂点番号
			[FieldOffset(9)]
    		public byte tp1;   // 三角形2の片方の頂点番号
			[FieldOffset(10)]
    		public byte prevSegmentNum; // 前的接触セグメント数
			[FieldOffset(11)]
    		public byte nextSegmentNum; // 後的接触セグメント数
			[FieldOffset(12)]
    		public uint prevSegmentBufferTop;
			[FieldOffset(16)]
    		public uint nextSegmentBufferTop;
		}

		/// <summary>
		/// 輪郭線の本数分割生成時の基本データ
		/// </summary>
    	[StructLayout(LayoutKind.Explicit)]
    	public struct RESULT_TRIGON
		{
			/// <summary>
			/// Four Vector4 values at 16-byte steps give a 64-byte record.
			/// </summary>
			[FieldOffset(0)]
			public Vector4 outlineBias;
			[FieldOffset(16)]
			public Vector4 p0;
			[FieldOffset(32)]
			public Vector4 p1;
			[FieldOffset(48)]
			public Vector4 p2;
		}
	};

	/// <summary>
	/// モデルから持ち込んだ不適合三角形
	/// </summary>
	public class Triangle
	{
		/// <summary>
		/// Position of the triangle in the index list; GenList numbers triangle k from indices 3k
		/// to 3k+2.
		/// </summary>
		public int no = -1;
		public int[] idcs = {-1, -1, -1};
		/// <summary>
		/// adjs[e] holds the vertex index opposite edge e in the neighbouring triangle and
		/// adjTris[e] that triangle's number; -1 marks an edge with no neighbour yet.
		/// </summary>
		public int[] adjs = {-1, -1, -1};
		public int[] adjTris = {-1, -1, -1};
		
		public Vector3[] vtcs = new Vector3[3];

		/// <summary>
		/// i must hold at least three vertex indices that v covers; positions are copied so later
		/// matching needs no mesh.
		/// </summary>
		public Triangle(int n, int[] i, Vector3[] v)
		{
			no = n;
			for(int i0=0;i0<3;i0++){
				idcs[i0] = i[i0];
				vtcs[i0] = v[idcs[i0]];
			}
		}

		/// <summary>
		/// Returns -1 when gi is not a corner of this triangle.
		/// </summary>
		public int GetLocalIdx(int gi)
		{
			for(int i0=0;i0<3;i0++){
				if(idcs[i0] == gi) return i0;
			}
			return -1;
		}
		
		public bool IsAllDone()
		{
			if(adjs[0] >= 0 && adjs[1] >= 0 && adjs[2] >= 0){
				return true;
			}
			return false;
		}

		static readonly float epsilon = 0.00001f;
		
		/// <summary>
		/// The cross product's magnitude is twice the triangle's area, so areas below half of
		/// epsilon count as zero.
		/// </summary>
		public bool IsZeroArea()
		{
			if(vtcs[0]==vtcs[1] && vtcs[0]==vtcs[2])
				return true;

			if(epsilon > Vector3.Cross(vtcs[1]-vtcs[0],vtcs[2]-vtcs[0]).magnitude){
				return true;
			}

			return false;
		}
		
		public void SetAdjacent(int idx, int adj, int no)
		{
			adjs[idx] = adj;
			adjTris[idx] = no;
		}

		/// <summary>
		/// Edge e runs from corner e to corner Next(e). Only unlinked edges are tried; a match is
		/// the same two indices in either direction or, for split vertices that share a position
		/// but not an index, both endpoints within epsilon.
		/// </summary>
		public int FindAdjacentEdgeIdx(int i0, int i1, Vector3 v0, Vector3 v1)
		{
			for(int i=0;i<3;i++)
			{
				if(adjs[i] >= 0)continue;
				int i_0 = i;
				int i_1 = Next(i);
				if((idcs[i_0] == i0) && (idcs[i_1] == i1)) 
					return i;
				if((idcs[i_0] == i1) && (idcs[i_1] == i0)) 
					return i;
				
				// 全ての頂点データをインデックスが必要な限り、決まった頂点間を結合できない、この検出方式に変更
				if( (Vector3.Distance(v0, vtcs[i_0]) < epsilon) && (Vector3.Distance(v1, vtcs[i_1]) < epsilon) ) 
					return i;
				if( (Vector3.Distance(v0, vtcs[i_1]) < epsilon) && (Vector3.Distance(v1, vtcs[i_0]) < epsilon) ) 
					return i;
			}
			return -1;
		}

		
		/// <summary>
		/// Rest gives the corner not on edge e: for e = 0 the edge is corners 0 and 1 and Rest is
		/// 2.
		/// </summary>
		public int Rest(int e)
		{
			return (e + 2) % 3;
		}
		public int Next(int e)
		{
			return (e + 1) % 3;
		}
		
		/// <summary>
		/// Links every free edge of this triangle that matches a free edge of tri, recording on
		/// both sides the vertex opposite the shared edge. Example: this = (0,1,2), tri = (2,1,3);
		/// edge 1 here is 1 to 2, matching tri's edge 0 (2 to 1), so this.adjs[1] = 3 and
		/// tri.adjs[0] = 0.
		/// </summary>
		public bool FindAndSetAdjacent(Triangle tri)
		{
			if(this.no == tri.no)return false;
			// Returns early when either side has all three edges linked, since no free edge pair
			// can remain.
			if(IsAllDone() || tri.IsAllDone())return false;

			bool ret = false;
			for(int i=0;i<3;i++)
			{
				if(adjs[i] >= 0)continue;
				int j = tri.FindAdjacentEdgeIdx(idcs[i], idcs[Next(i)], vtcs[i], vtcs[Next(i)]);
				if(j >= 0){
					SetAdjacent(i, tri.idcs[Rest(j)], tri.no);
					tri.SetAdjacent(j, idcs[Rest(i)], this.no);
					ret = true;
				}
			}
			return ret;
		}
		
		public void DebugPrint()
		{
			Debug.Log("-- triangle -- :"+no + ((IsZeroArea()==false) ? " " : " --Size Sero--") + ((IsAllDone()==false) ? " --Not Closed--" : " "));
			Debug.Log(" i : ("+ idcs[0]+" "+idcs[1]+" "+idcs[2]+")   a : ("+adjs[0]+" "+adjs[1]+" "+adjs[2]+")");
			Debug.Log(" V0: ("+ vtcs[0].x+" "+vtcs[0].y+" "+vtcs[0].z+") V1: ("+ vtcs[1].x+" "+vtcs[1].y+" "+vtcs[1].z+") V2: ("+ vtcs[2].x+" "+vtcs[2].y+" "+vtcs[2].z+")");
		}
		
		/// <summary>
		/// Adjacency is left unset, for FindAndSetAdjacent to fill.
		/// </summary>
		static public List<Triangle> GenList(Mesh mesh)
		{
			List<Triangle> ret = new List<Triangle>();
			for(int i=0;i<mesh.triangles.Length;i+=3)
			{				
				Triangle tri = new Triangle(i/3, mesh.triangles.Skip(i).Take(3).ToArray(), mesh.vertices);				
				ret.Add(tri);
			}
			return ret;
		}
	};
		
}	// END RaldaVo
