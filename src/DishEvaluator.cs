/*
 * Scores a dish from its ingredients and the results of a music game. CalculateMusicActionBonus
 * turns a success rate into bonus points, or -1 below every threshold, and each Evaluate method
 * treats a negative bonus as a miss. CalculateDishTaste derives the main and sub tastes through
 * CalculateMaxUsedTaste, and those tastes then feed EvaluateTaste and GetTasteCombination.
 * CalculateMothfeel picks the dish mouthfeel by majority for EvaluateMouthfeel. Every score comes
 * from the three serialized EvaluatePoint tables, and every special outcome is one of the
 * serialized asset references, compared with ==.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BRIMELIN
{
    /// <summary>
    /// 料理の評価をするクラス.
    /// </summary>
    public class DishEvaluator : SingletonMonoBehaviour<DishEvaluator>
    {
        /// <summary>
        /// One threshold step: a success rate at or above successRate earns bonusPoint.
        /// </summary>
        [Serializable]
        public class MusicActionBonus
        {
            public float successRate;
            public float bonusPoint;

            public MusicActionBonus(float successRate, float bonusPoint)
            {
                this.successRate = successRate;
                this.bonusPoint = bonusPoint;
            }
        }

        /// <summary>
        /// Score table for one criterion. favorite03 to favorite00 apply to a favorite at bonus 3
        /// or more, exactly 2, exactly 1 and anything lower. usually applies when the value is
        /// neither favorite nor unfavorite, and miss applies when the bonus is negative.
        /// </summary>
        [Serializable]
        public class EvaluatePoint
        {
            public int favorite03;
            public int favorite02;
            public int favorite01;
            public int favorite00;
            public int usually;
            public int unfavorite;
            public int miss;

            public EvaluatePoint(int favorite03, int favorite02, int favorite01, int favorite00, int usually, int unfavorite, int miss)
            {
                this.favorite03 = favorite03;
                this.favorite02 = favorite02;
                this.favorite01 = favorite01;
                this.favorite00 = favorite00;
                this.usually = usually;
                this.unfavorite = unfavorite;
                this.miss = miss;
            }
        }

        /// <summary>
        /// Used only inside EvaluateTaste, to merge the main-taste and sub-taste checks into one
        /// outcome.
        /// </summary>
        private enum FavoriteType
        {
            Favorite,
            Unfavorite,
            Usually,
        }

        [SerializeField]
        TasteList tasteList;

        [SerializeField]
        TasteCombinationList tasteCombinationList;

        [ImportableObjectReference]
        [SerializeField]
        TasteCombination tasteNoCombination;

        /// <summary>
        /// Foodstuffs whose categoryFirst is this category are counted first in
        /// CalculateMaxUsedTaste. Other foodstuffs count only when the seasonings give no single
        /// leader.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        FoodstuffCategoryFirst seasoningCategory;

        /// <summary>
        /// Returned as the main taste when several tastes tie for most used across enough
        /// foodstuffs. It is scored as a miss and has no taste combination.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        Taste blurredTaste;

        /// <summary>
        /// Result when no taste could be counted. It is also the sub taste paired with a blurred
        /// main taste.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        Taste tasteless;

        /// <summary>
        /// Result of CalculateMothfeel when no foodstuff has data.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        Mouthfeel mouthfeelNone;

        /// <summary>
        /// A favorite taste scores favorite03 for this sense whatever the music bonus.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        GustatorySense noSenseOfTaste;

        /// <summary>
        /// A dish whose Recipe is this one counts as failed, and this recipe never gets a taste
        /// combination.
        /// </summary>
        [ImportableObjectReference]
        [SerializeField]
        Recipe recipeFailed;

        [SerializeField]
        Dish unconfirmedDish;

        /// <summary>
        /// Keeps values saved under the old field name faildDish loading into this field.
        /// </summary>
        [FormerlySerializedAs("faildDish")]
        [SerializeField]
        Dish failedDish;

        /// <summary>
        /// The backward scan in CalculateMusicActionBonus takes the last entry whose threshold is
        /// at or below the rate. That entry is the highest threshold only while the entries stay in
        /// ascending order. GetMinMusicActionSuccessRateSuccessDish reads index 1.
        /// </summary>
        [SerializeField]
        MusicActionBonus[] musicActionBonuses = {
            new MusicActionBonus(0.0f, 0),
            new MusicActionBonus(0.2f, 1),
            new MusicActionBonus(0.5f, 2),
            new MusicActionBonus(0.7f, 3),
            new MusicActionBonus(0.8f, 4),
            new MusicActionBonus(1.0f, 5),
        };

        /// <summary>
        /// Defaults: a favorite main or sub taste earns 20 to 30, and a miss costs 50.
        /// </summary>
        [SerializeField]
        EvaluatePoint tasteEvaluatePoint = new EvaluatePoint(30, 25, 20, 20, 5, -10, -50);
        /// <summary>
        /// Temperature never loses points on a miss by default, because miss is 0.
        /// </summary>
        [SerializeField]
        EvaluatePoint temperatureEvaluatePoint = new EvaluatePoint(20, 15, 10, 7, 5, -10, 0);
        [SerializeField]
        EvaluatePoint mouthfeelEvaluatePoint = new EvaluatePoint(30, 25, 20, 20, 5, -20, 0);

        /// <summary>
        /// Points indexed by dish rank, for example rank 3 gives 10.
        /// </summary>
        [SerializeField]
        private int[] rankReferencePoints = { 0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 42, 44 };

        /// <summary>
        /// テイスト組み合わせのリストを返す.
        /// </summary>
        public TasteCombinationList GetTasteCombinationList()
        {
            return tasteCombinationList;
        }

        public Recipe GetRecipeFailed()
        {
            return recipeFailed;
        }

        public Dish GetUnconfirmedDish()
        {
            return unconfirmedDish;
        }

        public bool DishFailed(Dish dish)
        {
            // The dish counts as failed by reference equality of its Recipe with recipeFailed.
            return dish.Recipe == GetRecipeFailed();
        }

        public Dish GetFailedDish()
        {
            return failedDish;
        }

        /// <summary>
        /// 音楽ゲームの成功率に応じたボーナスポイントを算出する.
        /// </summary>
        public float CalculateMusicActionBonus(float musicActionSuccessRate)
        {
            // -1 remains when the rate is below every threshold or the array is empty. With the
            // default 0.0 first step, only a negative rate yields -1. Example: 0.6 skips 1.0, 0.8
            // and 0.7, then matches 0.5 and returns 2.
            float e = -1;
            for (int i = musicActionBonuses.Length - 1; 0 <= i; i--) {
                if (musicActionBonuses[i].successRate <= musicActionSuccessRate) {
                    e = musicActionBonuses[i].bonusPoint;
                    break;
                }
            }

            return e;
        }

        public void CalculateDishTaste(out Taste mainTaste, out Taste subTaste, Recipe recipe, ProducedFoodstuff[] foodstuffs)
        {
            // A limit of 3 lets a tie among three or more foodstuffs make the main taste blurred.
            mainTaste = CalculateMaxUsedTaste(foodstuffs, 3);

            // A blurred main taste ends the calculation with a tasteless sub taste.
            if (mainTaste == blurredTaste) {
                subTaste = tasteless;
                return;
            }

            // Empty slots and main-taste foodstuffs are nulled here, so the second count finds the
            // next most used taste.
            ProducedFoodstuff[] removedFoodstuffs = new ProducedFoodstuff[foodstuffs.Length];
            int mainTasteCount = 0;
            int nullOrNoneTasteCount = 0;
            for (int i = 0; i < foodstuffs.Length; i++) {
                if (foodstuffs[i] == null || foodstuffs[i].Foodstuff == null) {
                    removedFoodstuffs[i] = null;
                    nullOrNoneTasteCount++;
                    continue;
                }
                if (foodstuffs[i].Foodstuff.taste == mainTaste) {
                    removedFoodstuffs[i] = null;
                    mainTasteCount++;
                    continue;
                }
                removedFoodstuffs[i] = foodstuffs[i];
            }

            int foodstuffCountWithTaste = foodstuffs.Length - nullOrNoneTasteCount;
            // At least two foodstuffs that all share the main taste make the sub taste equal the
            // main taste, for example three sour foodstuffs. A lone foodstuff leaves nothing after
            // removal, so its sub taste comes back tasteless.
            bool onlyMainTaste = 1 < mainTasteCount && mainTasteCount == foodstuffCountWithTaste;
            // int.MaxValue stops the sub taste from ever being blurred. A tie there goes to the
            // first tied foodstuff in array order.
            subTaste = onlyMainTaste ? mainTaste : CalculateMaxUsedTaste(removedFoodstuffs, int.MaxValue);
        }

        public Mouthfeel CalculateMothfeel(ProducedFoodstuff[] foodstuffs)
        {
            // Counts how often each mouthfeel appears among the non-empty foodstuffs.
            Dictionary<Mouthfeel, int> mouthfeelUsedCounts = new Dictionary<Mouthfeel, int>();
            foreach (ProducedFoodstuff pf in foodstuffs) {
                if (pf == null) { continue; }
                if (pf.Foodstuff == null) { continue; }

                Mouthfeel mf = pf.Foodstuff.mouthfeel;
                int usedCount;
                if (mouthfeelUsedCounts.TryGetValue(mf, out usedCount)) {
                    usedCount++;
                    mouthfeelUsedCounts[mf] = usedCount;
                } else {
                    usedCount = 1;
                    mouthfeelUsedCounts[mf] = usedCount;
                }
            }

            // Starting at -1 lets the first counted mouthfeel always become the leader. With
            // nothing counted, the result stays mouthfeelNone.
            int maxUsedCount = -1;
            int maxUsedMouthfeelCount = 0;
            Mouthfeel maxUsedMouthfeel = mouthfeelNone;
            foreach (var kvp in mouthfeelUsedCounts) {
                if (maxUsedCount < kvp.Value) {
                    maxUsedMouthfeel = kvp.Key;
                    maxUsedCount = kvp.Value;
                    maxUsedMouthfeelCount = 1;
                    continue;
                }
                if (maxUsedCount == kvp.Value) {
                    maxUsedMouthfeelCount++;
                }
            }

            // On a tie, the winner is the first foodstuff in array order whose mouthfeel has the
            // top count, rather than the dictionary's order.
            if (1 < maxUsedMouthfeelCount) {
                foreach (ProducedFoodstuff pf in foodstuffs) {
                    if (pf == null) { continue; }
                    if (pf.Foodstuff == null) { continue; }
                    if (mouthfeelUsedCounts[pf.Foodstuff.mouthfeel] == maxUsedCount) {
                        return pf.Foodstuff.mouthfeel;
                    }
                }
            }

            return maxUsedMouthfeel;
        }

        /// <summary>
        /// 指定したレシピで最も使われているテイストを算出する.
        /// </summary>
        private Taste CalculateMaxUsedTaste(ProducedFoodstuff[] foodstuffs, int blurredTasteCount)
        {
            // The first pass counts only seasoning tastes and tracks the first taste to reach the
            // highest count.
            int maxUsedCount1 = -1;
            Taste maxUsedTaste1 = null;

            Dictionary<Taste, int> tasteUsedCounts = new Dictionary<Taste, int>();

            // This counts every non-empty foodstuff, seasoning or not, and is compared with
            // blurredTasteCount.
            int foodstuffsLength = 0;
            foreach (ProducedFoodstuff pf in foodstuffs) {
                if (pf == null) { continue; }
                if (pf.Foodstuff == null) { continue; }
                foodstuffsLength++;

                Taste t = pf.Foodstuff.taste;
                if (pf.Foodstuff.categoryFirst == seasoningCategory) {
                    int usedCount;
                    if (tasteUsedCounts.TryGetValue(t, out usedCount)) {
                        usedCount++;
                        tasteUsedCounts[t] = usedCount;
                    } else {
                        usedCount = 1;
                        tasteUsedCounts[t] = usedCount;
                    }

                    if (maxUsedCount1 < usedCount) {
                        maxUsedTaste1 = t;
                        maxUsedCount1 = usedCount;
                    }
                }
            }

            // The other foodstuffs join the count only when there is no seasoning or the
            // seasonings tie for the lead. Example: salty and sweet seasonings plus two sweet
            // ingredients give sweet 3 against salty 1, so sweet wins. A single seasoning leader
            // ignores the other ingredients.
            bool blurredFlg = false;
            if (tasteUsedCounts.Count == 0) {
                blurredFlg = true;
            } else {
                foreach (var kvp in tasteUsedCounts) {
                    if (kvp.Key != maxUsedTaste1 && maxUsedCount1 == kvp.Value) {
                        blurredFlg = true;
                        break;
                    }
                }
            }

            if (blurredFlg) {
                foreach (ProducedFoodstuff pf in foodstuffs) {
                    if (pf == null) { continue; }
                    if (pf.Foodstuff == null) { continue; }
                    if (pf.Foodstuff.categoryFirst == seasoningCategory) { continue; }

                    Taste t = pf.Foodstuff.taste;
                    int usedCount;
                    if (tasteUsedCounts.TryGetValue(t, out usedCount)) {
                        usedCount++;
                        tasteUsedCounts[t] = usedCount;
                    } else {
                        tasteUsedCounts[t] = 1;
                    }
                }
            }

            int maxUsedCount2 = -1;
            int maxUsedTasteCount = 0;
            Taste maxUsedTaste2 = null;


            // Finds the top count over all counted tastes and how many tastes share it.
            foreach (var kvp in tasteUsedCounts) {
                if (maxUsedCount2 < kvp.Value) {
                    maxUsedTaste2 = kvp.Key;
                    maxUsedCount2 = kvp.Value;
                    maxUsedTasteCount = 1;
                    continue;
                }
                if (maxUsedCount2 == kvp.Value) {
                    maxUsedTasteCount++;
                }
            }

            // Nothing was counted, meaning every slot was empty.
            if (maxUsedTaste2 == null) {
                return tasteless;
            }

            // A tie counts as blurred once enough foodstuffs were counted, for example sweet,
            // salty and sour with a limit of 3. Below the limit, the tie goes to the first
            // foodstuff in array order that has a top-count taste. A tie can only survive after
            // the second pass has run, so every non-empty foodstuff's taste is a key.
            if (1 < maxUsedTasteCount) {
                if (foodstuffsLength >= blurredTasteCount) {
                    return blurredTaste;
                }

                foreach (ProducedFoodstuff pf in foodstuffs) {
                    if (pf == null) { continue; }
                    if (pf.Foodstuff == null) { continue; }
                    if (tasteUsedCounts[pf.Foodstuff.taste] == maxUsedCount2) {
                        return pf.Foodstuff.taste;
                    }
                }
            }

            return maxUsedTaste2;
        }

        public int EvaluateTaste(Taste mainTaste, Taste subTaste, float musicGameBounsPoint, GustatorySense gustatorySense, Taste favorite, Taste unfavorite)
        {
            // A failed music game is a miss whatever the taste.
            if (musicGameBounsPoint < 0) {
                return tasteEvaluatePoint.miss;
            }

            // A dish without a clear main taste also scores a miss.
            if (mainTaste == tasteless || mainTaste == blurredTaste) {
                return tasteEvaluatePoint.miss;
            }

            // The main taste is checked before the sub taste. A main taste the customer dislikes
            // therefore scores unfavorite even when the sub taste is their favorite, which is -10
            // by default.
            FavoriteType favoriteType = FavoriteType.Usually;
            if (mainTaste == favorite) {
                favoriteType = FavoriteType.Favorite;
            } else if (mainTaste == unfavorite) {
                favoriteType = FavoriteType.Unfavorite;
            } else if (subTaste == favorite) {
                favoriteType = FavoriteType.Favorite;
            } else if (subTaste == unfavorite) {
                favoriteType = FavoriteType.Unfavorite;
            }

            if (favoriteType == FavoriteType.Favorite) {
                if (gustatorySense == noSenseOfTaste) {
                    return tasteEvaluatePoint.favorite03;
                }

                // Example: a success rate of 0.6 gives bonus 2, which gives favorite02, 25 by
                // default.
                if (musicGameBounsPoint >= 3) {
                    return tasteEvaluatePoint.favorite03;
                } else if (musicGameBounsPoint == 2) {
                    return tasteEvaluatePoint.favorite02;
                } else if (musicGameBounsPoint == 1) {
                    return tasteEvaluatePoint.favorite01;
                } else {
                    return tasteEvaluatePoint.favorite00;
                }
            } else if (favoriteType == FavoriteType.Unfavorite) {
                return tasteEvaluatePoint.unfavorite;
            } else {
                return tasteEvaluatePoint.usually;
            }
        }

        public int EvaluateTemperature(DishTemperature dishTemperature, float musicGameBounsPoint, DishTemperature favorite, DishTemperature unfavorite)
        {
            if (musicGameBounsPoint < 0) {
                return temperatureEvaluatePoint.miss;
            }

            // The favorite is tested first, so it wins if favorite and unfavorite are the same
            // temperature.
            if (favorite == dishTemperature) {
                if (musicGameBounsPoint >= 3) {
                    return temperatureEvaluatePoint.favorite03;
                } else if (musicGameBounsPoint == 2) {
                    return temperatureEvaluatePoint.favorite02;
                } else if (musicGameBounsPoint == 1) {
                    return temperatureEvaluatePoint.favorite01;
                } else {
                    return temperatureEvaluatePoint.favorite00;
                }
            } else if (unfavorite == dishTemperature) {
                return temperatureEvaluatePoint.unfavorite;
            } else {
                return temperatureEvaluatePoint.usually;
            }
        }

        public int EvaluateMouthfeel(Mouthfeel dishMouthfeel, float musicGameBounsPoint, Mouthfeel favorite, Mouthfeel unfavorite)
        {
            if (musicGameBounsPoint < 0) {
                return mouthfeelEvaluatePoint.miss;
            }

            // The favorite is tested before the unfavorite, so the favorite wins if both are the
            // same mouthfeel.
            if (favorite == dishMouthfeel) {
                if (musicGameBounsPoint >= 3) {
                    return mouthfeelEvaluatePoint.favorite03;
                } else if (musicGameBounsPoint == 2) {
                    return mouthfeelEvaluatePoint.favorite02;
                } else if (musicGameBounsPoint == 1) {
                    return mouthfeelEvaluatePoint.favorite01;
                } else {
                    return mouthfeelEvaluatePoint.favorite00;
                }
            } else if (unfavorite == dishMouthfeel) {
                return mouthfeelEvaluatePoint.unfavorite;
            } else {
                // A mouthfeel next to the favorite earns favorite00 instead of usually.
                if (dishMouthfeel.IsAdjacentMouthfeel(favorite)) {
                    return mouthfeelEvaluatePoint.favorite00;
                }

                return mouthfeelEvaluatePoint.usually;
            }
        }

        /// <summary>
        /// テイストの組み合わせ情報を取得する.
        /// </summary>
        public TasteCombination GetTasteCombination(Taste mainTaste, Taste subTaste, Recipe recipe)
        {
            if (recipe == recipeFailed) {
                return tasteNoCombination;
            }

            if (mainTaste == blurredTaste || mainTaste == tasteless) {
                return tasteNoCombination;
            }

            // The list is searched only by main taste and by whether the main and sub tastes are
            // equal. The dish's actual sub taste is never compared with an entry.
            bool tasteSame = mainTaste == subTaste;

            // The first matching entry in list order wins. An entry with a subTaste set matches
            // only same-taste dishes, and an entry without one matches only dishes whose tastes
            // differ.
            foreach (TasteCombination tc in tasteCombinationList.list) {
                if (tc.mainTaste == mainTaste) {
                    if (tc.subTaste != null && !tasteSame) {
                        continue;
                    }
                    if (tc.subTaste == null) {
                        if (tasteSame) {
                            continue;
                        }
                    }
                    return tc;
                }
            }

            return tasteNoCombination;
        }

        /// <summary>
        /// 最小ミュージックアクションの成功率成功値.
        /// </summary>
        public float GetMinMusicActionSuccessRateSuccessDish()
        {
            // Returns the second threshold, 0.2 by default. This is the lowest rate above the
            // first step.
            return musicActionBonuses[1].successRate;
        }

        public int GetRankPoint(int dishRank)
        {
            // A rank outside the array gives 0 points rather than an error.
            if (dishRank < 0 || rankReferencePoints.Length <= dishRank) {
                return 0;
            }
            return rankReferencePoints[dishRank];
        }
    }
}
