/*
 * Turns a day's orders into customer satisfaction and cafe reputation. The entry method picks the
 * standard-reputation tier for the main quest progress. It adds each order's converted points to
 * its customer's satisfaction, clamped to the tier's range, and averages satisfaction over the
 * distinct customers. It combines the old reputation, that average and a work bonus from
 * CafeWorksEvaluator, clamps the result to the tier's reputation range, rebuilds the dish rankings
 * and writes everything into CafeReputation. The same tier lookup also serves the
 * conversation-block and threshold queries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
/// <summary>
/// 喫茶店状況更新(評判・満足度の計算）
/// </summary>
public class CafeEvaluator : SingletonMonoBehaviour<CafeEvaluator>
{
    [SerializeField]
    private StandardReputationList standardReputationList = null;

    [SerializeField]
    private ReputationConversation highestReputationConversation;

    /// <summary>
    /// The conversation block returned whenever reputation reaches this value, whatever the tier.
    /// </summary>
    [System.Serializable]
    public struct ReputationConversation
    {
        public string blockName;
        public float reputation;
    }

    [SerializeField]
    private SatisfactionConversation highestSatisfactionConversation;

    /// <summary>
    /// The counterpart for satisfaction, used the same way by GetSatisfactionConversationBlock.
    /// </summary>
    [System.Serializable]
    public struct SatisfactionConversation
    {
        public string blockName;
        public float satisfaction;
    }

    /// <summary>
    /// 注文を客と料理の評価に反映
    /// </summary>
    /// <param name="orders"></param>
    /// <param name="workTimeRate">営業時間に対する労働時間の割合（0~1)</param>
    public void UpdateCharacterSatisfactionAndCafeRepuration(
        List<Order> orders, float questMainProgress, float workTimeRate = 1.0f)
    {
        // Customer satisfaction is updated first, so the average below reads the post-update
        // values.
        StandardReputation sr = GetStandardReputation(questMainProgress);

        UpdateCharacterSatisfaction(orders, sr, workTimeRate);

        var customers = FindOrderCustomrs(orders);
        // Customers with no orders today are not counted, even if their stored satisfaction is
        // low.
        var averageSatisfaction = CalculateAverageSatisfaction(customers);                    //平均満足度
        // This sums every order, including those with no customer, which get no customer-type
        // bonus, and it is not clamped.
        var dailyTotalOrderSatisfaction = GetDailyTotalOrderSatisfaction(orders) * workTimeRate; //1日注文評価合計

        //以下の項目で評判を算出
        //・現在の評判
        //・前日までの平均満足度
        //・前日の注文評価合計

        var oldRepuration = CafeReputation.Instance.Reputation;
        
        CafeWorksEvaluator.Instance.UpdateCafeWorksEvaluation();
        // A total score of 50 gives a bonus of 0.5.
        var cafeWorkBonus = CafeWorksEvaluator.Instance.EvaluationTotal.score / 100f;
        var repuration = CalculateReputation(oldRepuration, averageSatisfaction, cafeWorkBonus);

        // 評価の最大、最小
        repuration = Mathf.Clamp(repuration, sr.minReputation, sr.maxReputation);

        //注文数で料理のランキングを更新
        UpdateMenuRanking(orders);

        //評判を更新
        var visitorCountOld = CafeReputation.Instance.VisitorCount;
        CafeReputation.Instance.VisitorCountOld = visitorCountOld;
        // The visitor count is the number of orders, so one customer ordering twice counts twice.
        CafeReputation.Instance.VisitorCount = orders.Count;

        CafeReputation.Instance.ReputationOld = oldRepuration;
        CafeReputation.Instance.Reputation = repuration;
        CafeReputation.Instance.AverageCustomerSatisfaction = averageSatisfaction;
        CafeReputation.Instance.DailyTotalOrderSatisfaction = dailyTotalOrderSatisfaction;
    }

    //引数のOrder群で1回以上注文した客のリストを返す
    public List<Character> FindOrderCustomrs(List<Order> orders)
    {
        var cs = new List<Character>();
        foreach (Order o in orders)
        {
            // Duplicates are found with ==, and customers keep the order of their first order.
            if (o.customer != null && !cs.Exists(x => x == o.customer))
            {
                cs.Add(o.customer);
            }
        }
        return cs;
    }

    //注文に応じた客の満足度を変化
    public void UpdateCharacterSatisfaction(List<Order> orders, StandardReputation standardReputation,
        float workTimeRate=1.0f)
    {
        CharacterConditionRepository ccr = CharacterConditionRepository.Instance;
        foreach (var order in orders)
        {
            if (order.customer == null)
            {
                continue;
            }

            var cc = ccr.Find(order.customer);

            // Each order adds separately, so a customer with two orders gets both amounts, clamped
            // after each one.
            float add = EvaluatedPointToSatisfaction(order);

            // A workTimeRate of 0.5 halves each order's effect: 4.5 points of satisfaction become
            // 2.25.
            float satisfaction = cc.Satisfaction + add * workTimeRate;

            //客満足度の最大、最小
            cc.Satisfaction 
                = Mathf.Clamp(satisfaction, standardReputation.minSatisfaction, standardReputation.maxSatisfaction);
        }
    }

    public StandardReputation GetStandardReputation(float questMainProgress)
    {
        var srs = standardReputationList.list;
        // The scan assumes tiers are sorted by ascending mainQuestProgress and returns the tier
        // before the first entry that exceeds the progress. With thresholds 0, 100 and 200,
        // progress 150 returns the 100 tier. Progress below the second threshold returns the first
        // tier.
        for (int i=1; i< srs.Count; i++)
        {
            if (srs[i].mainQuestProgress > questMainProgress) {
                return srs[i-1];
            }
        }

        // Progress at or past the last threshold, or a list with one entry, returns the last tier.
        return srs[srs.Count - 1];
    }

    public StandardReputationList GetStandardReputationList()
    {
        return standardReputationList;
    }

    //客全員の満足度平均を算出
    public float CalculateAverageSatisfaction(List<Character> customers)
    {
        // With no customers the average is 0, which adds nothing in CalculateReputation.
        if (customers.Count == 0) return 0;

        var ccr = CharacterConditionRepository.Instance;
        float totalSatisfaction = 0;
        foreach (var c in customers)
        {
            var cc = ccr.Find(c);
            totalSatisfaction += cc.Satisfaction;
        }
        return totalSatisfaction / customers.Count;
    }

    public float CalculateReputation(float repuration, 
        float averageSatisfaction, float bonus )
    {
        //  前の店の評価と評価担当のボーナスは、掛け合わせるのではない
         float add
            = Mathf.Abs(averageSatisfaction) * bonus;   

          // The bonus scales the size of the average, not its sign. With reputation 10 and bonus
          // 0.5, an average of 2 gives 10 + 2 + 1 = 13, while −2 gives 10 − 2 + 1 = 9, so a good
          // work score also softens a loss.
          return repuration 
                + averageSatisfaction + add;          
    }

    //満足度への変換
    public float EvaluatedPointToSatisfaction(Order order)
    {
        float satisfaction = EvaluatedPointToSatisfaction(order.evaluatedPoint);
        if (order.customer != null)
        {
            // With the default rate, 30 points give 3, and a customer type bonus of 1.5 raises
            // that to 4.5.
            satisfaction *= order.customer.customerType.satisfactionBonusRate;
        }
        return satisfaction;
    }

    public float EvaluatedPointToSatisfaction(int evaluatedPoint)
    {
        return evaluatedPoint * evaluatedPointToSatisfactionRate;
    }

    [SerializeField]
    private float evaluatedPointToSatisfactionRate = 0.1f;

    public float EvaluatedPointToSatisfactionRate {
        get {
            return evaluatedPointToSatisfactionRate;
        }
    }

    //評判の状態会話ブロックを取得（評判値依存)
    public string GetReputationConversationBlock(float reputation, float mainQuestProgress)
    {
        // The highest threshold is checked before the tier, so it wins even when the tier would
        // say bad.
        if (highestReputationConversation.reputation <= reputation)
        {
            return highestReputationConversation.blockName;
        }

        var stantardReputation = GetStandardReputation(mainQuestProgress);
        // A value equal to the tier's reputation counts as good, the same as
        // IsStandardReputationOver.
        if (reputation < stantardReputation.reputation)
        {
            return stantardReputation.badReputationConversation;
        }

        return stantardReputation.goodReputationConversation;
    }

    //メインクエストの進行度合いに対して、現在の評判が基準を満たしているか
    //【引数】
    //現在の評判
    //メインクエストの進行度合い
    //【返り値】
    //基準を満たしていればtrue、満たしていなければfalse
    public bool IsStandardReputationOver(float reputation,float mainQuestProgress)
    {
        //基準となる評判の値を取得
        StandardReputation stantardReputation = GetStandardReputation(mainQuestProgress);

        return reputation >= stantardReputation.reputation;
    }

    //満足度の状態を取得（評判値依存)
    public string GetSatisfactionConversationBlock(float satisfaction, float mainQuestProgress)
    {
        if (highestSatisfactionConversation.satisfaction <= satisfaction)
        {
            return highestSatisfactionConversation.blockName;
        }

        var stantardReputation = GetStandardReputation(mainQuestProgress);
        if (satisfaction < stantardReputation.satisfaction)
        {
            return stantardReputation.badSatisfactionConversation;
        }

        return stantardReputation.goodSatisfactionConversation;
    }

    float GetDailyTotalOrderSatisfaction(List<Order> orders)
    {
        float s = 0;
        foreach (var o in orders)
        {
            s += EvaluatedPointToSatisfaction(o);
        }

        return s;
    }


    /// <summary>
    /// Per-dish figures for the ranking: satisfaction is the mean converted value over that dish's
    /// orders.
    /// </summary>
    public class CafeDishInfo
    {
        public Dish dish;
        public float satisfaction;
        public int orderCount;
    }

    void UpdateMenuRanking(List<Order> orders)
    {
        var dishInfos = new List<CafeDishInfo>();

        for (int i = 0; i< CafeMenu.Instance.Length; i ++)
        {
            var dish = CafeMenu.Instance[i];
            // Menu slots are matched with Equals against each order's eaten dish, and slots with
            // no orders today are left out of both rankings.
            var orderForDish = orders.FindAll(order =>
            {
                return order.ateDish.Equals(dish);
            });

            if (orderForDish == null || orderForDish.Count == 0)
            {
                continue;
            }

            var dishInfo = new CafeDishInfo();
            dishInfo.dish = dish;
            dishInfo.orderCount = orderForDish.Count;

            float satisfaction = 0f;
            foreach (var orderDish in orderForDish)
            {
                satisfaction += EvaluatedPointToSatisfaction(orderDish);
            }
            // Three orders worth 2, 3 and 4 give an average of 3.
            dishInfo.satisfaction = satisfaction / orderForDish.Count;

            dishInfos.Add(dishInfo);
        }

        // The first ranking is by order count, highest first.
        dishInfos.Sort(
            (a, b) => { return b.orderCount - a.orderCount; }
            );

        var orderRanking = CafeReputation.Instance.OrderRanking;
        for (int i = 0; i < orderRanking.Length; i ++)
        {
            // Ranking slots beyond the number of dishes ordered today are set to null.
            orderRanking[i] = i >= dishInfos.Count ? null : dishInfos[i].dish;
        }


        // The list is re-sorted by average satisfaction, highest first, for the second ranking.
        dishInfos.Sort(
            (a, b) => {
                if (a.satisfaction >= b.satisfaction) {
                    return -1;
                } else {
                    return 1;
                }
            }
            );

        var satisfactionRanking = CafeReputation.Instance.SatisfactionRanking;

        for (int i = 0; i < satisfactionRanking.Length; i++)
        {
            satisfactionRanking[i] = i >= dishInfos.Count ? null : dishInfos[i].dish;
        }
    }
}
}
