/*
 * Records one customer's order: the ordered, served and eaten dishes, timestamps, outcome and
 * evaluation scores, plus in-memory links to a seat and a spawned dish model. A repository assigns
 * the id with OnCreatedFromRepository and clears it with OnReleasedFromRepository. SpawnDishModel
 * creates the dish object once, and DespawnDishOnly or DespawnDishModel act on it afterwards.
 * OnSave and OnLoad persist only part of the fields: characters and the evaluation as references,
 * dishes as full DishSavedata, and times as ticks.
 */
namespace BRIMELIN
{
  using System;
  using UnityEngine;

  [Serializable]
  public class Order : ISavedataSerializer
  {
    //----------------------------------
    // Value
    //----------------------------------

    [ImportableObjectReference]
    public Character customer;

    public Dish      orderDish;
    public Dish      serveDish;
    public Dish      ateDish;
    public GameTime  orderTime;
    public GameTime  evaluateTime;
    public GameTime  serveTime;
    /// <summary>
    /// leaveTime is not part of the save data, and neither are the flags and characters below,
    /// except lastTakenCharacter.
    /// </summary>
    public GameTime  leaveTime;

    public bool            isLastTakenPlayer;
    public Character       lastTakenCharacter;
    public NpcState        lastTakenOrderNpcState;
    public bool            isWorkPlayer;
    public Character       workCharacter;
    // 客の食事結果
    public OrderResult     result;      // 食事の状態
    public bool            foodStuffsShortage;      // 材料不足か
    // 評価(それぞれ加点)
    public int             evaluatedStaffService;   // 待機従業員のサービスモチベーション評価
    public int             evaluatedTaste;    // 味の評価
    public int             evaluatedTemperature;  // 温度の評価
    public int             evaluatedMouthfeel;   // 食感の評価
    /// <summary>
    /// Written by OrderEvaluator.UpdateOrderEvaluation and averaged by EvaluateOrderList.
    /// </summary>
    public int             evaluatedPoint;    // このオーダーの評価加点
    [ImportableObjectReference]
    public Evaluation      evaluation;

    public OrderList       orderList;
    public GameTime        orderListEnqueueTime;
    [SerializeField]
    private Staff          takeReserveStaff;   // 運んでくる従業員




    //----------------------------------
    // ID
    //----------------------------------
    [SerializeField]
    private int id;
    public Order()
    {
    }

    /// <summary>
    /// True only for the negative results, NotAteTimeOut (-1) and NotAteOrderCancel (-2).
    /// Unconfirmed (0) and AteDish (1) give false.
    /// </summary>
    public bool IsOrderCustomerNotAteLeft
    {
      get
      {
        return result < 0;
      }
    }

    public int ID{ get{ return id; } }

    /// <summary>
    /// The id is not saved. It comes only from the repository and goes back to 0 on release.
    /// </summary>
    public void OnCreatedFromRepository(int id)
    {
      this.id = id;
    }

    public void OnReleasedFromRepository()
    {
      id = 0;
    }

    public GameObject GetCustomerGameObject()
    {
      if(customer == null)
      {
        return null;
      }
      return customer.GetGameObject();
    }

    public GameObject GetLastTakenCharacterObject()
    {
      if( lastTakenCharacter == null )
      {
        return null;
      }
      return lastTakenCharacter.GetGameObject();
    }

    public NpcNavigationPoint GetSeatNavigationPoint()
    {
      return seatNavigationPoint;
    }

    /// <summary>
    /// Returns null when there is no seat point, or when the point's option is not a Seat.
    /// </summary>
    public Seat GetSeat()
    {
      if( seatNavigationPoint == null )
      {
        return null;
      }
      return seatNavigationPoint.option as Seat;
    }

    public void SetSeatNavigationPoint(NpcNavigationPoint seat)
    {
      seatNavigationPoint = seat;
    }

    /// <summary>
    /// Seat point, dish model and plate exist only in memory. OnSave does not write them.
    /// </summary>
    NpcNavigationPoint seatNavigationPoint;

    /// <summary>
    /// When a seat point is set, its option must be a Seat. Otherwise the as-cast gives null and
    /// reading conversationPoint throws.
    /// </summary>
    public GameObject ConversationPosition()
    {
      var seat =  GetSeatNavigationPoint();
      if( seat == null )
      {
        return null;
      }
      var seatData = seat.option as Seat;
      return seatData.conversationPoint.GetGameObject();
    }

    GameObject dishModel;
    DishPlate  dishPlate;

