/*
 * Connects the camera on this object to the global RaldaVo script. Awake finds or creates that
 * script, copies the outline and hatching flags and the shared parameters into it, gives it this
 * camera and initializes it. After that, the camera's pre- and post-render callbacks are passed on
 * to it every frame, and OnDestroy releases the camera reference.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace BRIMELIN
{
    /// <summary>
    /// Order -1 runs this Awake before scripts with the default order, so the global script is set
    /// up early.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class RaldaVoResolver : MonoBehaviour
    {
        [SerializeField]
        RaldaVoResolverData data;

        [SerializeField]
        RaldaVo.GlobalShaderParams globalShaderParams;

        RaldaVo.GlobalShaderScript globalShaderScript;


        void Awake()
        {
            SetupGlobalShaderScript();
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        void OnDestroy()
        {
            // Uses Unity's object check, so a destroyed global script is skipped as well.
            if (globalShaderScript && globalShaderScript.MyCam == GetComponent<Camera>())
            {
                globalShaderScript.MyCam = null;
            }
        }

        void OnPreRender()
        {
            if (globalShaderScript)
            {
                globalShaderScript.OnPreRender();
            }
        }

        void OnPostRender()
        {
            if (globalShaderScript)
            {
                globalShaderScript.OnPostRender();
            }
        }

        bool EnableOutline { get { return data.EnableOutline; } }
        bool EnableHatching { get { return data.EnableHatching; } }

        void SetupGlobalShaderScript()
        {
            globalShaderScript = RaldaVo.GlobalShaderScript.GetInstance();
            if (globalShaderScript == null)
            {
                // Created only when none exists, and kept across scene loads so later resolvers
                // reuse the same one.
                var globalObj = new GameObject("RaldaVo");
                globalShaderScript = globalObj.AddComponent<RaldaVo.GlobalShaderScript>();
                GameObject.DontDestroyOnLoad(globalObj);
            }

            // Flags are only ever switched on here; a false value leaves the global script's
            // current setting unchanged.
            if (EnableOutline)
            {
                globalShaderScript.enableOutline = true;
            }

            if (EnableHatching)
            {
                globalShaderScript.enableHatching = true;
            }
            if (globalShaderParams)
            {
                globalShaderScript.param = globalShaderParams;
            }

            globalShaderScript.MyCam = GetComponent<Camera>();

            globalShaderScript.Initialize();
        }
    }
}
