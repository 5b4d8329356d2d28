/*
 * Collects the state of the game's singleton repositories into one GameSavedataSavedata and puts
 * it back again. OnSave asks each repository, in a fixed order, for its own section through
 * Savedata.Save. LoadFromJson parses the JSON and rejects data that is empty or from a newer
 * format. It then resets every repository with NewGame and passes each non-null section to that
 * repository's OnLoad, so sections missing from the save keep their new-game values. A repository
 * whose Instance is null is skipped in both steps. SaveFileNo maps to a file name and back through
 * the "Save" prefix and a four-digit number, and MakeSummary builds the entry shown in the save
 * list.
 */
using System;
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// ゲームのセーブデータの起点
	/// OnSaveで各リポジトリ(ISavedataSerializer)のセーブデータをGameSavedataSavedataにまとめ、
	/// LoadFromJsonでNewGame状態に戻してから各リポジトリへ書き戻す。
	/// セーブファイルは「Save0001.dat」のようにスロット番号で名前が決まる。
	/// </summary>
	public class GameSavedata : SingletonMonoBehaviour<GameSavedata>, ISavedataSerializer
	{
		public enum Mode
		{
			NewGame,
			LoadGame,
		}

		public const int SaveFileNum = 10;
		public const int MinSaveFileNo = 1;
		/// <summary>
		/// With MinSaveFileNo 1 and SaveFileNum 10 this is 1 + 10 - 1 = 10, so slots run from 1 to
		/// 10 inclusive.
		/// </summary>
		public const int MaxSaveFileNo = MinSaveFileNo + SaveFileNum - 1;

		// セーブデータの形式のバージョン(これより新しいものは読めない)
		public const int SavedataVersion = 1;

		private const string SaveFileNamePrefix = "Save";
		/// <summary>
		/// "{0:0000}" pads to at least four digits: slot 3 becomes "Save0003.dat", and a number
		/// above 9999 simply gets more digits.
		/// </summary>
		private const string SaveFileNameFormat = SaveFileNamePrefix + "{0:0000}.dat";

		[SerializeField]
		private SceneList loadAfterTransitionScene = null;		// ロード後に遷移するシーン
		[SerializeField]
		private string loadAfterPlayerStartPointName = string.Empty;	// ロード後のプレイヤー開始位置

		public Mode CurrentMode { get; set; }

		/// <summary>
		/// Any int is accepted here; nothing in this class holds it to the
		/// MinSaveFileNo..MaxSaveFileNo range.
		/// </summary>
		public int SaveFileNo { get; set; }

		public SceneList LoadAfterTransitionSecene
		{
			get { return this.loadAfterTransitionScene; }
		}

		public string LoadAfterPlayerStartPointName
		{
			get { return this.loadAfterPlayerStartPointName; }
		}

		protected override void Awake()
		{
			base.Awake();
			// Every instance starts on slot 1 until a caller picks another.
			SaveFileNo = MinSaveFileNo;
		}

		/// <summary>
		/// ファイル名(パス可)からセーブファイル番号を得る。形式が違うときは-1。
		/// </summary>
		public static int FileNameToFileNo(string fileName)
		{
			// Null or empty input returns -1 before any Path call is made.
			if (string.IsNullOrEmpty(fileName))
			{
				return -1;
			}
			// Drops both the directory and the extension, so "dir/Save0012.dat" becomes
			// "Save0012".
			string name = Path.GetFileNameWithoutExtension(fileName);
			// The prefix is matched ignoring case, so "save0012.dat" is accepted as well.
			if (!name.StartsWith(SaveFileNamePrefix, StringComparison.OrdinalIgnoreCase))
			{
				return -1;
			}

			int fileNo;
			// The rest after the prefix is parsed as an int: "Save0012" gives "0012" and then 12,
			// while "SaveAB" gives -1. The result is not checked against the slot range, so
			// "Save0099" returns 99.
			if (!int.TryParse(name.Substring(SaveFileNamePrefix.Length), out fileNo))
			{
				return -1;
			}
			return fileNo;
		}

		public string GetCurrentSaveFileName()
		{
			// Returns only the file name for the current slot, with no directory.
			return string.Format(SaveFileNameFormat, SaveFileNo);
		}

		/// <summary>
		/// すべてのリポジトリを新規ゲームの状態にする
		/// </summary>
		public void NewGame()
		{
			// Resets the repositories in the same order that OnSave and OnLoad use. Each call goes
			// through the private helper, which skips a repository whose singleton does not exist.
			NewGame(SingletonMonoBehaviour<GameTimer>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<Weather>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<QuestConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<CharacterConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<CafeReputation>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<CafeMenu>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<StaffConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<RecipeConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<OrderHistory>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<CharacterRollDefiner>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<ItemConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<AnimalConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<FieldObstacleConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<DragonStatus>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<ItemInventory>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance, x => x.NewGame());
			NewGame(SingletonMonoBehaviour<CafeWorksRepository>.Instance, x => x.NewGame());
		}

		public void LoadFromJson(string json)
		{
			GameSavedataSavedata savedata = Savedata.FromJson<GameSavedataSavedata>(json);
			// When FromJson yields null, the load stops here and no repository has been reset yet.
			if (savedata == null)
			{
				throw new InvalidDataException("GameSavedata: savedata is empty.");
			}
			// Accepts versions up to and including SavedataVersion. With SavedataVersion 1, a save
			// marked 2 throws, while an older save loads and leaves any sections it lacks at their
			// new-game values.
			if (savedata.version > SavedataVersion)
			{
				throw new InvalidDataException(string.Format("GameSavedata: unsupported version {0}.", savedata.version));
			}

			// 読み込みは新規ゲームの状態に上書きする
			NewGame();
			// By this point every repository is back in its new-game state, so anything the save
			// does not cover starts fresh instead of carrying over from the previous session.
			OnLoad(savedata);
		}

		/// <summary>
		/// セーブ一覧に表示する概要
		/// </summary>
		public SavedataSummary MakeSummary()
		{
			SavedataSummary summary = new SavedataSummary();
			summary.version = SavedataVersion;
			// Stamped with the local clock when the summary is built, not when the data was saved.
			summary.saveTime = DateTime.Now.Ticks;

			// Each source singleton may be missing; in that case its summary field keeps its
			// default value.
			GameTimer timer = SingletonMonoBehaviour<GameTimer>.Instance;
			if (timer != null)
			{
				summary.playTime = timer.PlayTime.Ticks;
			}

			QuestConditionRepository quest = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
			if (quest != null)
			{
				summary.mainQuestProgress = quest.QuestMainProgress;
			}

			CharacterRollDefiner roll = SingletonMonoBehaviour<CharacterRollDefiner>.Instance;
			CharacterConditionRepository characters = SingletonMonoBehaviour<CharacterConditionRepository>.Instance;
			if (roll != null && characters != null)
			{
				// The player character is looked up only when the roll definer names one; a name
				// is copied only when the lookup finds a condition.
				CharacterCondition player = (roll.playerCharacter != null) ? characters.Find(roll.playerCharacter) : null;
				if (player != null)
				{
					summary.playerName = player.GetCharacterName();
				}
				// ドラゴンは名前を付けた時だけ表示する
				CharacterCondition dragon = (roll.dragonCharacter != null) ? characters.Find(roll.dragonCharacter) : null;
				if (dragon != null)
				{
					summary.doragonName = dragon.ArrangementName;
				}
			}
			return summary;
		}

		public Savedata OnSave()
		{
			GameSavedataSavedata sd = new GameSavedataSavedata();
			// The version is written with the data so that LoadFromJson can refuse saves from a
			// newer format.
			sd.version = SavedataVersion;
			// Each field is filled through the out parameter from the matching singleton. The
			// order matches NewGame and OnLoad.
			Savedata.Save(out sd.gameTimer, SingletonMonoBehaviour<GameTimer>.Instance);
			Savedata.Save(out sd.weather, SingletonMonoBehaviour<Weather>.Instance);
			Savedata.Save(out sd.questConditionRepository, SingletonMonoBehaviour<QuestConditionRepository>.Instance);
			Savedata.Save(out sd.characterConditionRepository, SingletonMonoBehaviour<CharacterConditionRepository>.Instance);
			Savedata.Save(out sd.cafeReputation, SingletonMonoBehaviour<CafeReputation>.Instance);
			Savedata.Save(out sd.cafeMenu, SingletonMonoBehaviour<CafeMenu>.Instance);
			Savedata.Save(out sd.staffConditionRepository, SingletonMonoBehaviour<StaffConditionRepository>.Instance);
			Savedata.Save(out sd.recipeConditionRepository, SingletonMonoBehaviour<RecipeConditionRepository>.Instance);
			Savedata.Save(out sd.orderHistory, SingletonMonoBehaviour<OrderHistory>.Instance);
			Savedata.Save(out sd.characterRollDefiner, SingletonMonoBehaviour<CharacterRollDefiner>.Instance);
			Savedata.Save(out sd.itemConditionRepository, SingletonMonoBehaviour<ItemConditionRepository>.Instance);
			Savedata.Save(out sd.animalConditionRepository, SingletonMonoBehaviour<AnimalConditionRepository>.Instance);
			Savedata.Save(out sd.foodstuffConditionRepository, SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance);
			Savedata.Save(out sd.foodstuffSpawnConditionRepository, SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance);
			Savedata.Save(out sd.fieldDropItemConditionRepository, SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance);
			Savedata.Save(out sd.fieldObstacleConditionRepository, SingletonMonoBehaviour<FieldObstacleConditionRepository>.Instance);
			Savedata.Save(out sd.dragonStatus, SingletonMonoBehaviour<DragonStatus>.Instance);
			Savedata.Save(out sd.itemInventory, SingletonMonoBehaviour<ItemInventory>.Instance);
			Savedata.Save(out sd.helpTipsConditionRepository, SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance);
			Savedata.Save(out sd.cafeWorksRepository, SingletonMonoBehaviour<CafeWorksRepository>.Instance);
			return sd;
		}

		public void OnLoad(Savedata ld)
		{
			// Callers must pass a GameSavedataSavedata, as LoadFromJson does. Any other type makes
			// sd null, and the first field access then throws.
			GameSavedataSavedata sd = ld as GameSavedataSavedata;
			// Each section goes through Load, which skips it when either the repository or the
			// section is null.
			Load(SingletonMonoBehaviour<GameTimer>.Instance, sd.gameTimer);
			Load(SingletonMonoBehaviour<Weather>.Instance, sd.weather);
			Load(SingletonMonoBehaviour<QuestConditionRepository>.Instance, sd.questConditionRepository);
			Load(SingletonMonoBehaviour<CharacterConditionRepository>.Instance, sd.characterConditionRepository);
			Load(SingletonMonoBehaviour<CafeReputation>.Instance, sd.cafeReputation);
			Load(SingletonMonoBehaviour<CafeMenu>.Instance, sd.cafeMenu);
			Load(SingletonMonoBehaviour<StaffConditionRepository>.Instance, sd.staffConditionRepository);
			Load(SingletonMonoBehaviour<RecipeConditionRepository>.Instance, sd.recipeConditionRepository);
			Load(SingletonMonoBehaviour<OrderHistory>.Instance, sd.orderHistory);
			Load(SingletonMonoBehaviour<CharacterRollDefiner>.Instance, sd.characterRollDefiner);
			Load(SingletonMonoBehaviour<ItemConditionRepository>.Instance, sd.itemConditionRepository);
			Load(SingletonMonoBehaviour<AnimalConditionRepository>.Instance, sd.animalConditionRepository);
			Load(SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance, sd.foodstuffConditionRepository);
			Load(SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance, sd.foodstuffSpawnConditionRepository);
			Load(SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance, sd.fieldDropItemConditionRepository);
			Load(SingletonMonoBehaviour<FieldObstacleConditionRepository>.Instance, sd.fieldObstacleConditionRepository);
			Load(SingletonMonoBehaviour<DragonStatus>.Instance, sd.dragonStatus);
			Load(SingletonMonoBehaviour<ItemInventory>.Instance, sd.itemInventory);
			Load(SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance, sd.helpTipsConditionRepository);
			Load(SingletonMonoBehaviour<CafeWorksRepository>.Instance, sd.cafeWorksRepository);
		}

		public Type GetSavedataType()
		{
			// This must match the type that OnSave returns.
			return typeof(GameSavedataSavedata);
		}

		/// <summary>
		/// Calls the given reset only when the repository's singleton instance exists.
		/// </summary>
		private static void NewGame<T>(T repository, Action<T> newGame)
			where T : MonoBehaviour
		{
			if (repository != null)
			{
				newGame(repository);
			}
		}

		// セーブに無い(古いセーブ等)項目はNewGameの状態のまま
		private static void Load<T>(T repository, Savedata savedata)
			where T : MonoBehaviour, ISavedataSerializer
		{
			// A missing scene instance also skips its section, so that section's data is dropped
			// for this load.
			if (repository != null && savedata != null)
			{
				repository.OnLoad(savedata);
			}
		}
	}
}
