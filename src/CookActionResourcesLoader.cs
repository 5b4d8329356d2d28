/*
 * Picks the note chart and music for the current recipe from asset bundles. The cooking method
 * selects a CookFileInfo entry, and the number of filled food slots chooses the Long or Short
 * variant. Both loaders dispose the bundle reference after loading one asset. They fall back to
 * the default CSV from Resources or to the inspector's default clip when the asset is not found.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CookActionResourcesLoader : MonoBehaviour
	{
		#region Variables
		
		[SerializeField] private CookFileInfo[] fileInfo = null;
		/// <summary>
		/// The bundle name also forms the asset path built for the chart file.
		/// </summary>
		[SerializeField] private string csvAssetBundleName = "game/notesdata";
		[SerializeField] private string bgmAssetBundleName = "audios/cook";
		[SerializeField] private string defaultCsvFile     = string.Empty;

		[SerializeField] AudioClip defaultAudioClip = null;
		#endregion
		
		#region Public Methods

		/// <summary>
		/// リズムゲームに使われるテキストを取得する。
		/// </summary>
		/// <returns>リズムゲームに使われるテキスト。</returns>
		public UnityEngine.TextAsset LoadNoteCSV()
		{
			AssetBundleReference abr = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Load( this.csvAssetBundleName, true );
			// The asset path combines the bundle name, the file name from GetCSVFileName and the
			// "csv" extension.
			UnityEngine.TextAsset textAsset = abr.AssetBundle.LoadAsset<UnityEngine.TextAsset>( Utility.GetAssetBundleAssetPath( this.csvAssetBundleName, GetCSVFileName(), "csv" ) );
			abr.Dispose();

			if( textAsset != null )
			{
				return textAsset;
			}
			
			Debug.LogWarning( "Not found. Load default CSV instead." );
			// The fallback comes from Resources, which CookActionManager.LoadCSV later unloads
			// with Resources.UnloadAsset.
			return Resources.Load( this.defaultCsvFile ) as UnityEngine.TextAsset;
		}

		/// <summary>
		/// リズムゲームに使われるオーディオクリップを取得する。
		/// </summary>
		/// <returns>リズムゲームに使われるオーディオクリップ。</returns>
		public AudioClip LoadAudioClip()
		{
			// BGM名は小文字で登録されているため、小文字で処理を行う。
			System.Text.StringBuilder bundleName = new System.Text.StringBuilder();
			// The clip's bundle is named from the lowercase BGM bundle plus the lowercase file
			// name, for example "audios/cook/" followed by BGMPath and "short" for two foods.
			bundleName.AppendFormat( "{0:s}/{1:s}", this.bgmAssetBundleName.ToLower(), GetBGMFileName().ToLower() );

			AssetBundleReference abr = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Load( bundleName.ToString(), true );
			// The clip is looked up under that bundle name with the "wav" extension.
			AudioClip audioClip = abr.AssetBundle.LoadAsset<AudioClip>( Utility.GetAssetBundleAssetPath( bundleName.ToString(), "wav" ) );
			abr.Dispose();
			
			if( audioClip != null )
			{
				return audioClip;
			}
			
			Debug.LogWarning( "Not found. Return default AudioClip instead." );
			return this.defaultAudioClip;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// BGMのファイル名を取得する。
		/// </summary>
		/// <returns>BGMのファイル名。</returns>
		private string GetBGMFileName()
		{
			CookFileInfo info = GetFileInfo();
			string name = info.BGMPath;

			int count = UsedFoodCount();
			// Three or more foods select "Long"; zero to two select "Short".
			string sub = count > 2 ? "Long" : "Short";
			string result = name + sub ;
			
			return result;
		}

		/// <summary>
		/// CSVのファイル名を取得する。
		/// </summary>
		/// <returns>CSVのファイル名。</returns>
		private string GetCSVFileName()
		{
			CookFileInfo info = GetFileInfo();
			string name = info.CSVPath;

			int count = UsedFoodCount();
			string sub = count > 2 ? "Long" : "Short" ;
			// Longの場合は番号を-2する。
			int num = count > 2 ? count - 2 : count;
			// The number is printed with two digits. Three foods give CSVPath + "Long01", four
			// give "Long02", and two give "Short02".
			string result = string.Format( name + sub + "{0:d2}", num );
			
			return result;
		}

		/// <summary>
		/// 調理中のfileInfoを取得する。
		/// </summary>
		/// <returns>調理中のfileInfo。</returns>
		private CookFileInfo GetFileInfo()
		{
			// The cooking method of the current recipe is matched against each entry. If nothing
			// matches, an error is logged and null is returned.
			CookingMethod method = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe.cookingMethod;

			foreach( CookFileInfo filter in this.fileInfo )
			{
				if( filter.Method == method )
				{
					return filter;
				}
			}

			Debug.LogError( "Not found." );
			return null;
		}
		
		/// <summary>
		/// 使われている食材の数を数える。
		/// 食材の数から使われるファイル名が変わるため。
		/// </summary>
		/// <returns>調理中のレシピの使用されている食材の数。</returns>
		private int UsedFoodCount()
		{
			int count = 0;

			Recipe cookRecipe = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe;
			RecipeCondition info = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( cookRecipe );
			ProducedFoodstuff[] usedFoodList = info.UsedFoodstuffs;
			foreach( ProducedFoodstuff usedFood in usedFoodList )
			{
				// A slot counts only when it and its Foodstuff are both set. Unlike
				// CookActionManager.GetFoodSprite, it does not check whether the slot is unlocked.
				if( usedFood != null && usedFood.Foodstuff != null )
				{
					count++;
				}
			}

			return count;
		}

		#endregion
		
		#region Structs

		/// <summary>
		/// 調理ファイル情報。
		/// </summary>
		[System.Serializable]
		public class CookFileInfo
		{
			/// <summary>
			/// One inspector entry per cooking method, holding the base names that the Long/Short
			/// suffixes are appended to.
			/// </summary>
			[ImportableObjectReference]
			[SerializeField] private CookingMethod method;
			public CookingMethod Method
			{
				get { return method; }
			}
			
			[SerializeField] private string csvPath = string.Empty;
			public string CSVPath
			{
				get { return csvPath; }
			}
			
			[SerializeField] private string bgmPath = string.Empty;
			public string BGMPath
			{
				get { return bgmPath; }
			}
		}
		#endregion
	}
}
