/*
 * Lists customer reviews from the OrderHistory singleton in two modes. LoadMenuItem wraps each
 * history entry in OrderInfo with its history index and sizes the list. SetMenuItem then fills the
 * elements either from the whole list in its current sort order or, once UpdateReview picks a
 * dish, from only that dish's newest reviews. The navigation overrides move the cursor under
 * itemParent while the base class runs, then attach it to the selected element's CursorParent.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuReviewList : ItemListVertical<ReviewListElement>
    {
        [SerializeField]
        private LocalizedTextReference reviewReference;

        [SerializeField]
        private MenuSortText sortText;

        [SerializeField]
        private EvaluationToPoint evalToPoint;

        [SerializeField]
        private Sprite mobCharacterIcon;

        /// <summary>
        /// Holds OrderInfo in display order; Sort reorders it, while each orderIndex keeps the
        /// entry's position in OrderHistory.
        /// </summary>
        private OrderInfo[] orderList;
        private Dish currentDish;
        // Only the cafe menu page chooses a dish; the review scene never does and lists the whole history in its sort order.
        private bool isDishReview;

        /// <summary>
        /// Length of the full history snapshot, not of the filtered reviews.
        /// </summary>
        public int OrderCount
        {
            get
            {
                return orderList.Length;
            }
        }

        #region PublicMethod
        // Cafeシーンの時点から初期化できるように
        // シーンロード中の要素はIsActivate扱いになるので
        // laterで生成させる保険とする
        public void InitList()
        {
            Initialize();
        }

        /// <summary>
        /// The dish and mode flag are kept so later SetMenuItem calls keep filtering by that dish.
        /// </summary>
        public void UpdateReview(Dish dish)
        {
            // 選択中のレシピを記憶させて、再生成時も使用する
            currentDish = dish;
            isDishReview = true;

            SetMenuItem();
        }

        /// <summary>
        /// sign is passed to MenuSortText to pick the next sort type. New orders by history index
        /// descending and Old ascending; any other type leaves the order as it is. With isReload
        /// false, only the array is sorted.
        /// </summary>
        public void Sort(int sign, bool isReload = true)
        {
            sortText.SetNext(sign);
            switch (sortText.CurrentType)
            {
                case MenuSortText.SortType.New:
                    // Subtraction works as a comparer here because the indexes are non-negative
                    // array positions and cannot overflow.
                    Array.Sort(orderList, (a, b) => (b.orderIndex - a.orderIndex));
                    break;

                case MenuSortText.SortType.Old:
                    Array.Sort(orderList, (a, b) => (a.orderIndex - b.orderIndex));
                    break;
            }

            if (isReload)
            {
                SetMenuItem();
                SetCursorParent();
            }
        }

        public ReviewListElement GetCurrentElement()
        {
            if (menuItems.Length == 0)
            {
                return null;
            }

            return menuItems[currentListIndex];
        }

        public Order GetCurrentOrder()
        {
            if (orderList.Length == 0)
            {
                return null;
            }

            // Reads orderList at the cursor position in its current sort order.
            return orderList[currentListIndex].order;
        }

        public override bool UpdateListVertical()
        {
            // The cursor is moved back under itemParent while the base class moves the selection,
            // then reattached to the newly selected element.
            cursor.SetParent(itemParent);
            bool result = base.UpdateListVertical();
            SetCursorParent();

            return result;
        }

        public override bool UpdateListHorizontal()
        {
            cursor.SetParent(itemParent);
            var result = base.UpdateListHorizontal();
            SetCursorParent();

            return result;
        }

        protected override void CheckMenuItemArray()
        {
            cursor.SetParent(itemParent);
            base.CheckMenuItemArray();
        }

        #endregion

        #region PrivateMethod

        protected override void LoadMenuItem()
        {
            orderList = null;
            var historyCount = SingletonMonoBehaviour<OrderHistory>.Instance.Count;
            // Rebuilt from OrderHistory on every load so new orders appear; orderIndex records
            // each entry's position there.
            orderList = new OrderInfo[historyCount];

            for (int i = 0; i < historyCount; i++)
            {
                orderList[i] = new OrderInfo();
                orderList[i].order = SingletonMonoBehaviour<OrderHistory>.Instance[i];
                orderList[i].orderIndex = i;
            }

            // Dish review mode uses ReviewCountMax (3) elements; otherwise there is one per
            // history entry.
            CreateArrayLength = isDishReview ? ReviewCountMax : historyCount;
        }

        // 履歴から欲しい一部を取り出して、現在のレシピの結果だけ表示
        protected override void SetMenuItem()
        {
            if (menuItems == null)
            {
                return;
            }

            // 非表示に
            for (int i = 0; i < menuItems.Length; i++)
            {
                // All elements are hidden first, so any left without data stay hidden.
                menuItems[i].gameObject.SetActive(false);
            }

            // 現在のレシピに当てはまる
            var recentInfo = isDishReview ? GetRecentOrderInfo() : orderList;
            // 一件もないまま選んだらスキップ
            if (recentInfo == null)
            {
                // A null result means no dish is chosen, so every element stays hidden.
                return;
            }

            for (int i = 0; i < menuItems.Length; i++)
            {
                // Stops once the data runs out. With 5 elements and 2 matching reviews, elements 2
                // to 4 stay hidden.
                if (!(i < recentInfo.Length))
                {
                    return;
                }

                // 引数の要素だけ表示
                var element = menuItems[i];
                element.gameObject.SetActive(true);

                // orderIndex, not i, is passed on, so the comment is looked up by the entry's
                // place in OrderHistory whatever the display order.
                int index = recentInfo[i].orderIndex;
                var order = recentInfo[i].order;
                // キャラ名, 
                element.CharaName.text = order.customer.GetLocalizedName();
                // 評価
                int point = evalToPoint.Point(order.evaluation);
                element.PointSetter.SetPoint(point);
                // 一言コメント
                // 完食など、日にちのテキストを設定するかどうか
                int gameDays = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Days;
                element.Comment.text = GetComment(gameDays, index);

                // キャラアイコン
                Sprite image = order.customer.characterIcon;
                // mob用のアイコン代用措置
                element.CharaImage.sprite = !image ? mobCharacterIcon : image;
                // The icon falls back to mobCharacterIcon when the customer has none, using
                // Unity's ! check, and is then resized to the sprite's native size.
                element.CharaImage.SetNativeSize();
            }
        }

        private string GetComment(int gameDays, int orderIndex)
        {
            // The comment key depends on the current game day and the history index. The order's
            // recipe is stored in ConversationParameter before the text is parsed, and
            // NoneMetaString is the parsed text with its tags removed.
            var randStr = SingletonMonoBehaviour<OrderHistory>.Instance.GetComment(gameDays, orderIndex);
            var comment = LocalizedTextRepository.Find(randStr);

            // 参照して料理の名前も反映
            Order order = SingletonMonoBehaviour<OrderHistory>.Instance[orderIndex];
            SingletonMonoBehaviour<ConversationParameter>.Instance.dishNameRecipe = order.ateDish.Recipe;
            var parser = new Utage.TextParser(comment, true);

            return parser.NoneMetaString;
        }

        private void SetCursorParent()
        {
            var element = GetCurrentElement();
            if (element == null)
            {
                return;
            }

            cursor.SetParent(element.CursorParent);

            // Zeroing y lines the cursor up vertically with the element it now sits under, keeping
            // its x.
            Vector3 pos = cursor.localPosition;
            pos.y = 0.0f;
            cursor.localPosition = pos;
        }

        private OrderInfo[] GetRecentOrderInfo()
        {
            if (currentDish == null)
            {
                return null;
            }

            // Matches by Dish.Equals against each order's ateDish, then sorts newest first, so the
            // first elements show the latest reviews of this dish.
            OrderInfo[] infos = Array.FindAll(orderList, info => currentDish.Equals(info.order.ateDish));

            // 新しい順（降順）に並び替える
            Array.Sort(infos, (a, b) => (b.orderIndex - a.orderIndex));
            return infos;
        }

        #endregion

        #region Struct

        public class OrderInfo
        {
            public Order order;
            public int orderIndex;
        }

        #endregion

        #region Static

        private static readonly string reviewID = "Review_Comment{0:d2}";
        private static readonly int ReviewCountMax = 3;

        #endregion
    }
}
