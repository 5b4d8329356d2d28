/*
 * Mesh and shadow test bench. On Start it finds every MeshStatsTarget under this object, shows
 * only the first model of each, counts vertices and triangles per model and in total, and writes
 * the summary into a UI Text. Callbacks wired from dropdowns, a slider and toggles change the
 * light's shadow type, the global shadow resolution and distance, receive-shadows on target
 * renderers and the panel's visibility. Awake first sets those controls to match the current
 * settings. Update moves the main camera with the input axes, and Tab moves every target on to its
 * next model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace BRIMELIN {
public class MeshStats : MonoBehaviour
{
    [SerializeField]
    GameObject statsPanel;
    [SerializeField]
    Text statsText;
    [SerializeField]
    Dropdown shadowDropdown;
    [SerializeField]
    Dropdown shadowResDropdown;
    [SerializeField]
    Slider shadowDistanceSlider;
    [SerializeField]
    Text shadowDistanceText;
    [SerializeField]
    Light targetLight;
    [SerializeField]
    float cameraSpeed = 0.05f;

    StringBuilder stringBuilder = new StringBuilder();

    MeshStatsTarget[] meshStatsTargets;



    // Dropdown behaviour methods
    public void OnValueChangedShadow(int value)
    {
        // The dropdown index is cast straight to the enum, so the option order must match
        // LightShadows: None, Hard, Soft.
        targetLight.shadows = (LightShadows)value;
    }
    public void OnValueChangedShadowResolution(int value)
    {
        // The same rule applies here: option i must correspond to ShadowResolution value i.
        QualitySettings.shadowResolution = (ShadowResolution)value;
    }

    // Slider event
    public void OnValueChangedShadowDistance(float value)
    {
        QualitySettings.shadowDistance = value;

        UpdateShadowDistanceText(value);
    }

    // Toggle event (Receive Shadow)
    public void OnValueChangedReceiveShadow(bool value)
    {
        // Without the includeInactive flag, only active targets and renderers are found, so models
        // that ChangeModel has switched off keep their previous setting.
        var targets = GetComponentsInChildren<MeshStatsTarget>();
        foreach (var target in targets)
        {
            var obj = target.gameObject;
            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                renderer.receiveShadows = value;
            }
        }
    }

    // Toggle event (Visible Stats)
    public void OnValueChangedVisibleStats(bool value)
    {
        statsPanel.SetActive(value);
    }


    void Awake()
    {

        // Dropdownの初期表示を変更
        if (shadowDropdown)
        {
            // The controls start out matching the current light and quality settings rather than
            // their authored values.
            shadowDropdown.value = (int)targetLight.shadows;
        }

        if (shadowResDropdown)
        {
            shadowResDropdown.value = (int)QualitySettings.shadowResolution;
        }

        // slider
        if (shadowDistanceSlider)
        {
            var distance = QualitySettings.shadowDistance;
            shadowDistanceSlider.value = distance;
            UpdateShadowDistanceText(distance);
        }
    }

    // Use this for initialization
    void Start()
    {
        int allVerts = 0;
        int allTris = 0;

        stringBuilder.Length = 0;

        meshStatsTargets = GetComponentsInChildren<MeshStatsTarget>();
        foreach (var meshStatsTarget in meshStatsTargets)
        {
            // Targets without models are logged by name and left out of the totals, yet they still
            // count in the object line written below.
            if (meshStatsTarget.Models.IsNullOrEmpty())
            {
                Debug.Log(meshStatsTarget.name);
                continue;
            }
            for (int i = 0, count = meshStatsTarget.Models.Length; i < count; i++)
            {
                var obj = meshStatsTarget.Models[i];
                // Exactly one model per target is visible at the start, which matches the index 0
                // that MeshStatsTarget.ChangeModel starts from.
                obj.SetActive(i == 0);  // 最初のものだけをアクティベート

                // vert, trisの計算
                int verts = 0, tris = 0;
                // GetMeshes is called with includeInactive set, so models just hidden above still
                // report their full size.
                GetMeshCount(obj, ref verts, ref tris);

                // Stats用テキストの整形
                stringBuilder.AppendFormat("- {0}: ", obj.name.Replace("Holder", string.Empty));
                // "Holder" is removed from names for display, so "BodyHolder" shows as "Body";
                // counts are right-aligned in six characters with thousands separators, so 12345
                // prints as "12,345".
                stringBuilder.AppendFormat("{0,6:#,0} verts, ", verts);
                stringBuilder.AppendFormat("{0,6:#,0} tris\n", tris);

                allVerts += verts;
                allTris += tris;
            }
        }


        if (statsText)
        {
            var text = stringBuilder.ToString();

            // The per-model lines are lifted out first, so the header with the object count and
            // totals can be written above them in the same builder.
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0} objects\n", meshStatsTargets.Length);
            stringBuilder.AppendFormat("{0,7:#,0} verts, ", allVerts);
            stringBuilder.AppendFormat("{0,7:#,0} tris\n", allTris);
            stringBuilder.Append(text);

            statsText.text = stringBuilder.ToString();
        }
    }

    void Update()
    {

        var h = Input.GetAxis("Horizontal");
        var v = Input.GetAxis("Vertical");

        var pos = Camera.main.transform.position;

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            foreach (var meshStatsTarget in meshStatsTargets)
            {
                meshStatsTarget.ChangeModel();
            }
        }
        else
        {
            // Shift with the vertical axis moves the camera in depth instead of height; each frame
            // the position changes by cameraSpeed times the axis value, not scaled by frame time.
            if (Input.GetKey(KeyCode.LeftShift) && v != 0)
            {
                pos.z += cameraSpeed * v;
            }
            else
            {
                if (h != 0)
                {
                    pos.x += cameraSpeed * h;
                }
                if (v != 0)
                {
                    pos.y += cameraSpeed * v;
                }
            }
        }

        Camera.main.transform.position = pos;
    }

    void GetMeshCount(GameObject obj, ref int verts, ref int tris)
    {
        var meshes = GetMeshes(obj, true);
        foreach (var mesh in meshes)
        {
            verts += mesh.vertexCount;
            // A triangle index array holds three entries per triangle, so 36 indices count as 12
            // triangles.
            tris += mesh.triangles.Length / 3;
        }
    }

    Mesh[] GetMeshes(GameObject obj, bool includeInactive)
    {
        // Skinned and plain mesh renderers are both gathered, so animated and static geometry are
        // counted alike.
        var smrs = obj.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive);
        var mfs = obj.GetComponentsInChildren<MeshFilter>(includeInactive);

        int meshCount = 0;
        meshCount += (smrs == null ? 0 : smrs.Length);
        meshCount += (mfs == null ? 0 : mfs.Length);

        var meshes = new Mesh[meshCount];
        int count = 0;

        foreach (var smr in smrs)
        {
            meshes[count++] = smr.sharedMesh;
        }

        foreach (var mf in mfs)
        {
            meshes[count++] = mf.sharedMesh;
        }

        return meshes;
    }

    void UpdateShadowDistanceText(float value)
    {
        if (shadowDistanceText)
        {
            shadowDistanceText.text = string.Format("Shadow Distance: {0:f1}", value);
        }
    }
}
}
