/*
 * Debug viewer that lets a user pick any cookable recipe from a scrolling two-column grid and
 * shows its dish and plate prefabs in the scene. Start takes recipes from the RecipeRepository
 * singleton, keeps only the cookable ones in three parallel arrays and spawns entry 0. OnGUI
 * scales the grid from the guiScreenSize design size and calls CreateDish when the selection
 * changes. CreateDish destroys the previous pair before instantiating the new one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
/// <summary>
/// それぞれのレシピを試聴するデバッグ
/// </summary>
public class DishTestContorol : MonoBehaviour
{
    // リスト
    List<Recipe> recipeList;

    /// <summary>
    /// These three arrays share one index: entry j of recipePrefab, platePrefab and recipeName all
    /// describe the j-th cookable recipe, not the j-th entry of recipeList.
    /// </summary>
    GameObject[] recipePrefab;
    GameObject[] platePrefab;
    string[] recipeName;
    GameObject dishObject;
    GameObject plateObject;
    int arrLength;
    int index;
    string[] recipeNames;

    [SerializeField]
    Vector2 guiScreenSize = new Vector2(1600f, 900f);    // GUIに表示するUI全体のサイズ
    [SerializeField, ReadOnly]
    Vector2 screenSize = Vector2.zero;                   // 現在のスクリーンサイズ
    [SerializeField, ReadOnly]
    Vector2 screenScale = Vector2.one;                   // GUIをスクリーンに合わせて拡大縮小する、比率
    Vector2 scrollPosition = Vector2.zero;                  // スクロールの位置

    // Use this for initialization
    void Start()
    {
        recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.FindAll() ;

        // The first pass only counts cookable recipes, so the arrays can be sized exactly before
        // the second pass fills them.
        for (int i = 0; i < recipeList.Count; i++)
        {
            if (recipeList[i].cookable)
            {
                arrLength++;
            }
        }
        recipePrefab = new GameObject[arrLength];
        platePrefab = new GameObject[arrLength];
        recipeName = new string[arrLength];

        int j = 0;
        for (int i = 0; i < recipeList.Count; i++)
        {
            if(recipeList[i].cookable)
            {
                recipePrefab[j] = recipeList[i].dishPrefab;
                platePrefab[j] = recipeList[i].plate.platePrefab;
                // The label is a three-digit, 1-based number above the import name; for j = 0 the
                // first line reads "001" and the name follows on the next line.
                recipeName[j] = string.Format("{0:d3}\n{1}", j + 1, recipeList[i].importName);
                j++;
            }
        }

        CreateDish(index);
    }

    void OnGUI()
    {
        // IMGUIのスケールを自動調整する
        screenSize = new Vector2(Screen.width, Screen.height);
        screenScale = new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y);
        GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);

        IMGUIWindowOwner.EnableCustomGUISkin();
        // ウィンドウを描画開始.
        Rect rect0 = new Rect(0f, 0f, 1600f * 0.4f, 900f);
        GUI.Box(rect0, "Select Dish");

        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(1600f * 0.4f), GUILayout.Height(900f));
        // Grid height uses integer division: 5 entries give 96 * 5 / 2 = 240 units for three rows
        // of two columns.
        int newIndex = GUILayout.SelectionGrid(index, recipeName, 2, GUILayout.Width(1600f * 0.4f - 20f), GUILayout.Height(96 * recipeName.Length / 2));
        if (index != newIndex)
        {
            index = newIndex;
            CreateDish(index);
        }
        GUILayout.EndScrollView();

        GUI.matrix = Matrix4x4.identity;
    }


    public void CreateDish(int DishNumber)
    {
        // The dish and plate are always created together, so checking the dish alone decides
        // whether both are destroyed.
        if(dishObject != null)
        {
            Destroy(dishObject);
            Destroy(plateObject);
        }
        // Add a small Vertical Offset
        Vector3 offsetMainTable = new Vector3(0f, 0.38f, 0f);
        // Both objects share one spot, 0.38 units up and turned half a turn about Y, so the dish
        // sits on its plate.
        Quaternion plateRotation = Quaternion.Euler(0, 180 ,0);
        dishObject = (GameObject)Instantiate(recipePrefab[DishNumber], offsetMainTable, plateRotation);
        plateObject = (GameObject)Instantiate(platePrefab[DishNumber], offsetMainTable, plateRotation);
    }
}
}
