/*
 * Produces a foodstuff from dragon manure settings in two random steps: first an index into the
 * caller's foodstuff array, then an index into the added-value list that sets the result's limit
 * value. Each step builds a ratio array with CalcAdditionRatios from two rows of a
 * FoodstuffSpawnRatioList and passes it to FoodstuffSpawnRatio.RandomIndex. The added-value ratio
 * list repeats the spawn list's five-row block once per group, the group being chosen from the
 * foodstuff index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材生産者.
    /// </summary>
    public class FoodstuffProducer : SingletonMonoBehaviour<FoodstuffProducer>
    {
        /// <summary>Definitions of ratio array format.</summary>
        struct DataLayout
        {
            /// <summary>
            /// Row layout inside one five-row block of a ratio list: rows 0 to 3 are base ratios
            /// for manure counts 0 to 3, row 4 is the per-day addition, and Offset is the block
            /// size.
            /// </summary>
            public static readonly int ManureCount0 = 0;
            public static readonly int ManureCount1 = 1;
            public static readonly int ManureCount2 = 2;
            public static readonly int ManureCount3 = 3;
            public static readonly int Addition = 4;
            public static readonly int Offset = 5;
        }

        /// <summary>Dragon manure count minimum.</summary>
        public static readonly int ManureCountMin = 0;
        /// <summary>Dragon manure count maximum.</summary>
        public static readonly int ManureCountMax = 3;

        /// <summary>Dragon manure days minimum.</summary>
        public static readonly int ManureDaysMin = 0;
        /// <summary>Dragon manure days maximum.</summary>
        public static readonly int ManureDaysMax = 50;

        /// <summary>理論値の食材の価値加算値.</summary>
        [SerializeField]
        FoodstuffAddedValueList foodstuffAddedValueList = null;

        /// <summary>出現対象食材分岐用の比較係数リスト.</summary>
        [SerializeField]
        FoodstuffSpawnRatioList foodstuffSpawnRatioList = null;

        /// <summary>食材価値分岐用の比較係数リスト.</summary>
        [SerializeField]
        FoodstuffSpawnRatioList foodstuffAddedValueRatioList = null;

        /// <summary>Foodstuff AddedValue index list.</summary>
        static readonly int[] AddedValueRatioIndexes = new int[]{ 0, 0, 0, 1, 1, 2 };

        /// <summary>
        /// Produce the foodstuff.
        /// </summary>
        /// <param name="foodstuffs">生産対象食材一覧</param>
        /// <param name="dragonManureCount">竜の糞使用個数. 0..ManureCountMax</param>
        /// <param name="dragonManureDays">竜の糞適用日数. 0..ManureDaysMax</param>
        /// <returns>Produced foodstuff</returns>
        public ProducedFoodstuff Produce( Foodstuff[] foodstuffs, int dragonManureCount, int dragonManureDays )
        {
            // Clamping keeps the count a valid row (0 to 3) and bounds the day loop; out-of-range
            // input is pulled to the nearest limit, e.g. a count of 5 becomes 3.
            dragonManureCount = Mathf.Clamp( dragonManureCount, ManureCountMin, ManureCountMax );
            dragonManureDays = Mathf.Clamp( dragonManureDays, ManureDaysMin, ManureDaysMax );

            int foodstuffIndex = CalcSpawnFoodstuffIndex( dragonManureCount, dragonManureDays );
                        
            // The returned index is used directly, so the foodstuffs array needs at least as many
            // entries as the spawn ratio rows hold ratios.
            Foodstuff f = foodstuffs[ foodstuffIndex ];

            int limitValueIndex = CalcAddedValueIndex( foodstuffIndex, dragonManureCount, dragonManureDays );

            FoodstuffAddedValue limitValue = foodstuffAddedValueList.list[ limitValueIndex ];

            ProducedFoodstuff produced = new ProducedFoodstuff( f, limitValue );
            return produced;
        }

        /// <summary>
        /// Calculate spawn foodstuff index.
        /// </summary>
        /// <param name="dragonManureCount">竜の糞使用個数. 0..ManureCountMax</param>
        /// <param name="dragonManureDays">竜の糞適用日数. 0..ManureDaysMax</param>
        /// <returns>生成対象食材インデックス. 0..</returns>
        int CalcSpawnFoodstuffIndex( int dragonManureCount, int dragonManureDays )
        {
            FoodstuffSpawnRatio baseRatio = foodstuffSpawnRatioList.list[ dragonManureCount ];
            FoodstuffSpawnRatio addRatio = foodstuffSpawnRatioList.list[ DataLayout.Addition ];

            int[] ratios = CalcAdditionRatios( baseRatio, addRatio, dragonManureCount, dragonManureDays );

            return FoodstuffSpawnRatio.RandomIndex( ratios );
        }

        /// <summary>
        /// Calculate AddedValue index.
        /// </summary>
        /// <param name="foodstuffIndex">食材生成結果のインデックス. 0..</param>
        /// <param name="dragonManureCount">竜の糞使用個数. 0..ManureCountMax</param>
        /// <param name="dragonManureDays">竜の糞適用日数. 0..ManureDaysMax</param>
        /// <returns>食材加算値生成対象インデックス. 0..</returns>
        int CalcAddedValueIndex( int foodstuffIndex, int dragonManureCount, int dragonManureDays )
        {
            // AddedValueRatioIndexes maps foodstuff indexes 0 to 2 to block 0, 3 and 4 to block 1
            // and 5 to block 2, so the foodstuff index must be below 6. Example: foodstuffIndex 4
            // with count 2 gives offset 5, base row 7 and addition row 9.
            int offset = AddedValueRatioIndexes[ foodstuffIndex ] * DataLayout.Offset;
            int index = offset + dragonManureCount;

            FoodstuffSpawnRatio baseRatio = foodstuffAddedValueRatioList.list[ index ];

            index = offset + DataLayout.Addition;
            FoodstuffSpawnRatio addedValueRatio = foodstuffAddedValueRatioList.list[ index ];

            int[] ratios = CalcAdditionRatios( baseRatio, addedValueRatio, dragonManureCount, dragonManureDays );

            return FoodstuffSpawnRatio.RandomIndex( ratios );
        }

        /// <summary>
        /// 適用日数と係数によって比率を算出.
        /// </summary>
        /// <param name="baseRatio">ベースの比率</param>
        /// <param name="additionRatio">個数に応じた比率補正</param>
        /// <param name="dragonManureDays">竜の糞適用日数. 0..ManureDaysMax</param>
        /// <returns>係数反映後の比率</returns>
        int[] CalcAdditionRatios( FoodstuffSpawnRatio baseRatio, FoodstuffSpawnRatio additionRatio, int dragonManureCount, int dragonManureDays )
        {
            int[] baseRatios = new int[ baseRatio.ratios.Length ];
            // Works on a copy so the ratio asset itself is not changed between calls.
            baseRatio.ratios.CopyTo( baseRatios, 0 );

            // Days only matter with no manure: for any other count the base ratios come back
            // unchanged.
            if ( dragonManureCount == DataLayout.ManureCount0 ) {
                int checkDaysMax = Mathf.Min( dragonManureDays, ManureDaysMax );
                // Each pass is one day: every entry gets its addition, an entry falling to zero or
                // below is set to 0 with its negative remainder taken from the next entry, and the
                // loop stops after that day. Example: base {10,5}, addition {-3,3}, 4 days gives
                // {7,8}, {4,11}, {1,14}, then entry 0 reaches -2, becomes 0, and entry 1 becomes
                // 17-2=15, ending at {0,15}.
                for ( int i = 0; i < checkDaysMax; ++i ) {
                    bool checkNext = false;
                    int absorbValue = 0;
                    for ( int j = 0; j < baseRatios.Length; ++j ) {
                        baseRatios[ j ] += additionRatio.ratios[ j ];

                        if ( absorbValue < 0 ) {
                            baseRatios[ j ] += absorbValue;
                            absorbValue = 0;
                        }

                        // An entry landing exactly on 0 passes nothing on but still ends the loop;
                        // a remainder from the last entry is dropped.
                        if ( baseRatios[ j ] <= 0 ) {
                            absorbValue = baseRatios[ j ];
                            baseRatios[ j ] = 0;
                            checkNext = true;
                        }
                    }

                    if ( checkNext ) {
                        break;
                    }
                }
            }

            return baseRatios;
        }
    }
}
