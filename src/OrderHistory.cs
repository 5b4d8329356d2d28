/*
 * Keeps a bounded log of finished orders sorted by evaluateTime, and answers lookups on it by
 * recipe, customer and day. evaluatedIndex marks where the orders not yet reviewed begin. Add
 * drops the oldest entry when the log is full, and RemoveExpiredOrder trims expired entries from
 * the front; both shift the index to match. ResetUnevaluateOrders moves the index to the end.
 * GetComment and GetChefEvaluationComment turn matching past orders into localized text, and
 * OnSave and OnLoad store the list together with the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIMELIN
{
    public class OrderHistory : SingletonMonoBehaviour<OrderHistory>, ISavedataSerializer
    {
        /// <summary>
        /// Entries before this index count as evaluated, so the unevaluated orders are
        /// history[evaluatedIndex] through history[Count-1].
        /// </summary>
        [ReadOnly, SerializeField]
        int evaluatedIndex;

        /// <summary>
        /// Ordered oldest to newest by evaluateTime, so orders from one day sit in one contiguous
        /// run; FindLastOrder and RemoveExpiredOrder depend on this.
        /// </summary>
        [SerializeField]
        List<Order> history = new List<Order>();

        [SerializeField]
        int capacity = 512;

        [SerializeField]
        int expireDays = 10;

        public bool Empty
        {
            get { return history.Count == 0; }
        }

        public int Count
        {
            get { return history.Count; }
        }

        public int Capacity
        {
            get { return capacity; }
        }

        public Order this[int historyNo]
        {
            get { return history[historyNo]; }
        }
        #region Add Order
        public void Add(Order order)
        {
            if(history.Count == 0) {
                history.Add(order);
                return;
            }
            //現在評価済みの注文中もっとも古い注文以下の時間の場合は参照不要なので追加しない
            //ここでリターンしないと後段のリストで枠を空けるチェックで評価済みと未評価済み以外をみて空ける可能性がある
            var firstStamp = history[0];

            if(firstStamp.evaluateTime > order.evaluateTime) {
                return;
            }

            //枠が足りなければ枠を空ける
            if(history.Count >= capacity) {
                // Removing index 0 shifts every entry down one, so the index follows to keep
                // pointing at the same first unevaluated order; at 0 the dropped order was itself
                // unevaluated and the index stays.
                history.RemoveAt(0);
                if(evaluatedIndex > 0) {
                    evaluatedIndex--;
                }
            }

            //最後の時間以上の場合はそのままおしりに
            var lastStamp = history[history.Count - 1];
            // Equal times go after existing entries, so orders with the same evaluateTime keep
            // their arrival order.
            if(lastStamp.evaluateTime <= order.evaluateTime) {
                history.Add(order);
                return;
            }

            //pos以上の時間の場合はinsert
            for(int index = 0; index < history.Count; index++) {
                if(history[index].evaluateTime > order.evaluateTime) {
                    history.Insert(index, order);
                    break;
                }
            }
        }
        #endregion
        #region NewGame, Initialize
        public void Clear()
        {
            history.Clear();
        }

        public void NewGame()
        {
            Clear();
        }

        public void Initialize()
        {
            NewGame();
        }

        #endregion

        #region 料理から評価
        public List<Order> FindOrdersFromRecipe(Recipe recipe)
        {
            return history.FindAll((node) => node.ateDish.Recipe == recipe);
        }
        #endregion

        #region 最終注文表ON時の評価済みチェック関連
        public bool ExistsUnevaluateOrders
        {
            // Twelve orders with evaluatedIndex 9 leave three to review.
            get { return history.Count() - evaluatedIndex > 0; }
        }

        public List<Order> FindUnevaluateOrders()
        {
            var result = new List<Order>();
            // Copies into a new list, so callers may reorder the result; an index at or past Count
            // gives an empty list.
            for(int i = evaluatedIndex; i < history.Count; ++i) {
                result.Add(history[i]);
            }
            return result;
        }

        public void ResetUnevaluateOrders()
        {
            evaluatedIndex = history.Count();
        }
        #endregion 最終注文表ON時の評価済みチェック関連

        #region お客からの評価
        //客単位に分割
        public List<Character> FindCustomrsFormRecipe(Recipe recipe)
        {
            var result = new List<Character>();
            foreach(var order in history) {
                if(order.ateDish.Recipe != recipe) {
                    continue;
                }
                if(result.Exists(x => x == order.customer)) {
                    continue;
                }
                result.Add(order.customer);
            }
            return result;
        }

        //レシピ値で分割
        public List<Order> FindOrdersFromCharacterAreRecipe(Recipe recipe, Character character)
        {
            return history.FindAll((node) => node.customer == character && node.ateDish.Recipe == recipe);
        }

        //履歴の削除
        public void RemoveExpiredOrder(int gameDays)
        {
            // Days before gameDays - expireDays expire: day 12 with expireDays 10 gives threshold
            // 2, so days 0 and 1 go. A negative threshold expires nothing.
            var expireThresholdDate = gameDays - expireDays;

            if(expireThresholdDate < 0) {
                return;
            }

            if(Empty) {
                //ゲーム開始してから注文がない
                return;
            }
            //先頭から削除
            for(int i = 0; i < history.Count; ++i) {
                // Because history is sorted, all i entries before the first kept order are expired
                // and go together; days 0,1,2,3 with threshold 2 give i = 2, and evaluatedIndex
                // drops by 2.
                if(history[i].evaluateTime.Days >= expireThresholdDate) {
                    //列挙場所より前を消した場合は評価済み以降の添字も変えたほうがいい
                    evaluatedIndex -= i;
                    history.RemoveRange(0, i);
                    return;
                }
            }

            //検索して見つからない場合の最新のものが消化済みならリストを空にしとく
            if(history[history.Count - 1].evaluateTime.Days < expireThresholdDate) {
                history.RemoveRange(0, history.Count);
                evaluatedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the character's newest order dated gameDays, or null. The first loop skips back
        /// past later days to that day's newest order; the second walks that day's contiguous run
        /// and stops at the first earlier day.
        /// </summary>
        public Order FindLastOrder(Character character, int gameDays)
        {
            if(history.Count == 0) {
                return null; //まだアイテムが無い//
            }

            //注文が入っているかどうかを参照してから日付を照合する
            //historyは配列の最後尾が新しく追加された注文になっている
            var stampIndex = history.Count - 1;
            //数字をダウンカウントしていく為、[i++]ではなく[i--]
            for(; stampIndex >= 0; stampIndex--) {
                if(history[stampIndex].evaluateTime.Days == gameDays) {
                    break;
                }
            }

            if(stampIndex < 0) {
                return null; //お目当ての注文がない//
            }
            for(; stampIndex >= 0; stampIndex--) {
                if(history[stampIndex].evaluateTime.Days != gameDays) {
                    break;
                }

                if(history[stampIndex].customer == character) {
                    return history[stampIndex];
                }
            }
            return null;
        }
        #endregion お客からの評価

        #region 履歴から該当レコードを返す
        /// <summary>
        /// The text path comes from the customer. When the customer type has
        /// continuationSatisfaction, the text ID compares this order with the customer's previous
        /// order of the same recipe; otherwise it falls back to first-time good or bad text.
        /// </summary>
        public LocalizedTextReference GetComment(int today, int historyIndex)
        {
            var result = new LocalizedTextReference();
            if(historyIndex < 0 || history.Count <= historyIndex) {
                Debug.LogError("GetComment out of renge.");
                return result;
            }
            var orderData = history[historyIndex];
            result.TextPath = SingletonMonoBehaviour<CharacterRepository>.Instance.FindTextPath(orderData.customer);

            if(orderData.customer.customerType.continuationSatisfaction) {
                // Walks backward, so only the latest earlier order with the same customer and
                // recipe is compared.
                for (var historyNo = historyIndex - 1; historyNo >= 0; historyNo--) {
                    var pastData = history[historyNo];

                    if(pastData.customer != orderData.customer || pastData.ateDish.Recipe != orderData.ateDish.Recipe) {
                        continue;
                    }

                    // Mode indexes both text tables. 0 means the same evaluation and good, 1 the
                    // same and not good, 2 a smaller earlier lower value, and 3 any other change.
                    // Lower 40 before and 60 now gives 2.
                    var mode = 0;
                    if (pastData.evaluation == orderData.evaluation) {
                        mode = pastData.evaluation.good ? 0 : 1;
                    } else if(pastData.evaluation.lower < orderData.evaluation.lower) {
                        mode = 2;
                    } else {
                        mode = 3;
                    }

                    if (pastData.evaluateTime.Days == orderData.evaluateTime.Days) {
                        var type = new string[] { "EvaluationGoodAsTodayM01", "EvaluationBadAsTodayM01", "EvaluationBetterThanTodayM01", "EvaluationWorthThanTodayM01"};
                        result.TextID = type[mode];
                    }
                    else {
                        var type = new string[] { "EvaluationGoodAsPreviouslyM01", "EvaluationBadAsPreviouslyM01", "EvaluationBetterThanPreviouslyM01", "EvaluationWorthThanPreviouslyM01" };
                        result.TextID = type[mode];
                    }
                    return result;
                }
            }

            if(orderData.evaluation.good) {
                result.TextID = "EvaluationGoodFirstM01";
            }
            else {
                result.TextID = "EvaluationBadFirstM01";
            }
            return result;
        }

        public LocalizedTextReference GetChefEvaluationComment(Dish dish)
        {
            // Averages evaluatedPoint over stored orders of the recipe with integer division, so
            // points 7 and 8 give 15 / 2 = 7.
            var totalValue = 0;
            var count = 0;
            foreach(var order in history) {
                if(order.ateDish.Recipe == dish.Recipe) {
                    totalValue += order.evaluatedPoint;
                    count++;
                }
            }

            string key;
            if(count == 0) {
                key = SingletonMonoBehaviour<OrderEvaluator>.Instance.EvaluationNone.chefMenuConversationBlock;
            }
            else {
                var avarage = totalValue / count;
                var evaluation = SingletonMonoBehaviour<OrderEvaluator>.Instance.Evaluate(avarage);
                key = evaluation.chefMenuConversationBlock;
            }

            var master = SingletonMonoBehaviour<CharacterRollDefiner>.Instance.chefCharacter;
            return master.GetDailyConversationText(key);
        }
        #endregion

        #region Savedata
        public Savedata OnSave()
        {
            var data = new OrderHistorySavedata();
            data.evaluatedIndex = evaluatedIndex;
            Savedata.SaveDataList(out data.history, history);
            return data;
        }

        public void OnLoad(Savedata ld)
        {
            // ld must be an OrderHistorySavedata; any other type yields null here and the next
            // line throws.
            var data = ld as OrderHistorySavedata;
            evaluatedIndex = data.evaluatedIndex;
            Savedata.LoadDataList(out history, data.history);
        }

        public Type GetSavedataType() { return typeof(OrderHistorySavedata); }
        #endregion
    }
}
