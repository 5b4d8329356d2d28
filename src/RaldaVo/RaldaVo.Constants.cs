/*
 * Collects fixed values shared across RaldaVo: buffer capacities for outline and triangle data,
 * camera and asset path names, shader keyword and property names, and cached integer IDs for
 * shader properties. Several capacities are products of other constants but are written as
 * literals, so changing one factor leaves those products stale. The class also has a
 * platform-dependent folder name and four mutable static fields for progress display state.
 */
using UnityEngine;

namespace RaldaVo
{
    public class Constants
    {
        /// <summary>
        /// This is static readonly rather than const, but its value matches the eight
        /// GPUInstancingTexture names below, so adding a texture slot means changing both.
        /// </summary>
        public static readonly int TBT_GPU_INSTANCING_MAX_TEXTURES = 8;

        public const int MAX_TRIGONS_PER_MESH = 1092;
        public const int MAX_MESH = 250;
        /// <summary>
        /// Equals MAX_TRIGONS_PER_MESH × MAX_MESH × 3: 1092 × 250 = 273000, and 273000 × 3 =
        /// 819000.
        /// </summary>
        public const int OUTLINE_SEGMENT_BUFFER_SIZE = 819000;
        public const int MAX_LINK_PER_OUTLINE = 5;
        /// <summary>
        /// Equals OUTLINE_SEGMENT_BUFFER_SIZE × MAX_LINK_PER_OUTLINE: 819000 × 5 = 4095000.
        /// </summary>
        public const int OUTLINE_SEGMENT_LINK_BUFFER_SIZE = 4095000;

        public const int MAX_OUTLINE_TAG = 12288;
        public const int MAX_DRAWABLE_OUTLINE_TAG = 128;
        /// <summary>
        /// Equals MAX_TRIGONS_PER_MESH × MAX_DRAWABLE_OUTLINE_TAG: 1092 × 128 = 139776.
        /// </summary>
        public const int RESULT_TRIGON_BUFFER_SIZE = 139776;

        public const int MAX_OUTLINE_LOD = 5;
        /// <summary>
        /// Has the same value as MAX_OUTLINE_TAG but is defined separately, so the two can drift
        /// apart.
        /// </summary>
        public const int MAX_LOCAL_SHADER_SCRIPT = 12288;
        public const string TriangleExtractionCameraName = "Triangle Extraction";
        public const string FieldCameraName = "Main Camera";
        public const string CafeCameraName = "PlayerCameraCafe";

        public const string RaldaVoPrefix = "TBToon";
        public const string OutlineColorName = "_OutlineColor";
        public const string OutlineWidthName = "_OutlineWidth";
        public const string OutlineHueName = "_OutlineHue";
        public const string OutlineSaturationName = "_OutlineSaturation";
        public const string OutlineLuminosityName = "_OutlineLuminosity";
        public const string OutlineCameraThrName = "_OutlineCameraThr";
        public const string OutlineEdgeThrName = "_OutlineEdgeThr";
        public const string OutlineDepthOffsetName = "_OutlineDepthOffset";
        public const string LineTextureName = "LineTexture";

        public const string GPUInstancingTexture0Name = "_Texture0";
        public const string GPUInstancingTexture1Name = "_Texture1";
        public const string GPUInstancingTexture2Name = "_Texture2";
        public const string GPUInstancingTexture3Name = "_Texture3";
        public const string GPUInstancingTexture4Name = "_Texture4";
        public const string GPUInstancingTexture5Name = "_Texture5";
        public const string GPUInstancingTexture6Name = "_Texture6";
        public const string GPUInstancingTexture7Name = "_Texture7";

        /// <summary>
        /// Each keyword constant holds its own name as its value, so the spelling in code and the
        /// keyword string stay identical.
        /// </summary>
        public const string HAS_ANIMATION = "HAS_ANIMATION";
        public const string USE_OUTLINE = "USE_OUTLINE";
        public const string USE_HATCHING = "USE_HATCHING";

        /// <summary>
        /// Holds a wildcard pattern with a leading asterisk, not a plain leading string.
        /// </summary>
        public const string PREFAB_PREFIX = "*.prefab";


        public const string MeshNoName = "_MeshNo";
        public const string ResultTrigonBufferTopName = "_ResultTrigonBufferTop";

        public const string ResultTrigonReadBufferName = "ResultTrigonReadBuffer";