    /// <summary>
    /// Spawns at most one dish model per order. Later calls return the existing object until
    /// DespawnDishModel clears it. SpawnDishPlate runs on every DishPlate under the spawned object,
    /// and the last one found is kept for DespawnDishOnly. The root must carry an OrderContractor,
    /// which is handed this order.
    /// </summary>
    public GameObject SpawnDishModel(NpcPool npcPool, NpcNavigationPoint point, GameObject prefab, GameObject dish, GameObject plate, bool isPlayable, NpcState npcState)
    {
      if( dishModel != null )
      {
        return dishModel;
      }
      var go = NpcSystem.Spawn(npcPool, point, "Dish", npcState, prefab);
      var dishPlates =  go.GetComponentsInChildren<DishPlate>();
      foreach(var d in dishPlates)
      {
        d.SpawnDishPlate(dish, plate);
        dishPlate = d;
      }

      var contractor = go.GetComponent<OrderContractor>();
      contractor.SetOrder(this,isPlayable);

      dishModel = go;
      return go;
    }

    /// <summary>
    /// Does nothing if no model exists. Clearing both fields afterwards lets the next
    /// SpawnDishModel create a fresh object.
    /// </summary>
    public void DespawnDishModel(NpcPool npcPool)
    {
      if( dishModel == null )
      {
        return;
      }
      var npc = dishModel.GetComponent<Npc>();

      NpcSystem.Despawn(npc,npcPool);

      dishModel = null;
      dishPlate = null;
    }

    /// <summary>
    /// Hides only the dish object and keeps the model alive, forcing the given state on its Npc.
    /// dishPlate is set only together with dishModel, so dishModel is non-null here.
    /// </summary>
    public void DespawnDishOnly(NpcState state)
    {
      if( dishPlate == null )
      {
        return;
      }
      dishPlate.DishObj.SetActive(false);

      var npc = dishModel.GetComponent<Npc>();
      npc.SetForceOverWriteState(state);
    }

    public GameObject GetDishModel()
    {
      return dishModel;
    }

    public Staff TakeReserveStaff {
            get
            {
                return takeReserveStaff;
            }

            set
            {
                takeReserveStaff = value;
            }
        }

    /// <summary>
    /// Times are stored as Ticks and restored with SetTicks in OnLoad. A field added here must be
    /// read back in the same way there.
    /// </summary>
    public Savedata OnSave()
    {
      var ld = new OrderSavedata();

      Savedata.SaveReference<Character>(out ld.customer,customer);
      Savedata.Save<DishSavedata, Dish>(out ld.orderDish,orderDish);
      Savedata.Save<DishSavedata, Dish>(out ld.serveDish,serveDish);
      Savedata.Save<DishSavedata, Dish>(out ld.ateDish, ateDish);
      ld.orderTime          = orderTime.Ticks;
      ld.evaluateTime       = evaluateTime.Ticks;
      ld.serveTime          = serveTime.Ticks;
      Savedata.SaveReference<Character>(out ld.lastTakenCharacter,lastTakenCharacter);
      ld.result             = result;
      ld.foodStuffsShortage = foodStuffsShortage;
      ld.evaluatedStaffService = evaluatedStaffService;
      ld.evaluatedTaste     = evaluatedTaste;
      ld.evaluatedTemperature = evaluatedTemperature;
      ld.evaluatedMouthfeel = evaluatedMouthfeel;
      ld.evaluatedPoint     = evaluatedPoint;
      Savedata.SaveReference<Evaluation>(out ld.evaluation,evaluation);

      return ld;
    }

    public void OnLoad(Savedata ld)
    {
      // ld must be an OrderSavedata as produced by OnSave. Otherwise p is null and the first field
      // access throws.
      var p = ld as OrderSavedata;

      Savedata.LoadReference<Character>(out customer,p.customer);
      Savedata.Load<DishSavedata, Dish>(out orderDish,p.orderDish);
      Savedata.Load<DishSavedata, Dish>(out serveDish,p.serveDish);
      Savedata.Load<DishSavedata, Dish>(out ateDish, p.ateDish);
      orderTime.SetTicks( p.orderTime );
      evaluateTime.SetTicks( p.evaluateTime );
      serveTime.SetTicks( p.serveTime );

      Savedata.LoadReference<Character>(out lastTakenCharacter,p.lastTakenCharacter);
      result                  = p.result;
      foodStuffsShortage      = p.foodStuffsShortage;
      evaluatedStaffService   = p.evaluatedStaffService;
      evaluatedTaste          = p.evaluatedTaste;
      evaluatedTemperature    = p.evaluatedTemperature;
      evaluatedMouthfeel      = p.evaluatedMouthfeel;
      evaluatedPoint          = p.evaluatedPoint;
      Savedata.LoadReference<Evaluation>(out evaluation,p.evaluation);
    }

    public System.Type GetSavedataType()
    {
      return typeof( OrderSavedata );
    }
    /// <summary>
    /// IsOrderCustomerNotAteLeft relies on the sign of these values, so any new not-eaten outcome
    /// needs a negative value.
    /// </summary>
    public enum OrderResult
    {
      Unconfirmed = 0,
      AteDish = 1,
      NotAteTimeOut = -1,
      NotAteOrderCancel = -2,
    }
  }
}
