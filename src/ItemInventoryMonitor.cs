using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// アイテムインベントリモニタ.
	/// </summary>
	public class ItemInventoryMonitor : MonoBehaviour
	{
		[SerializeField]
		private FoodstuffAddedValueList addValueList = null;

		private int addValueIndex = 0;
		private int foodstuffIndex = 0;

		private bool playerInventory = false;
		private GUIStyle guiStyle	= null;

		//====================================================================================================
		// グローバルメソッド
		//

		/// <summary>
		/// 初期設定.
		/// </summary>
		void Start()
		{
			#if !UNITY_EDITOR && UNITY_64
			if( !Debug.isDebugBuild ){
				return;
			}
			#else
			if( !Debug.isDebugBuild ){
				return;
			}
			#endif

			IMGUIWindowOwner imguiWindowOwner = IMGUIWindowOwner.Instance;

			// 初期化済みなら.
			if( imguiWindowOwner ){
				// ※注意: Start中の新規インスタンスのSingletonは先にシーンに配置していないと機能しない.
				GUIStyleState guiStyleState		= new GUIStyleState();
				guiStyleState.textColor				= Color.white;
				guiStyle									= new GUIStyle();
				guiStyle.fontSize						= 16;
				guiStyle.wordWrap						= false;
				guiStyle.normal						= guiStyleState;

				Vector2 imguiScreenSize	= imguiWindowOwner.GuiScreenSize;
				Vector2 size				= new Vector2( 300, 144 );
				Rect rect					= new Rect( imguiScreenSize.x - size.x, imguiScreenSize.y - size.y - 16 * 36, size.x, size.y );
				string title				= "Inventory";
				IMGUIWindowOwner.Entry entry	= new IMGUIWindowOwner.Entry( rect, title, WindowCallback );
				imguiWindowOwner.AddEntry( entry );
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		void Update()
		{
			#if !UNITY_EDITOR && UNITY_64
			if( !Debug.isDebugBuild ){
				return;
			}
			#else
			if( !Debug.isDebugBuild ){
				return;
			}
			#endif
		}

		/// <summary>
		/// IMGUI用ウィンドウ内のユーザインタフェースを構築するコールバック.
		/// </summary>
		/// <param name="windowID">Window ID.</param>
		void WindowCallback( int windowID )
		{
			playerInventory	= GUILayout.Toggle( playerInventory, "player" );

			GUILayout.BeginHorizontal();

			List<FoodstuffAddedValue> foodstuffAddedValueList	= addValueList.list;
			GUILayout.Label( string.Format( "{0:0}/{1:0}", addValueIndex, foodstuffAddedValueList.Count - 1 ) );
			if( GUILayout.Button( "<" ) ){
				--addValueIndex;
			}
			if( GUILayout.Button( ">" ) ){
				++addValueIndex;
			}
			addValueIndex	= Mathf.Clamp( addValueIndex, 0, foodstuffAddedValueList.Count - 1 );
			FoodstuffAddedValue foodstuffAddedValue	= foodstuffAddedValueList[ addValueIndex ];

			List<Foodstuff> foodstuffList	= SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll();
			GUILayout.Label( string.Format( "{0:000}/{1:000}", foodstuffIndex, foodstuffList.Count - 1 ) );
			if( GUILayout.Button( "<" ) ){
				--foodstuffIndex;
			}
			if( GUILayout.Button( ">" ) ){
				++foodstuffIndex;
			}
			foodstuffIndex	= Mathf.Clamp( foodstuffIndex, 0, foodstuffList.Count - 1 );
			Foodstuff foodstuff	= foodstuffList[ foodstuffIndex ];

			GUILayout.EndHorizontal();

			FoodstuffCondition foodstuffCondition	= SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance.FindObtainedFoodstuffCondtion( foodstuff );
			GUILayout.Label( string.Format( "{0} {1} {2}", foodstuffAddedValue.importName, foodstuff.importName, foodstuffCondition.Obtained ? "獲得" : string.Empty ), guiStyle );

			ProducedFoodstuff producedFoodstuff	= new ProducedFoodstuff( foodstuff, foodstuffAddedValue );
			ItemDataFoodstuff itemData	= new ItemDataFoodstuff( producedFoodstuff, 1 );
			itemData.Count	= 1;
			int itemCount = 0;			// アイテム所有数.
			ItemDataFoodstuff interhalData	= SingletonMonoBehaviour<ItemInventory>.Instance.FindFoodstuff( itemData, playerInventory );
			if( interhalData != null ){
				itemCount	= interhalData.Count;
			}
			GUILayout.BeginHorizontal();
			GUILayout.Label( string.Format( "Count {0:00}", itemCount ) );
			if( GUILayout.Button( "-10" ) ){
				itemData.Count	= 10;
				SingletonMonoBehaviour<ItemInventory>.Instance.RemoveFoodstuff( itemData, playerInventory );
			}
			if( GUILayout.Button( "-1" ) ){
				SingletonMonoBehaviour<ItemInventory>.Instance.RemoveFoodstuff( itemData, playerInventory );
			}
			if( GUILayout.Button( "+1" ) ){
				SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff( itemData, playerInventory );
			}
			if( GUILayout.Button( "+10" ) ){
				itemData.Count	= 10;
				SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff( itemData, playerInventory );
			}
			GUILayout.EndHorizontal();

			GUI.DragWindow();
		}
	}
}
