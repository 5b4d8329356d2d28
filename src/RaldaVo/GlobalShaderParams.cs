/*
 * Holds tuning values for outline and hatching as a ScriptableObject asset that can be made from
 * the Create menu. It has two sets of five distance thresholds, each with a matching rate, plus
 * colour, lighting and offset values and references to the outline shaders and compute shader.
 * Nothing here reads or checks the values; Header, Space and Range only shape the Inspector.
 */
using UnityEngine;

namespace RaldaVo
{
    /// <summary>
    /// order = 1 sets where this entry sits within the RaldaVo submenu of the Create menu, and
    /// fileName is the default name given to a new asset.
    /// </summary>
    [CreateAssetMenu (fileName = "GlobalShaderParams" , menuName = "RaldaVo/GlobalShaderParams" , order = 1)]
    public class GlobalShaderParams : ScriptableObject
    {
        [SerializeField , Header ("Outline Distance / Rate")]
        public float OutlineNearDistance = 0.0f;
        [SerializeField]
        public float OutlineNearMidDistance = 2.5f;
        [SerializeField]
        public float OutlineMidDistance = 5.0f;
        [SerializeField]
        public float OutlineFarMidDistance = 7.5f;
        [SerializeField]
        public float OutlineFalloffDistance = 10.0f;
        [SerializeField , Range (0 , 2f)]
        public float OutlineNearRate = 1.0f;
        [SerializeField , Range (0 , 2f)]
        public float OutlineNearMidRate = 0.75f;
        [SerializeField , Range (0 , 2f)]
        public float OutlineMidRate = 0.5f;
        [SerializeField , Range (0 , 2f)]
        public float OutlineFarMidRate = 0.25f;
        /// <summary>
        /// Range only clamps the Inspector slider, so values set from script or stored in the asset
        /// are not clamped. Unlike the other four rates, the falloff default of 2 lies above the
        /// near rate.
        /// </summary>
        [SerializeField , Range (0 , 2f)]
        public float OutlineFalloffRate = 2.0f;

        [SerializeField , Header ("Hatching Distance / Rate")]
        public float HatchingNearDistance = 0.0f;
        [SerializeField]
        public float HatchingNearMidDistance = 2.5f;
        [SerializeField]
        public float HatchingMidDistance = 5.0f;
        [SerializeField]
        public float HatchingFarMidDistance = 7.5f;
        [SerializeField]
        public float HatchingFalloffDistance = 10.0f;
        [SerializeField , Range (0 , 2f)]
        public float HatchingNearRate = 1.0f;
        [SerializeField , Range (0 , 2f)]
        public float HatchingNearMidRate = 0.75f;
        [SerializeField , Range (0 , 2f)]
        public float HatchingMidRate = 0.5f;
        [SerializeField , Range (0 , 2f)]
        public float HatchingFarMidRate = 0.25f;
        [SerializeField , Range (0 , 2f)]
        public float HatchingFalloffRate = 2.0f;
        [SerializeField , Range (-1f , 1f) , Space (15)]
        public float HatchingFalloffOffset = 0.1f;

        [SerializeField , Header ("Outline")]
        [Range (-0.01f , 0.01f)]
        public float OutlineDepthOffset = 0.00009f;
 /// <summary>
 /// Unity serializes public fields even without SerializeField, so these values still persist in
 /// the asset.
 /// </summary>
 [Range (-100 , 100f)]
        public float OutlineHueOffset = 0.0f;
        [Range (-100 , 100f)]
        public float OutlineLuminosityOffset = 0;
        [SerializeField , Space (15)]
        public Texture2D LineTexture = null;

        [Header ("Lighting")]
        [Range (-10 , 10)]
        public float LightOffsetRate = 0.4f;
        [Range (0 , 10)]
        public float AmbientOffsetRate = 0.5f;
        /// <summary>
        /// This field has no Range, so the Inspector accepts any value.
        /// </summary>
        public float TextureSwitchBrightness = 0.2f;
        [Range (0 , 1f)]
        public float ShadowAreaThr = 0.5f;

        [Range (-100 , 100f) , Header ("Shade Offset")]
        public float ShadeHueOffset = -30.0f;
        [Range (-100 , 100f)]
        public float ShadeSaturationOffset = -15;
        [Range (-100 , 100f)]
        public float ShadeLuminosityOffset = -15;

        [Range (-100 , 100f)]
        public float OutlineSaturationOffset = 50;
        [Range (0 , 5f)]
        public float OutlineWidthOverallRate = 2;
        [Range (0 , 1f)]
        public float MaxOutlineRate = 0.5f;
        /// <summary>
        /// All four shader references default to null and stay null until they are assigned in the
        /// asset.
        /// </summary>
        public Shader outlineShader = null;
        public Shader triangleExtractionShader = null;
        public ComputeShader outlineShaderUtil = null;
        public Shader triangleClearShader = null;
    }
}
