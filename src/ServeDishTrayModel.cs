/*
 * Shows a covered plate while the serve order list has any entries and hides it otherwise; the
 * cover and plate are instantiated once in Start and toggled every frame.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 料理の提供注文に応じて、料理が見えないように皿に蓋をする
    /// </summary>
    public class ServeDishTrayModel : MonoBehaviour
    {
        /// <summary>
        /// 提供中の注文リスト
        /// </summary>
        [SerializeField]
        private OrderList serveList;

        /// <summary>
        /// 料理が見えなくなる蓋
        /// </summary>
        [SerializeField]
        private GameObject coverPrefab;

        /// <summary>
        /// 蓋をした料理皿
        /// </summary>
        [SerializeField]
        private GameObject platePrefab;

        private GameObject coverObj;

        private GameObject plateObj;

        private void Start()
        {
            var parent = transform;
            coverObj = Object.Instantiate(coverPrefab, parent, false);
            plateObj = Object.Instantiate(platePrefab, parent, false);

            // Applied at once, so the objects match the list before the first Update.
            ApplayServeOrder();
        }

        /// <summary>
        /// 提供注文の数に従って料理の提供準備モデルを表示する
        /// </summary>
        private void Update()
        {
            ApplayServeOrder();
        }

        /// <summary>
        /// 提供注文の数に従って料理の提供準備モデルを表示する
        /// </summary>
        private void ApplayServeOrder()
        {
            // Both objects switch together: any count above zero shows them and zero hides them,
            // whatever the number of orders.
            if (serveList.List.Count > 0)
            {
                coverObj.SetActive(true);
                plateObj.SetActive(true);
            }
            else
            {
                coverObj.SetActive(false);
                plateObj.SetActive(false);
            }
        }
    }
}
