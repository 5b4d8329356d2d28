/*
 * Holds the cafe's menu as an array of dish slots, any of which may be null. Awake copies the
 * configured array into startDishs so that NewGame can restore it. The indexer setter tells the
 * achievement system about every menu change. AdjustArray packs the dishes that have a recipe to
 * the front of a fresh array of CafeMenuMax slots. Saving and loading go through the Savedata
 * array helpers, and loading also produces CafeMenuMax slots.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BRIMELIN 
{
/// <summary>
/// 喫茶店メニュー構成
/// </summary>
public class CafeMenu : SingletonMonoBehaviour<CafeMenu>, ISavedataSerializer
{
    [SerializeField]
    private Dish[] dishs = new Dish[CafeMenuMax];

    private static readonly int CafeMenuMax = 10;

    public Dish this[int dishNo]
    {
        get
        {
            return dishs[dishNo];
        }

        set
        {
            dishs[dishNo] = value;
            // Without an existing AchievementUnlocker the slot is still set, but no achievement is
            // notified.
            if (!AchievementUnlocker.IsNullInstance)
            {
                AchievementUnlocker.Instance.OnAddCafeMenu();
            }
        }
    }

    public Dish[] GetDishs()
    {
        // This returns the live array, so writes through it skip the achievement notification.
        return dishs;
    }

    public List<Dish> CloneList()
    {
        // The list holds the same Dish references, but adding to or removing from it leaves the
        // menu unchanged.
        return new List<Dish>(dishs);
    }

    private Dish[] startDishs;

    public int Length {
        get {
            return dishs.Length;
        }
    }

    public void Initialize()
    {

    }

    public bool TryGetDish( Recipe recipe, out Dish outDish, out int index)
    {
        // On failure index is also 0, a valid slot, so callers must check the return value.
        if ( recipe == null)
        {
            outDish = null;
            index = 0;
            return false;
        }

        for( int i = 0; i < dishs.Length; i ++)
        {
            if( dishs[i] == null)
            {
                continue;
            }

            // Recipes are compared with ==, and the first matching slot wins.
            if( dishs[i].Recipe == recipe)
            {
                outDish = dishs[i];
                index = i;
                return true;
            }
        }

        outDish = null;
        index = 0;
        return false;
    }

    public void AdjustArray()
    {
        Dish[] newDishs = new Dish[CafeMenuMax];

        int index = 0;
        for(int i = 0; i < dishs.Length; i ++)
        {
            // For example [A, null, B without recipe, C] becomes [A, C, null, …]: empty slots and
            // recipe-less dishes are dropped.
            if( dishs[i] != null && dishs[i].Recipe != null)
            {
                newDishs[index] = dishs[i];
                index ++;
            }
        }

        dishs = newDishs;
    }


    public Dish GetRandom()
    {
        List<Dish> tmpDishList = new List<Dish>();
        for (int i=0; i< dishs.Length; i++)
        {
            if (dishs[i] != null && dishs[i].Recipe !=null)
            {
                tmpDishList.Add(dishs[i]);
            }
        }

        // Random.Range with int arguments excludes the upper bound, so any dish with a recipe can
        // be picked.
        int index = UnityEngine.Random.Range(0, tmpDishList.Count);
        return tmpDishList[index];
    }


    public void NewGame()
    {
        // Cloning means later edits to the menu do not change the saved starting layout, though
        // the Dish objects themselves are shared.
        dishs = (Dish[])startDishs.Clone();
    }

    protected override void Awake()
    {
        base.Awake();

        // This snapshot must be taken before any load or edit, so that NewGame returns to the
        // inspector configuration.
        startDishs = (Dish[])dishs.Clone();
    }

    public Savedata OnSave()
    {
        CafeMenuSavedata sd = new CafeMenuSavedata();
        Savedata.SaveArray(out sd.dishs, dishs);
        return sd;
    }

    public void OnLoad(Savedata ld)
    {
        CafeMenuSavedata sd = ld as CafeMenuSavedata;
        Savedata.LoadArray(out dishs, sd.dishs, CafeMenuMax);
    }

    public Type GetSavedataType()
    {
        return typeof(CafeMenuSavedata);
    }
}
}