        // 3: Outline描画用バッファ群
        public const string OutlineSegmentCommonBufferName = "OutlineSegmentCommonBuffer";
        /// <summary>
        /// The outline buffer names are kept as strings, while the TBT_ entries below are turned
        /// into integer IDs.
        /// </summary>
        public const string OutlineSegmentBufferName = "OutlineSegmentBuffer";
        public const string OutlineSegmentLinkBufferName = "OutlineSegmentLinkBuffer";
        /// <summary>
        /// Shader.PropertyToID runs once, during static initialization of the class. It returns the
        /// same int for the same name for the rest of the session, so callers can pass these IDs to
        /// shader and material setters instead of strings.
        /// </summary>
        public static readonly int TBT_HATCHING_OUTLINE_ON = Shader.PropertyToID ("TBT_HATCHING_OUTLINE_ON");
        public static readonly int TBT_ENABLE_HATCHING = Shader.PropertyToID ("TBT_ENABLE_HATCHING");
        public static readonly int TBT_ENABLE_OUTLINE = Shader.PropertyToID ("TBT_ENABLE_OUTLINE");
        public static readonly int TBT_HATCHING_ALPHA_OFFSET = Shader.PropertyToID ("TBT_HATCHING_ALPHA_OFFSET");
        public static readonly int TBT_OUTLINE_NEAR_DISTANCE = Shader.PropertyToID ("TBT_OUTLINE_NEAR_DISTANCE");
        public static readonly int TBT_OUTLINE_NEAR_RATE = Shader.PropertyToID ("TBT_OUTLINE_NEAR_RATE");
        public static readonly int TBT_OUTLINE_NEAR_MID_DISTANCE = Shader.PropertyToID ("TBT_OUTLINE_NEAR_MID_DISTANCE");
        public static readonly int TBT_OUTLINE_NEAR_MID_RATE = Shader.PropertyToID ("TBT_OUTLINE_NEAR_MID_RATE");
        public static readonly int TBT_OUTLINE_MID_DISTANCE = Shader.PropertyToID ("TBT_OUTLINE_MID_DISTANCE");
        public static readonly int TBT_OUTLINE_MID_RATE = Shader.PropertyToID ("TBT_OUTLINE_MID_RATE");
        public static readonly int TBT_OUTLINE_FAR_MID_DISTANCE = Shader.PropertyToID ("TBT_OUTLINE_FAR_MID_DISTANCE");
        public static readonly int TBT_OUTLINE_FAR_MID_RATE = Shader.PropertyToID ("TBT_OUTLINE_FAR_MID_RATE");
        public static readonly int TBT_OUTLINE_FALLOFF_DISTANCE = Shader.PropertyToID ("TBT_OUTLINE_FALLOFF_DISTANCE");
        public static readonly int TBT_OUTLINE_FALLOFF_RATE = Shader.PropertyToID ("TBT_OUTLINE_FALLOFF_RATE");

        //Hatching
        public static readonly int TBT_HATCHING_NEAR_DISTANCE = Shader.PropertyToID ("TBT_HATCHING_NEAR_DISTANCE");
        public static readonly int TBT_HATCHING_NEAR_RATE = Shader.PropertyToID ("TBT_HATCHING_NEAR_RATE");
        public static readonly int TBT_HATCHING_NEAR_MID_DISTANCE = Shader.PropertyToID ("TBT_HATCHING_NEAR_MID_DISTANCE");
        public static readonly int TBT_HATCHING_NEAR_MID_RATE = Shader.PropertyToID ("TBT_HATCHING_NEAR_MID_RATE");
        public static readonly int TBT_HATCHING_MID_DISTANCE = Shader.PropertyToID ("TBT_HATCHING_MID_DISTANCE");
        public static readonly int TBT_HATCHING_MID_RATE = Shader.PropertyToID ("TBT_HATCHING_MID_RATE");
        public static readonly int TBT_HATCHING_FAR_MID_DISTANCE = Shader.PropertyToID ("TBT_HATCHING_FAR_MID_DISTANCE");
        public static readonly int TBT_HATCHING_FAR_MID_RATE = Shader.PropertyToID ("TBT_HATCHING_FAR_MID_RATE");
        public static readonly int TBT_HATCHING_FALLOFF_DISTANCE = Shader.PropertyToID ("TBT_HATCHING_FALLOFF_DISTANCE");
        public static readonly int TBT_HATCHING_FALLOFF_RATE = Shader.PropertyToID ("TBT_HATCHING_FALLOFF_RATE");

