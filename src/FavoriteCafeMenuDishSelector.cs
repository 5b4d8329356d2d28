/*
 * Picks a dish for a customer from a copy of the cafe menu, and returns null once they have
 * ordered CustomerMaxTryOrderNum recipes. Each recipe already ordered clears one matching menu
 * entry so it is not offered again. FavoriteDishSelector.Select then chooses among the rest by
 * favorite taste.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class FavoriteCafeMenuDishSelector
    {
        public static readonly int CustomerMaxTryOrderNum = 2;

        /// <summary>
        /// そのお客さんの好みの味であっている簡易版選定方法です.
        /// </summary>
        /// <returns>選ばれたお菓子を返す.</returns>
        public static Dish Select(Character character)
		{
			// 数が変わってしまうので、clone.
			List<Dish> dishs = CafeMenu.Instance.CloneList();

            // 茶室に入っているキャラクター情報を取得する.
            CharacterCondition condition = CharacterConditionRepository.Instance.Find(character);

            if (condition.OrderedRecipes.Count >= CustomerMaxTryOrderNum)
            {
                return null;
            }

            // 頼んだレシピは消す(リストは作る際に、その都度ランダムで作られるので関係ないとは思うが).
            foreach (Recipe recipe in condition.OrderedRecipes)
            {
                for (int i = 0; i < dishs.Count; ++i)
                {
                    if (dishs[i] == null) {
                        continue;
                    }
                    if (dishs[i].Recipe == recipe)
                    {
                        // Only the first match for each ordered recipe is cleared. The slot is set
                        // to null rather than removed, and Select skips null entries.
                        dishs[i] = null;
                        break;
                    }
                }
            }
            // EOF 頼んだレシピは消す(リストは作る際に、その都度ランダムで作られるので関係ないとは思うが).

            // 好みの料理で選定を行う.
            Dish dish = FavoriteDishSelector.Select(character, dishs);
            return dish;
        }
    }
}
