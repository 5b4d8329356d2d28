/*
 * Holds the game's inventory as one scene singleton: two foodstuff lists (player-carried and
 * stock), a dish list and a single dragon manure counter. Initialize builds the lists, then
 * NewGame fills both foodstuff lists with one zero-count entry for every foodstuff and added-value
 * pair, so later adds merge into an existing entry and removals only lower counts. Each frame,
 * Update watches main quest progress and drops matching reward foodstuffs into the stock list.
 * OnLoad sets a flag so the first check after loading only records progress, and OnSave and OnLoad
 * convert all four collections through the Savedata helpers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BRIMELIN
{
	/// <summary>
	/// アイテムインベントリ.
	/// </summary>
	public class ItemInventory : SingletonMonoBehaviour<ItemInventory>, ISavedataSerializer
	{
		/// <summary>
		/// 食材加成値リスト.
		/// </summary>
		[SerializeField]
		private FoodstuffAddedValueList foodstuffAddedValueList = null;

		/// <summary>
		/// 食材ストックリスト.
		/// </summary>
		[SerializeField]
		private RewardStockList rewardStockList = null;

		/// <summary>
		/// 食材アイテムリスト.
		/// </summary>
		[SerializeField]
		private List<ItemDataFoodstuff> playerFoodstuffList = null;
		/// <summary>
		/// Stock counterpart of the player list; every method picks between the two with a bool
		/// player argument, and false means this list.
		/// </summary>
		[SerializeField]
		private List<ItemDataFoodstuff> stockFoodstuffList = null;
		/// <summary>
		/// Created only in Initialize and exposed through the TemporaryFoodstuffList property,
		/// which can also replace it; no other member of this class reads it.
		/// </summary>
		private List<ItemDataFoodstuff> temporaryFoodstuffList;

		/// <summary>
		/// 料理アイテムリスト.
		/// </summary>
		[SerializeField]
		private List<ItemDataDish> dishList = null;

		/// <summary>
		/// ドラゴンフンアイテム.
		/// </summary>
		private ItemDataDragonManure dragonManure = null;

		/// <summary>
		/// 食材アイテムリストの容量.
		/// </summary>
		[SerializeField]
		private int itemFoodstuffMax = 50;
		/// <summary>
		/// Cap on a stock entry's count, applied when AddFoodstuff merges into an existing entry;
		/// itemFoodstuffMax is the player-side cap.
		/// </summary>
		[SerializeField]
		private int itemStockFoodstuffMax = 100;
		/// <summary>
		/// Initial capacity only; the list can grow past it.
		/// </summary>
		private static readonly int TemporaryFoodstuffListCapacity = 10;

		/// <summary>
		/// 料理アイテムリストの容量.
		/// </summary>
		[SerializeField]
		private int itemDishMax = 5;
		/// <summary>
		/// Limit on dishList length checked by IsAddDishEnable, and also the initial capacity given
		/// in Initialize.
		/// </summary>
		private static readonly int DishListCapacity = 104;

		/// <summary>
		/// Five ascending success rates passed to DishProducer as musicActionSuccessRate;
		/// DishAllUnlocked uses only the last one, and DebugDishAllTasteUnlocked uses all five.
		/// </summary>
		private static readonly float[] DishSuccessRates = new float[]{ 0.2f, 0.5f, 0.7f, 0.8f, 1f };

		/// <summary>
		/// ドラゴンフンアイテムの容量.
		/// </summary>
		[SerializeField]
		private int itemDragonManureMax = 9;

		[HeaderAttribute("Debug")]
		[SerializeField]
		private KeyCode keyUnlockItem = KeyCode.F12;

		/// <summary>
		/// 報酬ストック.
		/// </summary>
		private int checkRewardProgress = -1;

		/// <summary>
		/// ロード直後の進行状況を報酬済みとして扱う.
		/// </summary>
		private bool syncRewardProgressOnLoad = false;

		/// <summary>
		/// アイテムインベントリを取得します.
		/// </summary>
		/// <value>アイテムが含まれるリスト.</value>
		public ItemDataFoodstuff[] PlayerFoodstuffList
		{
			// Returns a new array of the entries whose Count is above zero, hiding the zero-count
			// placeholders that NewGame creates and RemoveFoodstuff leaves behind; the entries are
			// the stored objects, so changing one changes the inventory.
			get
			{
				List<ItemDataFoodstuff> list = playerFoodstuffList;
				List<ItemDataFoodstuff> temporaryList = list.FindAll(
					itemData => itemData.Count > 0
				);
				return temporaryList.ToArray();
			}
		}

		public ItemDataFoodstuff[] StockFoodstuffList
		{
			// Same zero-count filtering as PlayerFoodstuffList, applied to the stock list.
			get
			{
				List<ItemDataFoodstuff> list = stockFoodstuffList;
				List<ItemDataFoodstuff> temporaryList = list.FindAll(
					itemData => itemData.Count > 0
				);
				return temporaryList.ToArray();
			}
		}
		
		public List<ItemDataFoodstuff> TemporaryFoodstuffList
		{
			get { return temporaryFoodstuffList; }
			set { temporaryFoodstuffList = value; }
		}

		public ItemDataDish[] DishList
		{
			// ToArray gives a snapshot, so adding or removing through it does not affect the
			// inventory; use AddDish and RemoveDish instead.
			get { return dishList.ToArray(); }
		}

		public ItemDataDragonManure DragonManure
		{
			get { return dragonManure; }
		}

		public int ItemStockFoodStuffMax
		{
			get{ return itemStockFoodstuffMax; }
		}

		public int ItemDragonManureMax
		{
			get{ return itemDragonManureMax; }
		}

		//====================================================================================================
		// グローバルメソッド
		//

		/// <summary>
		/// 初期化.
		/// </summary>
		void Start ()
		{
			Initialize();
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize(){
			// 追加加成値の一覧
			List<Foodstuff> foodstuffList = SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll();
			// Capacity for one entry per foodstuff and added-value pair; for example, 30
			// foodstuffs and 4 added values give 120.
			int maximumItemCount = foodstuffList.Count * foodstuffAddedValueList.list.Count;
			playerFoodstuffList = new List<ItemDataFoodstuff>( maximumItemCount );
			stockFoodstuffList  = new List<ItemDataFoodstuff>( maximumItemCount );

			temporaryFoodstuffList = new List<ItemDataFoodstuff>(TemporaryFoodstuffListCapacity);
			dishList = new List<ItemDataDish>( DishListCapacity );
			// All lists must exist before NewGame runs, because it clears and refills them.
			dragonManure = new ItemDataDragonManure();

			this.NewGame ();
		}
		//新しいゲーム用
		//データはクリア　食材も
		public void NewGame(){
			// データクリア
			this.playerFoodstuffList.Clear ();
			// Clearing first keeps the refill from doubling entries; isInit true appends
			// zero-count entries without merging and without touching obtained flags.
			FoodstuffAllUnlocked(true,0,true);
			this.stockFoodstuffList.Clear ();
			FoodstuffAllUnlocked(false,0,true);
			// Resets the count on the existing manure object rather than replacing it.
			this.DragonManure.Count = 0;
			this.dishList.Clear ();
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		private void Update()
		{
			// Runs every frame, but the check returns early unless quest progress has changed.
			CheckRewardStock();
		}

		/// <summary>
		/// 食材アイテムデータを追加.
		/// </summary>
		/// <param name="itemData">食材アイテム.</param>
		public void AddFoodstuff( ItemDataFoodstuff itemData, bool player )
		{
			List<ItemDataFoodstuff> list = !player ? stockFoodstuffList : playerFoodstuffList;

			// Lookup uses the equality that ItemDataFoodstuff defines, so the incoming object need
			// not be the stored instance.
			int index = list.IndexOf( itemData );
			if( index != -1 ){
				// 追加データが既に存在する場合、既存データを更新して数量を超えないよう制限する.
				list[ index ].Count	+= itemData.Count;
				// Only this merge path applies the cap: with a player cap of 50, holding 45 and
				// adding 10 stores 50. A new entry is appended with its count as given.
				int max = !player ? itemStockFoodstuffMax : itemFoodstuffMax;
				list[ index ].Count	= Mathf.Min( list[ index ].Count, max );
			} else {
				// 追加データが未存在の場合、新たにリスト末尾に追加する.
				list.Add( itemData );
			}

			// The obtained flag applies to the player list only, and the achievement call fires
			// just once per foodstuff, when its condition first turns obtained.
			if (player) {
				// 食材を入手したフラグを立てる.
				FoodstuffCondition foodstuffCondition = SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance.Find( itemData.ProducedFoodstuff.Foodstuff );
				if( foodstuffCondition != null ){
					if( !foodstuffCondition.Obtained ){
						foodstuffCondition.Obtained	= true;
						// 実績判定を行う.
						if( !SingletonMonoBehaviour<AchievementUnlocker>.IsNullInstance ){
							SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnObtainedFoodsutff();
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends without searching for an existing entry and without the cap or the obtained
		/// flag; only the initial fill calls it, so each combination gets exactly one entry.
		/// </summary>
		void AddFoodstuffLast( ItemDataFoodstuff itemData, bool player )
		{
			List<ItemDataFoodstuff> list = !player ? stockFoodstuffList : playerFoodstuffList;
			list.Add (itemData);
		}



		/// <summary>
		/// 食材アイテムデータを削除.
		/// </summary>
		/// <param name="itemData">食材アイテム.</param>
		public void RemoveFoodstuff( ItemDataFoodstuff itemData, bool player )
		{
			List<ItemDataFoodstuff> list = !player ? stockFoodstuffList : playerFoodstuffList;

			// 存在するアイテムを削除する.
			int index = list.IndexOf( itemData );
			if( index != -1 ){
				// Entries are never removed from the list: a count that reaches or passes zero is
				// set to 0 and stays as a hidden placeholder. Removing an absent item does
				// nothing.
				list[ index ].Count	-= itemData.Count;
				if( list[ index ].Count <= 0 ){		// 負数を防ぐ.
					list[ index ].Count	= 0;
				}
			}
		}

		/// <summary>
		/// 食材アイテムを検索.
		/// </summary>
		/// <param name="itemData">食材アイテム.</param>
		/// <param name="player">Player.</param>
		public ItemDataFoodstuff FindFoodstuff( ItemDataFoodstuff itemData, bool player )
		{
			List<ItemDataFoodstuff> list = !player ? stockFoodstuffList : playerFoodstuffList;

			// 存在するアイテムを検索する.
			int index = list.IndexOf( itemData );
			// Returns the stored instance rather than the argument, so the caller reads the held
			// count.
			return index == -1 ? null : list[ index ];
		}

		/// <summary>
		/// 料理アイテムデータを追加.
		/// </summary>
		/// <param name="itemData">料理アイテム.</param>
		public bool AddDish( ItemDataDish itemData )
		{
			// Past the capacity the dish is not stored, but true is returned either way; call
			// IsAddDishEnable beforehand to know whether the dish is kept.
			if( IsAddDishEnable() ){
				dishList.Add( itemData );
			}
			// インベントリ容量オーバー警告は外す.
			return true;
		}

		/// <summary>
		/// 料理アイテムデータを削除.
		/// </summary>
		/// <param name="itemData">料理アイテム.</param>
		public void RemoveDish( ItemDataDish itemData )
		{
			// Removes the first dish equal to the argument, if there is one.
			dishList.Remove( itemData );
		}

		/// <summary>
		/// 料理アイテムを追加可能かを取得.
		/// </summary>
		/// <returns><c>true</c> 追加可能, <c>false</c> 追加不可.</returns>
		public bool IsAddDishEnable()
		{
			return dishList.Count < DishListCapacity;
		}


		/// <summary>
		/// ドラゴンフンを追加.
		/// </summary>
		/// <param name="itemData">ドラゴンフン.</param>
		public void AddDragonManure( ItemDataDragonManure itemData )
		{
			// Adds the incoming count to the single stored manure object; the argument object
			// itself is not kept.
			dragonManure.Count	+= itemData.Count;

			// インベントリ容量オーバー警告は外す.
		}

		/// <summary>
		/// ドラゴンフンを削除.
		/// </summary>
		/// <param name="itemData">ドラゴンフン.</param>
		public void RemoveDragonManure( ItemDataDragonManure itemData )
		{
			dragonManure.Count -= itemData.Count;
		}


		/// <summary>
		/// デバッグ：全食材アイテムの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugFoodstuffAllUnlocked( bool player = true )
		{
			// Calls to this method are dropped unless UNITY_EDITOR or DEVELOPMENT_BUILD is
			// defined. It fills with the cap of the chosen list, and merging clamps each entry at
			// that cap.
			int itemCount = !player ? itemStockFoodstuffMax : itemFoodstuffMax;
			FoodstuffAllUnlocked( player, itemCount, false );
			Debug.Log( "DebugFoodstuffAllUnlocked" );
		}

		/// <summary>
		/// 全食材アイテムの入手.
		/// </summary>
		/// <param name="player">Player.</param>
		/// <param name="itemCount">Item count.</param>
		/// <param name="isInit">初期設定である場合はtrue.</param>
		void FoodstuffAllUnlocked( bool player, int itemCount,bool isInit )
		{
			// 食材リスト
			List<Foodstuff> foodstuffList = SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll();

			// 食材アイテムを所持している食材分、実行
			for (int i = 0; i < foodstuffList.Count; ++i){
				Foodstuff itemFoodstuff = foodstuffList[ i ];

				// 食材アイテムを所持している加成値分、実行
				for (int ii = 0; ii < foodstuffAddedValueList.list.Count; ++ii) {
					FoodstuffAddedValue itemAddValue = foodstuffAddedValueList.list[ ii ];

					// Builds one item per foodstuff and added-value pair, so the list gains as
					// many entries as foodstuffs times added values, which matches the capacity
					// set in Initialize.
					ProducedFoodstuff itemProduced = new ProducedFoodstuff(itemFoodstuff, itemAddValue);

					// 食材アイテムのデータを作成
					ItemDataFoodstuff itemData = new ItemDataFoodstuff(itemProduced, itemCount);

					// The initial fill appends blindly; otherwise AddFoodstuff merges, caps and,
					// for the player list, marks the foodstuff obtained.
					if (isInit) {
						SingletonMonoBehaviour <ItemInventory>.Instance.AddFoodstuffLast( itemData, player );

					} else {
						SingletonMonoBehaviour <ItemInventory>.Instance.AddFoodstuff(itemData,player);
					}
				}
			}
		}

		/// <summary>
		/// 報酬として受け取る食材を入手.
		/// </summary>
		void CheckRewardStock()
		{
			//クエスト条件リポジトリがNULLの場合は 処理を止める
			if( SingletonMonoBehaviour<QuestConditionRepository>.IsNullInstance ){
				// Without the quest repository nothing happens and the stored progress stays as it
				// was, so a change is still noticed once the repository appears.
				return;
			}

			QuestConditionRepository repo = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
			//クエストの進行状況を取得
			int progress = repo.QuestMainProgress;
			// The first check after OnLoad adopts the loaded progress as already rewarded, so
			// rewards for progress reached before saving are not granted again.
			if( syncRewardProgressOnLoad ){
				syncRewardProgressOnLoad	= false;
				checkRewardProgress	= progress;
				return;
			}
			// Rewards are given only on frames where progress differs from the last value seen;
			// the starting value of -1 makes the first check count as a change.
			if( checkRewardProgress == progress ){
				return;
			}
			checkRewardProgress	= progress;

			if( rewardStockList == null ){
				return;
			}

			foreach( RewardStock item in rewardStockList.list ){
				// An entry pays out when progress moves to one past its own value: an entry with
				// progress 2 pays out when progress becomes 3. If progress jumps from 1 to 4 in
				// one step, only entries with progress 3 pay out.
				int condition = item.progress + 1;
				if( condition != checkRewardProgress ){
					continue;
				}

				for( int i = 0; i < item.list.Length; ++i ){

					// Rewards always go to the stock list, merged and capped at the stock maximum,
					// and never set the obtained flag.
					RewardStock.Data itemStock = item.list[ i ];

					//生産物の生成
					ProducedFoodstuff itemProduced = new ProducedFoodstuff( itemStock.foodstuff, itemStock.addedValue );

					//食材アイテムのデータを作成
					ItemDataFoodstuff itemData = new ItemDataFoodstuff( itemProduced, itemStock.count );

					//食材アイテム追加
					SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff( itemData, false );
				}
				Debug.LogFormat( "GetRewardStock: '{0}', {1}({2})", item.name, item.progress, checkRewardProgress );
			}
		}

		/// <summary>
		/// デバッグ：全料理レシピの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugRecipeUnlocked()
		{
			// レシピリスト
			List<Recipe> recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

			// 料理アイテムを所持しているレシピ分、実行
			for( int i = 0; i < recipeList.Count; ++i ){
				Recipe itemRecipe = recipeList[ i ];

				RecipeCondition recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( itemRecipe );
				// Only recipes that hold every fragment become available; the others are left
				// unchanged.
				if( recipeCondition.AllFragmentUnlocked ){
					recipeCondition.SetAvailable( true );
				}
			}
			Debug.Log( "DebugRecipeUnlocked" );
		}
		/// <summary>
		/// Tells whether DebugRecipeUnlocked would change anything: true as soon as one recipe has
		/// every fragment but is not yet available.
		/// </summary>
		public bool IsEnableRecipeUnlocked()
		{
			// レシピリスト
			List<Recipe> recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

			// 料理アイテムを所持しているレシピ分、実行
			for( int i = 0; i < recipeList.Count; ++i ){
				Recipe itemRecipe = recipeList[ i ];

				RecipeCondition recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( itemRecipe );
				if( recipeCondition.AllFragmentUnlocked && !recipeCondition.Available ){
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// デバッグ：全料理レシピの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugRecipeAllUnlocked( bool available )
		{
			// レシピリスト
			List<Recipe> recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

			// 料理アイテムを所持しているレシピ分、実行
			for( int i = 0; i < recipeList.Count; ++i ){
				Recipe itemRecipe = recipeList[ i ];

				RecipeCondition itemRecipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( itemRecipe );

				// フラグメントを入手する.
				for( int ii = 0; ii < 4; ++ii ){
					// Marks fragment indices 0 to 3 as held for every recipe.
					itemRecipeCondition.SetFragment( ii, true );
				}

				// With available false, only fragments are granted and availability stays as it
				// was.
				if( available ){
					if( itemRecipeCondition.AllFragmentUnlocked ){
						itemRecipeCondition.SetAvailable( true );
					}
				}
			}
			Debug.Log( "DebugRecipeAllUnlocked" );
		}

		/// <summary>
		/// デバッグ：全料理アイテムの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugDishAllUnlocked()
		{
			// Produces one of each dish at the top success rate.
			DishAllUnlocked( 1 );

			Debug.Log( "DebugDishAllUnlocked" );
		}

		public void DishAllUnlocked( int itemCount )
		{
			// レシピリストと失敗レシピ.
			List<Recipe> recipeList = new List<Recipe>( SingletonMonoBehaviour<RecipeRepository>.Instance.GetList() );
			// The failure recipe is added to a copy of the repository list, so the repository's
			// own list is not altered.
			Recipe recipeFailed	= SingletonMonoBehaviour<DishEvaluator>.Instance.GetRecipeFailed();
			recipeList.Add( recipeFailed );

			// 料理アイテムを所持しているレシピ分、実行
			for( int i = 0; i < recipeList.Count; ++i ){
				Recipe itemRecipe = recipeList[ i ];

				// Starting at the last index makes the loop run once, using only the rate 1f; for
				// example, 12 recipes plus the failure recipe give 13 dishes, all within the 104
				// capacity.
				for( int ii = DishSuccessRates.Length - 1; ii < DishSuccessRates.Length; ++ii ){
					DishProducer.ProduceParam param = new DishProducer.ProduceParam();
					param.recipe							= itemRecipe;
					// The failure recipe is produced with a rate of 0.
					param.musicActionSuccessRate	= itemRecipe == recipeFailed ? 0f : DishSuccessRates[ ii ];

					// 料理を生成
					Dish itemDish	= SingletonMonoBehaviour<DishProducer>.Instance.Produce( param );

					// 料理アイテムのデータを作成
					ItemDataDish itemData = new ItemDataDish( itemDish, itemCount );

					SingletonMonoBehaviour<ItemInventory>.Instance.AddDish( itemData );
				}
			}
		}

		/// <summary>
		/// デバッグ：全料理アイテムの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugDishAllTasteUnlocked( Recipe recipe )
		{
			// 味の組み合わせリスト.
			TasteCombinationList tasteCombinationList = SingletonMonoBehaviour<DishEvaluator>.Instance.GetTasteCombinationList();

			// クリアする.
			dishList.Clear();

			//成功度を0-1の間に分けたものが入っている
			for( int i = 0; i < DishSuccessRates.Length; ++i ){
				// One param is reused for every taste combination under this rate; a fresh dish is
				// produced each time because its taste is overwritten below.
				DishProducer.ProduceParam param = new DishProducer.ProduceParam();
				param.recipe							= recipe;
				param.musicActionSuccessRate	= DishSuccessRates[ i ];

				// 味の組み合わせ.
				for( int ii = 0; ii < tasteCombinationList.list.Count; ++ii ){
					TasteCombination tasteCombination = tasteCombinationList.list[ ii ];
					
					// 料理の生成.
					Dish itemDish	= SingletonMonoBehaviour<DishProducer>.Instance.Produce( param );

					// 主味.
					// 副味.
					itemDish.DebugOverwriteTaste( tasteCombination.mainTaste, tasteCombination.subTaste );

					// 料理アイテムのデータを作成
					ItemDataDish itemData = new ItemDataDish( itemDish, 1 );

					// Five rates times the combination count: 20 combinations give 100 dishes, and
					// any past the 104 capacity are not kept.
					SingletonMonoBehaviour<ItemInventory>.Instance.AddDish( itemData );
				}
			}

			Debug.Log( "DebugDishAllTasteUnlocked" );
		}

		/// <summary>
		/// デバッグ：全ドラゴンフンアイテムの入手.
		/// </summary>
		[Conditional( "UNITY_EDITOR" ), Conditional( "DEVELOPMENT_BUILD" )]
		public void DebugDragonManureUnlocked()
		{
			// Sets rather than adds, so the count ends at exactly the manure cap.
			dragonManure.Count	= itemDragonManureMax;

			Debug.Log( "DebugDragonManureUnlocked" );
		}
		//====================================================================================================
		// ISavedataSerializer
		//

		public Savedata OnSave()
		{
			ItemInventorySavedata savedata = new ItemInventorySavedata();

			// Converts each runtime list and the manure object into savedata form; the dish list
			// is stored under latestDishList.
			Savedata.SaveDataList<ItemDataFoodstuffSavedata, ItemDataFoodstuff>( out savedata.playerFoodstuffList, playerFoodstuffList );
			Savedata.SaveDataList<ItemDataFoodstuffSavedata, ItemDataFoodstuff>( out savedata.stockFoodstuffList, stockFoodstuffList );
			Savedata.SaveDataList<ItemDataDishSavedata, ItemDataDish>( out savedata.latestDishList, dishList );
			Savedata.Save<ItemDataDragonManureSavedata, ItemDataDragonManure>( out savedata.dragonManure, dragonManure );

			return savedata;
		}

		public void OnLoad( Savedata ld )
		{
			ItemInventorySavedata savedata = ld as ItemInventorySavedata;

			// The out arguments reassign the fields themselves, so afterwards the inventory uses
			// whatever lists and manure object the savedata helpers produce.
			Savedata.LoadDataList<ItemDataFoodstuff, ItemDataFoodstuffSavedata>( out playerFoodstuffList, savedata.playerFoodstuffList );
			Savedata.LoadDataList<ItemDataFoodstuff, ItemDataFoodstuffSavedata>( out stockFoodstuffList, savedata.stockFoodstuffList );
			Savedata.LoadDataList<ItemDataDish, ItemDataDishSavedata>( out dishList, savedata.latestDishList );
			Savedata.Load<ItemDataDragonManureSavedata, ItemDataDragonManure>( out dragonManure, savedata.dragonManure );
			// Makes the next CheckRewardStock adopt the loaded quest progress instead of paying
			// out for it.
			syncRewardProgressOnLoad	= true;
		}

		public System.Type GetSavedataType()
		{
			return typeof( ItemInventorySavedata );
		}
	}
}
