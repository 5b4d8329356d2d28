/*
 * Shows a recipe's ingredient slots. Each FoodStruct is matched to a RequiredFoodInfo by its
 * replacement slot, which sets its ingredient icon, its frame sprite and whether it is locked.
 * Every refresh first resets all slots to the free icon and re-enables their images, then
 * overwrites them from the recipe info. RemoveFood puts the free icon back in one slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuRecipeContentsFood : MonoBehaviour
    {
        [SerializeField]
        RectTransform foodPosParent;

        [SerializeField]
        FoodStruct[] foods;

        [SerializeField]
        Sprite foodFreeIcon;

        [SerializeField]
        Sprite foodLockIcon;

        [SerializeField]
        Sprite fixedFoodFlame;

        [SerializeField]
        Sprite freeFoodFlame;

        [SerializeField]
        Sprite flameFoodFreeIcon;

        [SerializeField] 
        Color iconColor = Color.white;

        private static readonly string FoodCountText = "1/{0}";

        public Sprite FoodFreeIcon { get { return foodFreeIcon; } }

        public Sprite FoodLockIcon { get { return foodLockIcon; } }

        public FoodStruct[] Foods { get { return foods; } }

        public Sprite FlameFoodFreeIcon { get { return flameFoodFreeIcon; } }

        public void SetRecipeInfo(RecipeItemInfo info)
        {
            SetFoodInfo(info);
        }

        public void RemoveFood(RecipeItemInfo.FoodReplacement replacement)
        {
            foreach (var food in foods)
            {
                // Only the first slot with a matching replacement is reset, and its frame and
                // colour are left as they are.
                if (food.Replacement == replacement)
                {
                    food.FoodImage.sprite = foodFreeIcon;
                    break;
                }
            }
        }

        void Awake()
        {
            InitFoodInfo();
        }

        void SetFoodInfo(RecipeItemInfo info)
        {
            InitFoodInfo();

            foreach (var food in foods)
            {
                RequiredFoodInfo requiredFoodInfo = info.GetRequiredFoodInfo(food.Replacement);
                var image = requiredFoodInfo.Icon;
                // A set ingredient icon takes priority. Otherwise, slots that are neither secret
                // nor free show the slot's own icon, while free and secret slots keep the free
                // icon from the reset.
                if(image)
                {
                    food.FoodImage.sprite = image;
                }
                else if (food.Replacement != RecipeItemInfo.FoodReplacement.Secret)
                {
                    if (requiredFoodInfo.Type!= FoodstuffSlot.SlotType.Free)
                    {
                        food.FoodImage.sprite = requiredFoodInfo.Slot.GetIcon();
                    }
                }

                if(requiredFoodInfo.IsUnlocked)
                {
                    var foodstuffSlot = requiredFoodInfo.Slot;
                    // A slot requiring chef level 1 gets the fixed frame, and any other slot, or a
                    // missing one, gets the free frame. Ingredients that are not actually set are
                    // tinted with iconColor.
                    var sprite = foodstuffSlot != null && foodstuffSlot.requirementChefLevel == 1 ? fixedFoodFlame : freeFoodFlame;
                    food.FoodFlame.sprite = sprite;
                    food.FoodFlame.enabled = true;
                    food.FoodImage.color = requiredFoodInfo.IsSetFood ? Color.white : this.iconColor;
                }
                else
                {
                    // A locked slot shows the lock sprite in its frame and hides its icon. The
                    // next reset enables the icon again.
                    food.FoodFlame.sprite = foodLockIcon;
                    food.FoodImage.enabled = false;
                }
            }
        }

        void InitFoodInfo()
        {
            foreach (var food in foods)
            {
                food.FoodInit(this.foodFreeIcon);
                food.FoodImage.enabled = true;
            }
        }
    }
}
