/*
 * Defines a counted item base and a dish item that wraps one Dish. ItemDataDish passes name, rank
 * and icon queries on to the wrapped dish and its recipe. It saves the dish through Savedata
 * together with the count, and OnLoad reverses OnSave using the type reported by GetSavedataType.
 */
namespace BRIMELIN
{
  using System;
  using UnityEngine;

  [Serializable]
  public class ItemData
  {
    [SerializeField]
    int count;

    public ItemData(){}
    public int Count
    {
      get
      {
        return count;
      }
      set
      {
        count = value;
      }
    }
  }

  [Serializable]
  public class ItemDataDish : ItemData, ISavedataSerializer
  {
    [SerializeField]
    Dish dish;


    /// <summary>
    /// Leaves Dish null, so the name, rank and icon accessors need OnLoad or the other constructor
    /// to supply a dish first.
    /// </summary>
    public ItemDataDish()
    {
      Dish = null;
    }
    public ItemDataDish(Dish dish, int count = 1)
    {
      Dish = dish;
      Count = count;
    }

    public Dish Dish
    {
      get
      {
        return dish;
      }
      private set
      {
        dish = value;
      }
    }
    public string GetLocalizedName()
    {
      return Dish.GetLocalizedName();
    }

    public int Rank()
    {
      return Dish.Rank;
    }
    public Sprite GetIcon()
    {
      return Dish.Recipe.dishIcon;
    }


    public Savedata OnSave()
    {
      var ld = new ItemDataDishSavedata();
      // The dish is written as full DishSavedata rather than as a reference, and OnLoad rebuilds
      // it with the matching Load call.
      Savedata.Save<DishSavedata, Dish>(out ld.dish, dish);
      ld.count = Count;
      return ld;
    }

    public void OnLoad(Savedata ld)
    {
      ItemDataDishSavedata dishData = ld as ItemDataDishSavedata;

      Savedata.Load<DishSavedata, Dish>(out dish, dishData.dish);
      Count = dishData.count;
    }
    public Type GetSavedataType()
    {
      return typeof(ItemDataDishSavedata);
    }
  }
}
