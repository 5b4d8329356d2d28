/*
 * Moves the foodstuffs the player carries into stock storage, capped per item by the inventory's
 * stock limit, then shows a localized notification with a storage sound. Store runs these two
 * steps in that order, and CheckPlayerItem lets callers test first whether the player carries
 * anything.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class StockFoodManager : SingletonMonoBehaviour<StockFoodManager>
    {
        /// <summary>
        /// テキスト参照コンポーネント
        /// </summary>
        [SerializeField]
        private LocalizedTextReference textReference;

        /// <summary>
        /// 収納時のSE識別ID
        /// </summary>
        private readonly string OpenSE = "CafeStorage";

        /// <summary>
        /// 保管食材収納メッセージを表示、収納する
        /// </summary>
        /// <param name="timing">メッセージの表示間隔</param>
        /// <param name="callback">メッセージ決定時のコールバック</param>
        public void Store(DialogueManager.Timing timing = DialogueManager.Timing.NoWait, System.Action<int> callback = null)
        {
            // 食材を収納する
            this.StorePlayerItem();
            
            // メッセージ表示
            this.CreateDialog(timing, callback);
        }

        /// <summary>
        /// 保管食材収納可能かをチェック
        /// </summary>
        public bool CheckPlayerItem()
        {
            ItemDataFoodstuff[] foodstuffs = SingletonMonoBehaviour<ItemInventory>.Instance.PlayerFoodstuffList;
            // True when the player's foodstuff list has at least one entry.
            return (foodstuffs.Length != 0);
        }

        /// <summary>
        /// ストレージへ食材を格納する
        /// </summary>
        public void StorePlayerItem()
        {
            ItemDataFoodstuff[] foodstuffs = SingletonMonoBehaviour<ItemInventory>.Instance.PlayerFoodstuffList;
            int stockMax = SingletonMonoBehaviour<ItemInventory>.Instance.ItemStockFoodStuffMax;

            for(int i = 0; i < foodstuffs.Length; i++)
            {
                ItemDataFoodstuff playerItem = foodstuffs[i];

                // This lookup with the false flag gives the amount already held; the count is zero
                // when nothing is found.
                var invStockItem = SingletonMonoBehaviour<ItemInventory>.Instance.FindFoodstuff(playerItem, false);

                // ストックしてる数
                var count = (invStockItem == null) ? 0 : invStockItem.Count;

                // ストック上限を超えるか
                bool isOver = (count + playerItem.Count) > stockMax;
                // 返すアイテム数
                int returnCount = (!isOver) ? playerItem.Count : stockMax - count;

                // The whole carried count moves when it fits, otherwise only what fills the stock
                // to stockMax: with stockMax 99, 95 in stock and 10 carried, 4 move and 6 stay
                // with the player. A full stock gives 0, and the item is skipped.
                if(returnCount <= 0)
                {
                    continue;
                }

                var returnItem = new ItemDataFoodstuff(playerItem.ProducedFoodstuff, returnCount);

                // The same amount is added with the false flag, the one used for the lookup above,
                // and removed with true.
                SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff(returnItem, false);
                SingletonMonoBehaviour<ItemInventory>.Instance.RemoveFoodstuff(returnItem, true);
            }
        }

        /// <summary>
        /// メッセージを生成する
        /// </summary>
        private void CreateDialog(DialogueManager.Timing timing, System.Action<int> callback)
        {
            var obj = new DialogueNotificationElement();
            this.textReference.TextID = "MenuStock_Message";
            string text = LocalizedTextRepository.Find(this.textReference);
            obj.MessageText = text;
            obj.OpenSE = this.OpenSE;
            // Store's callback, null by default, is handed on as the dialog's enter callback; the
            // dialog is shown even when nothing was moved.
            obj.SetOnEnterCallback(callback);
            SingletonMonoBehaviour<DialogueManager>.Instance.CreateNotificationDialog(obj, timing);
        }
    }
}
