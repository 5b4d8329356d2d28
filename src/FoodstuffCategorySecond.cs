/*
 * Second-level foodstuff category asset linking to a first-level category, with a normal icon and
 * a flame icon, each drawn with a 64 by 64 SpritePreview.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材種類分け. 種別２
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/FoodstuffCategorySecond" )]
    public class FoodstuffCategorySecond : ImportableObjectBase
    {
        [ImportableObjectReference]
        public FoodstuffCategoryFirst categoryFirst;

        [SpritePreview( 64f, 64f )]
        public Sprite icon;
        [SpritePreview( 64f, 64f )]
        public Sprite flameIcon;
    }
}
