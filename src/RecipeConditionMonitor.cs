/*
 * In debug builds only, registers a window with IMGUIWindowOwner that pages through cookable
 * recipes and edits each recipe's RecipeCondition in place. On each draw the window callback reads
 * the fragment flags, availability and chef cook count, writes back whatever the controls return,
 * and lists each slot with its unlock state and required chef level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
  //デバッグ表示
  public class RecipeConditionMonitor : MonoBehaviour {
    int recipeIndex;
    GUIStyle guiStyle;
    GUIStyle guiStyleSlot;
    List<Recipe> recipeList;

    void Start() {
      if (!Debug.isDebugBuild) return;
      var owner = IMGUIWindowOwner.Instance;
      if (owner) {
        var guiStyleState = new GUIStyleState();
        guiStyleState.textColor = Color.white;
        guiStyle = new GUIStyle();
        guiStyle.fontSize = 16;
        guiStyle.wordWrap = false;
        guiStyle.normal = guiStyleState;
        guiStyle.normal = guiStyleState;
        guiStyleSlot = new GUIStyle();
        guiStyleSlot.fontSize = 14;
        guiStyleSlot.wordWrap = false;
        guiStyleSlot.normal = guiStyleState;
        var screenSize = owner.GuiScreenSize;
        var entrySize = new Vector2(300, 240);
        // The window is anchored from the bottom-right; e.g. on a 1920x1080 GUI screen it starts
        // at x 1320 and y 708.
        var rect = new Rect(screenSize.x - entrySize.x - 300, screenSize.y - entrySize.y - 132, entrySize.x, entrySize.y);
        var entry = new IMGUIWindowOwner.Entry(rect, "Recipe", WindowCallback);
        owner.AddEntry(entry);
      }
    }

    void WindowCallback(int windowID) {
      // The list is fetched once on first draw and kept, so recipes that become cookable later are
      // not listed.
      if (recipeList == null) recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.FindCookableAll();
      GUILayout.BeginHorizontal();
      GUILayout.Label(string.Format("{0:000}/{1:000}", recipeIndex + 1, recipeList.Count));
      if (GUILayout.Button("<")) --recipeIndex;
      if (GUILayout.Button(">")) ++recipeIndex;
      // Clamping after the buttons keeps the index in range, so pressing "<" on the first recipe
      // stays on it.
      recipeIndex = Mathf.Clamp(recipeIndex, 0, recipeList.Count - 1);
      Recipe recipe = recipeList[recipeIndex];
      GUILayout.EndHorizontal();

      RecipeCondition recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);

      GUILayout.Label(string.Format("{0:00} {1}", recipe.rank, recipe.importName), guiStyle);
      GUILayout.BeginHorizontal();
      GUILayout.Label("レシピの欠片 ");
      for (int i = 0; i < RecipeCondition.BitNum; ++i) {
        // SetFragment runs every frame with the toggle's current value, so an unchanged toggle
        // only rewrites the same bit.
        var value = GUILayout.Toggle(recipeCondition.FragmentUnlocked(i), i.ToString());
        recipeCondition.SetFragment(i, value);
      }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      var available = GUILayout.Toggle(recipeCondition.Available, "仙人で開放済み");
      // SetAvailable is called only when the toggle changes, so the achievement notice is not sent
      // on every frame.
      if (available != recipeCondition.Available) {
        recipeCondition.SetAvailable(available);
      }
      if (GUILayout.Button("味の全開放")) {
      }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      GUILayout.Label("シェフ調理回数");
      var text = GUILayout.TextField("" + recipeCondition.ChefCookedCount);
      int count;
      // Text that does not parse is ignored; parsed values are clamped by SetChefCookedCount, so
      // typing 5000 shows 999 on the next frame.
      if (int.TryParse(text, out count)) {
        recipeCondition.SetChefCookedCount(count);
      }
      GUILayout.Label("/" + recipe.hiddenFlavorRequirementChefCookedCount);
      GUILayout.EndHorizontal();
      for (int i = 0; i < recipe.slots.Length; i++) {
        // Each row shows T or F for unlocked, the required chef level as two digits, and the slot
        // summary.
        GUILayout.Label(string.Format("{0} {1:00} {2}", recipeCondition.SlotUnlocked(i) ? "T" : "F", recipe.slots[i].requirementChefLevel, recipe.slots[i].GetSummary()), guiStyleSlot);
      }
      GUI.DragWindow();
    }
  }
}
