/*
 * Holds alternative models, the direct children of this object, and shows one at a time. The
 * Models getter builds the child array on first use; ChangeModel hides the current model and shows
 * the next, wrapping around.
 */
using UnityEngine;

namespace BRIMELIN {
/// <summary>
/// モデル切り替えなどをテストするコンポーネント
/// </summary>
public class MeshStatsTarget : MonoBehaviour
{
    GameObject[] models;
    public GameObject[] Models
    {
        get
        {
            if (models.IsNullOrEmpty() && transform.childCount > 0)
            {
                models = new GameObject[transform.childCount];

                int i = 0;
                foreach (Transform child in transform)
                {
                    models[i++] = child.gameObject;
                }
            }

            return models;
        }
    }

    int index = 0;

    /// <summary>
    /// モデルを切り替えるメソッド(ゲストモデルによるテスト用)
    /// </summary>
    public void ChangeModel()
    {
        // 認識用モデルが作られていない、もしくはモデルが一つしかない場合は処理しない
        if (models.IsNullOrEmpty())
        {
            // ChangeModel reads the field rather than the Models property, so it returns here
            // until Models has been read once, as MeshStats.Start does.
            return;
        }
        if (models.Length == 1)
        {
            return;
        }

        models[index].SetActive(false);

        // インクリメント
        index = ++index % models.Length;

        // The index wraps modulo the count: with three models, 2 becomes 3 % 3 = 0 and the first
        // model shows again.
        models[index].SetActive(true);

    }
}
}
