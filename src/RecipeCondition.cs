/*
 * Tracks one recipe's progress: a bitmask of four unlocked fragments, an availability flag, a chef
 * cook count that gates the hidden flavor, and the last dish with the foodstuffs and hidden flavor
 * used for it. Whether a slot is unlocked is not stored; it is worked out on each call from the
 * chef's current level in the staff repository. OnSave copies the serialized fields and the used
 * ingredients into a RecipeConditionSavedata, and OnLoad reads them back in the same order from
 * the type that GetSavedataType reports.
 */
using System;
using UnityEngine;

namespace BRIMELIN {
  [Serializable]
  public class RecipeCondition : ISavedataSerializer {
    [ImportableObjectReference, SerializeField]
    private Recipe recipe;

    //Binaryに変換し、左から順にフラグを立て、持っている欠片数とてあわせる。
    [SerializeField]
    private int fragments;
    /// <summary>
    /// Upper bound applied by both AddChefCookedCount and SetChefCookedCount, so the count always
    /// stays within 0..999.
    /// </summary>
    public static readonly int MaxChefCookedCount = 999;
    /// <summary>
    /// Number of fragments; FragmentUnlocked also treats this value as a pseudo-index that means
    /// "all fragments".
    /// </summary>
    public static readonly int BitNum = 4;//為念32を分母2の指数の単位で固定小数のように表示するため4で固定
    /// <summary>
    /// Mask with the low four bits set, one bit per fragment 0 to 3.
    /// </summary>
    private static readonly int BitFill = 0b1111;
    [SerializeField]
    private bool available;
    [SerializeField]
    private Dish lastMadeDish;
    [SerializeField]
    private int chefCookedCount;
    private ProducedFoodstuff usedHiddenFlavor;
    private ProducedFoodstuff[] usedFoodstuffs = new ProducedFoodstuff[4];

    public RecipeCondition(Recipe recipe) {
      this.recipe = recipe;
    }

    public Recipe Recipe {
      get { return recipe; }
    }

    /// <summary>
    /// Sets or clears only bit fragmentNo, so other fragments are untouched; e.g. fragmentNo 2 with
    /// unlocked true ORs in 0b0100.
    /// </summary>
    public void SetFragment(int fragmentNo, bool unlocked) {
      if (unlocked) {
        fragments |= 1 << fragmentNo;
      }
      else {
        fragments &= ~(1 << fragmentNo);
      }
    }

    public bool Available {
      get { return available; }
    }

    /// <summary>
    /// The flag is stored first, and the achievement unlocker is told only when it exists and the
    /// new value is true, so clearing the flag never reaches it.
    /// </summary>
    public void SetAvailable(bool available) {
      this.available = available;

      if (SingletonMonoBehaviour<AchievementUnlocker>.IsNullInstance) {
        return;
      }

      if (available == true) {
        SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnRecipeAvailable();
      }
    }

    public void LockAllFragment() {
      fragments = 0;
    }

    public void UnlockAllFragment() {
      fragments = BitFill;
    }

    /// <summary>
    /// Only the low four bits are checked, so a bit set by SetFragment at index 4 or higher has no
    /// effect here.
    /// </summary>
    public bool AllFragmentUnlocked {
      get { return (fragments & BitFill) == BitFill; }
    }

    public bool FragmentUnlocked(int fragmentNo) {
      // Index 4 asks whether all four fragments are set; e.g. with fragments 0b0111, index 0
      // returns true but index 4 returns false.
      if (fragmentNo == BitNum) return AllFragmentUnlocked;
      return (fragments & (1 << fragmentNo)) != 0;
    }

    public bool AvailableHiddenFlavor {
      // Becomes true once the cook count reaches the recipe's requirement, so a requirement of 0
      // makes it true from the start.
      get { return recipe.hiddenFlavorRequirementChefCookedCount <= chefCookedCount; }
    }

    public int ChefCookedCount {
      get { return chefCookedCount; }
    }

    public void AddChefCookedCount(int count) {
      // Negative counts can lower the total, and the sum is clamped; e.g. 995 plus 10 stores 999,
      // and 3 minus 5 stores 0.
      chefCookedCount = Mathf.Clamp(chefCookedCount + count, 0, MaxChefCookedCount);
    }

    public void SetChefCookedCount(int count) {
      chefCookedCount = Mathf.Clamp(count, 0, MaxChefCookedCount);
    }

    public bool SlotUnlocked(int slotNo) {
      // A negative requirementChefLevel means the slot never unlocks; otherwise the slot unlocks
      // when the chef's current level is at least the requirement.
      var slot = recipe.slots[slotNo];
      if (slot.requirementChefLevel < 0) {
        return false;
      }
      var staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.GetChefCondition();
      if (slot.requirementChefLevel <= staffCondition.GetStatus().level) {
        return true;
      }
      return false;
    }

    public int NeedFoodstuffNum() {
      var needFoodstuffNum = 0;
      foreach (var slot in recipe.slots) {
        // Counts only slots whose requirement is exactly level 1, not every slot that is unlocked
        // now.
        if (slot.requirementChefLevel == 1) ++needFoodstuffNum;
      }
      return needFoodstuffNum;
    }
    public Dish LastMadeDish {
      get { return lastMadeDish; }
      set { lastMadeDish = value; }
    }
    public ProducedFoodstuff[] UsedFoodstuffs {
      get { return usedFoodstuffs; }
      set { usedFoodstuffs = value; }
    }
    public ProducedFoodstuff UsedHiddenFlavor {
      get { return usedHiddenFlavor; }
      set { usedHiddenFlavor = value; }
    }

    public void HiddenFlavorAllUnlock() {
      // Only raises the count to the requirement and never lowers a higher count.
      if (chefCookedCount < recipe.hiddenFlavorRequirementChefCookedCount)
        chefCookedCount = recipe.hiddenFlavorRequirementChefCookedCount;
    }

    public Savedata OnSave()
    {
      var savedata = new RecipeConditionSavedata();
      Savedata.SaveReference(out savedata.recipe, recipe);
      savedata.fragments = fragments;
      savedata.available = available;
      Savedata.Save(out savedata.lastMadeDish, lastMadeDish);
      savedata.chefCookedCount = chefCookedCount;
      Savedata.SaveArray(out savedata.usedFoodstuffs, usedFoodstuffs);
      Savedata.Save(out savedata.usedHiddenFlavor, usedHiddenFlavor);
      return savedata;
    }

    public void OnLoad(Savedata ld)
    {
      var savedata = ld as RecipeConditionSavedata;
      Savedata.LoadReference(out recipe, savedata.recipe);
      fragments = savedata.fragments;
      available = savedata.available;
      Savedata.Load(out lastMadeDish, savedata.lastMadeDish);
      chefCookedCount = savedata.chefCookedCount;
      // The length 4 matches the array size set in the field initializer.
      Savedata.LoadArray (out usedFoodstuffs, savedata.usedFoodstuffs, 4);
      Savedata.Load(out usedHiddenFlavor, savedata.usedHiddenFlavor);
    }

    public Type GetSavedataType()
    {
      return typeof(RecipeConditionSavedata);
    }
  }
}
