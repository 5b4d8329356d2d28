/*
 * Debug fly mode switched by a key. While it is on, the object's movement components, colliders
 * and gravity are off and its Rigidbody is pushed along the camera's level facing at a speed
 * raised and lowered by two keys. Every Unity callback here returns at once in non-debug builds.
 * Start caches the camera, colliders, Rigidbody and the behaviours to suspend, and registers a
 * speed window with IMGUIWindowOwner. Update watches the toggle key, ToggleEnableFlyThrough flips
 * all cached state together, and FixedUpdate runs the movement.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;

namespace BRIMELIN {
/// <summary>
/// 飛行モード（デバッグ用）.
/// </summary>
public class FlyThroughController : MonoBehaviour
{
    [SerializeField]
    KeyCode keyChangeFlyThrough = KeyCode.F;
    [SerializeField]
    KeyCode keyAccelerate = KeyCode.X;
    [SerializeField]
    KeyCode keyDecelerate = KeyCode.Z;

    [SerializeField]
    float upDownSpeed = 5f;             // 上下速度.
    [SerializeField]
    float maxMoveSpeed = 5f;            // 移動の最高速度.
    [SerializeField]
    float turnSpeed = 5f;               // 回転速度.
    [SerializeField]
    float accelerate = 2f;              // 移動の加速度
    [SerializeField]
    float decelerate = 3f;              // 移動の減速度.

    bool enableFlyThrough;              // 飛行モードがONか.
    float moveSpeed;                    // 現在の移動速度
    Transform targetCamera;             // 移動の向きを決めるカメラ.
    Vector3 move = Vector3.zero;        // 移動
    Collider[] colliders;               // コライダー.飛行モードのON/OFFで切り替え.
    Rigidbody rigidBody;                // リジッドボディ.
    /// <summary>
    /// Filled by AddBehaviour in Start with whichever of the listed movement components exist; each
    /// is disabled while flying and enabled again afterwards.
    /// </summary>
    List<Behaviour> behaviours;         // コンポーネント.

    IMGUIWindowOwner windowOwner;           // GUIの管理者.
    int windowID;                           // 表示のID

    // Use this for initialization
    void Start()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        targetCamera = Camera.main.transform;
        colliders = GetComponentsInChildren<Collider>();
        rigidBody = GetComponent<Rigidbody>();

        behaviours = new List<Behaviour>();

        // 無効化するコンポーネントを取得しておく.
        AddBehaviour<PlayerController>();
        AddBehaviour<CharacterMovement>();
        AddBehaviour<PlayerCharacterMovement>();
        AddBehaviour<UnityEngine.AI.NavMeshAgent>();

        // GUIに表示
        // GUIWindow
        windowOwner = IMGUIWindowOwner.Instance;
        if (windowOwner)
        {
            // GUIを表示する場所を計算する
            Vector2 windowISize = windowOwner.GuiScreenSize;
            Vector2 windowPSize = new Vector2(200, 48);

            // Bottom-centered in the owner's GUI units: with a 1600x900 GUI size the 200x48 window
            // sits at (700, 852).
            Rect rect = new Rect((windowISize.x - windowPSize.x) / 2, windowISize.y - windowPSize.y, windowPSize.x, windowPSize.y);
            var entry = new IMGUIWindowOwner.Entry(rect, "Fly Through", WindowCallback);    // エントリー
            // enableFlyThrough is still false here, so the window starts hidden and only
            // ToggleEnableFlyThrough shows it.
            entry.visible = enableFlyThrough;
            windowID = windowOwner.AddEntry(entry);
        }
    }

    // 標準アップデート
    void Update()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        // The key is polled in Update because GetKeyDown holds for one rendered frame and can be
        // missed between FixedUpdate steps.
        if (Input.GetKeyDown(keyChangeFlyThrough))
        {
            ToggleEnableFlyThrough();
        }
    }

    /// <summary>
    ///  物理挙動用アップデート
    /// </summary>
    void FixedUpdate()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        UpdateFlyThrough();
    }

    /// <summary>
    /// 飛行モードを切り替える
    /// </summary>
    void ToggleEnableFlyThrough()
    {
        enableFlyThrough = !enableFlyThrough;
        // Each switch starts from standstill, so speed does not carry over from one flight to the
        // next.
        moveSpeed = 0;

        if (behaviours != null)
        {
            foreach (var behaviour in behaviours)
            {
                behaviour.enabled = !enableFlyThrough;
            }
        }
        if (colliders != null)
        {
            foreach (var collider in colliders)
            {
                collider.enabled = !enableFlyThrough;
            }
        }
        if (rigidBody)
        {
            rigidBody.useGravity = !enableFlyThrough;
        }
        if (windowOwner)
        {
            windowOwner.GetEntry(windowID).visible = enableFlyThrough;
        }
    }

    /// <summary>
    /// 飛行移動の更新
    /// </summary>
    void UpdateFlyThrough()
    {
        if (!enableFlyThrough)
        {
            return;
        }
        if (targetCamera == null)
        {
            return;
        }
        if (rigidBody == null)
        {
            return;
        }

        // Cross platform controller
        var direction = Vector2.zero;
        direction.x = CrossPlatformInputManager.GetAxis(InputAlias.Horizontal);
        direction.y = CrossPlatformInputManager.GetAxis(InputAlias.Vertical);
        // Normalizing couples the axes: with both held, the vertical value drops from 1 to about
        // 0.707, so diagonal input climbs more slowly.
        direction.Normalize();

        if (direction.y != 0)
        {
            // The vertical input axis moves the object straight up or down, not forward.
            transform.Translate(Vector3.up * direction.y * upDownSpeed * Time.deltaTime);
        }

        // 移動スピードを変動
        if (Input.GetKey(keyAccelerate))
        {
            // With the defaults, holding the accelerate key adds 2 per second up to the cap of 5,
            // and the decelerate key removes 3 per second down to 0; with neither key held the
            // speed is kept.
            moveSpeed += accelerate * Time.deltaTime;
            if (moveSpeed > maxMoveSpeed)
            {
                moveSpeed = maxMoveSpeed;
            }
        }
        else if (Input.GetKey(keyDecelerate))
        {
            moveSpeed -= decelerate * Time.deltaTime;
            if (moveSpeed < 0)
            {
                moveSpeed = 0;
            }
        }

        // 移動するベクトルを作る
        Vector3 forward;
        { // カメラの向いている方向を水平方向に作る
            // Zeroing Y keeps the motion level: a camera forward of (0.6, -0.8, 0) flattens to
            // (0.6, 0, 0) and normalizes to (1, 0, 0).
            var vector = Vector3.Scale(targetCamera.forward, new Vector3(1, 0, 1));
            forward = vector.normalized;
        }
        // Dividing by the step time scales the force to the step length; at speed 5 and a 0.02 s
        // fixed step the force magnitude is 250.
        move = forward * moveSpeed / Time.deltaTime;

        // 移動
        rigidBody.AddForce(move);

        // 回転
        var rotation = Quaternion.LookRotation(forward);
        var deltaAngle = Quaternion.Angle(transform.rotation, rotation);
        if (deltaAngle != 0)
        {
            // Each step closes the fraction turnSpeed * deltaTime of the remaining angle, 5 * 0.02
            // = 0.1 with the defaults, so the body eases round to face its direction of travel.
            rigidBody.rotation = Quaternion.Slerp(transform.rotation, rotation, turnSpeed * Time.deltaTime);
        }
    }

    void WindowCallback(int windowID)
    {
        GUILayout.Label(string.Format("moveSpeed = {0:f2}", moveSpeed));
        GUI.DragWindow();
    }

    /// <summary>
    /// コンポーネントを取得して管理リストにAddする
    /// </summary>
    void AddBehaviour<T>() where T : Behaviour
    {
        // Searches this object and its children and keeps the first match; types that are absent
        // are skipped rather than stored as null.
        var b = GetComponentInChildren<T>();
        if (b)
        {
            behaviours.Add(b);
        }
    }
}
}