        // Effect
        public static readonly int TBT_OUTLINE_DEPTH_OFFSET = Shader.PropertyToID ("TBT_OUTLINE_DEPTH_OFFSET");
        /// <summary>
        /// The depth offset, shade and outline offset, width rate and shadow threshold IDs share
        /// their names with GlobalShaderParams fields. Screen flip, scene view, camera position and
        /// screen size have no matching field there.
        /// </summary>
        public static readonly int TBT_SCREEN_FLIP = Shader.PropertyToID ("TBT_SCREEN_FLIP");
        public static readonly int TBT_IS_SCENE_VIEW = Shader.PropertyToID ("TBT_IS_SCENE_VIEW");
        public static readonly int TBT_SHADE_HUE_OFFSET = Shader.PropertyToID ("TBT_SHADE_HUE_OFFSET");
        public static readonly int TBT_SHADE_SATURATION_OFFSET = Shader.PropertyToID ("TBT_SHADE_SATURATION_OFFSET");
        public static readonly int TBT_SHADE_LUMINOSITY_OFFSET = Shader.PropertyToID ("TBT_SHADE_LUMINOSITY_OFFSET");
        public static readonly int TBT_OUTLINE_HUE_OFFSET = Shader.PropertyToID ("TBT_OUTLINE_HUE_OFFSET");
        public static readonly int TBT_OUTLINE_SATURATION_OFFSET = Shader.PropertyToID ("TBT_OUTLINE_SATURATION_OFFSET");
        public static readonly int TBT_OUTLINE_LUMINOSITY_OFFSET = Shader.PropertyToID ("TBT_OUTLINE_LUMINOSITY_OFFSET");
        public static readonly int TBT_OUTLINE_WIDTH_OVERALL_RATE = Shader.PropertyToID ("TBT_OUTLINE_WIDTH_OVERALL_RATE");

        public static readonly int TBT_SHADOW_AREA_THR = Shader.PropertyToID ("TBT_SHADOW_AREA_THR");
        public static readonly int TBT_CAMERA_POS = Shader.PropertyToID ("TBT_CAMERA_POS");
        public static readonly int TBT_SCREEN_WH = Shader.PropertyToID ("TBT_SCREEN_WH");

        public const string CaltenexPreCamName = "CaltenexPreCam";
        public const string ScreenColorTextureName = "ScreenColorTexture";

        public const string RaldaVoPath = "Assets/RaldaVo";
        /// <summary>
        /// Const concatenation resolves at compile time to Assets/RaldaVo/GlobalShaderParams.
        /// </summary>
        public const string GlobalShaderParamsPath = RaldaVoPath + "/GlobalShaderParams";
        public const string OutlineDictionaryBuilderPath = RaldaVoPath + "/Outline";
        public const string OutlineDictionaryCommonDir = "OutlineDictionaries";
        /// <summary>
        /// This is a property, not a const, because it reads Application.platform on each access. A
        /// Windows standalone player gets Windows64, while the Editor on Windows, which reports
        /// WindowsEditor, and every other platform get Unknown.
        /// </summary>
        public static string OutlinePlatformDir
        {
            get
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return "Windows64";
                }

                return "Unknown";
            }
        }
        /// <summary>
        /// Resolves to Assets/RaldaVo/Outline/Resources/OutlineDictionaries. The last folder
        /// matches OutlineDictionaryCommonDir but is typed out again rather than built from it.
        /// </summary>
        public const string OutlineDictionaryPath = OutlineDictionaryBuilderPath + "/Resources/OutlineDictionaries";

        /// <summary>
        /// Resolves to Assets/RaldaVo/GPUInstancing.
        /// </summary>
        public const string MaterialPropertyBlockSetupperPath = RaldaVoPath + "/GPUInstancing";

        /// <summary>
        /// Unlike the rest of the class, these four are mutable statics shared by every caller, so
        /// a value written by one caller is seen by all others until it is overwritten. They start
        /// at zero and empty strings.
        /// </summary>
        public static float progressPhaseAmount = 0.0f;
        public static float progressPhaseOffset = 0.0f;
        public static string progressDialogName = string.Empty;
        public static string progressDialogText = string.Empty;
    }
}
