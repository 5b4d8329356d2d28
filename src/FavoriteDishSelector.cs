/*
 * Chooses a dish for a character from a list by the character's favorite taste.
 * EvaluateFavoritedTaste scores a dish 2 when the favorite is its main taste, 1 when it is its sub
 * taste, and 3 when it is both. Select keeps every valid dish tied at the top score and returns
 * one of them at random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 好みの料理のみを扱っている(いた)場合の、茶室で選ばれるお菓子を
    /// 選定するクラス.
    /// </summary>
    public class FavoriteDishSelector
    {
        /// <summary>
        /// 選定を行います.
        /// </summary>
        public static Dish Select(Character character, List<Dish> dishs)
        {
            List<Dish> dishList = new List<Dish>();
            // 一番足りていない味を提供しているお菓子を選定する(出来た順に、ランキング的なのは無い).
            const int kInvalidValue = -1;
            // Starting below the lowest score of 0 lets the first valid dish always become a
            // candidate, so a dish is returned even when none matches the favorite taste.
            int maxDeficientTaste = kInvalidValue;
            if (dishs.Count == 0) 
            {
                return null;
            }
            foreach (Dish dish in dishs)
            {
                if (dish == null) {
                    continue;
                }
                // NOTE: food.Value は、タップした時に呼ばれる Eat() で変化する為、
                //       ここで判定を行い、変化した人の料理リストは無視する.
                if (dish.IsVaild() == false) {
                    continue;
                }
                // 好みの料理に対する評価.
                int deficientTaste = EvaluateFavoritedTaste(character, dish);
                // 今までの足りない味と一致している場合.
                if (maxDeficientTaste == deficientTaste)
                {
                    dishList.Add(dish);
                }
                // EOF 今までの足りない味と一致している場合.
                // 今までの足りない味より多い場合.
                else if (maxDeficientTaste < deficientTaste)
                {
                    // A higher score discards the earlier candidates; scores of 1, 2, 0 and 2
                    // leave the second and fourth dishes.
                    dishList.Clear();
                    dishList.Add(dish);
                    maxDeficientTaste = deficientTaste;
                }
                // EOF 今までの足りない味より多い場合.
            }
            // EOF 一番足りていない味を提供しているお菓子を選定する(出来た順に、ランキング的なのは無い).
            if (dishList.Count == 0) {
                // Reached when every entry was null or failed IsVaild.
                return null;
            }
            // The int overload of Random.Range excludes the upper bound, so the index runs from 0
            // to Count - 1.
            int rand = Random.Range(0, dishList.Count);
            return dishList[rand];
        }

        /// <summary>
        /// 好みの味からの評価を返します.
        /// </summary>
        public static int EvaluateFavoritedTaste(Character character, Dish dish)
        {
            // キャラクターの好みの味、という条件に対しての一致度.
            int deficientTaste = 0;
            // 自分の好みの味が、お菓子の主味.
            if (character.favoritedTaste == dish.MainTaste)
            {
                deficientTaste += 2;
            }
            // EOF 自分の好みの味が、お菓子の主味.
            // 自分の好みの味が、お菓子の副味.
            if (character.favoritedTaste == dish.SubTaste)
            {
                ++deficientTaste;
            }
            // EOF 自分の好みの味が、お菓子の副味.
            return deficientTaste;
        }
    }
}
