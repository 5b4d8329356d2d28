/*
 * Runs the cooking rhythm game. Start loads the recipe's music and note chart through
 * CookActionResourcesLoader. While in PlayGame, Update spawns notes ahead of their hit time,
 * judges button presses against note positions, and stops the game when the music ends. Each hit
 * is rated by CookActionTimingEvaluator and sent to CookActionEffectManager and
 * AnimatorEffectManager, and misses arrive through NoteMiss. StopGame turns the Excellent and Nice
 * counts into a 0–1 evaluation, cooks the dish, stores the bonus in CookActionParam.CookResult and
 * opens a dialog whose callback leaves the scene. The state only moves None → PlayGame →
 * ShowResult.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class CookActionManager : MonoBehaviour
	{
		#region SerializeField

		[SerializeField]
		private AudioSource audioSource = null;

		[SerializeField]
		private GameObject notesRoot = null;
		[SerializeField]
		private GameObject notesUpPrefab = null;
		[SerializeField]
		private GameObject notesDownPrefab = null;
		[SerializeField]
		private GameObject notesLeftPrefab = null;
		[SerializeField]
		private GameObject notesRightPrefab = null;
		
		/// <summary>
		/// Notes travel in local space from startPosition to justTimePosition over duration
		/// seconds. disappearPosition is handed to every note on each update.
		/// </summary>
		[SerializeField]
		private Vector3 startPosition;
		[SerializeField]
		private Vector3 justTimePosition;
		[SerializeField]
		private Vector3 disappearPosition;
		/// <summary>
		/// Seconds a note travels. A note with chart time t spawns once the music passes t −
		/// duration, so t = 5.0 with duration 2.0 spawns at 3.0.
		/// </summary>
		[SerializeField]
		private float duration;

		[SerializeField]
		private AnimatorEffectManager animatorEffectManager = null;
		[SerializeField]
		private CookActionEffectManager cookActionEffectManager = null;

		[SerializeField]
		private Text dishNameText = null;

		[SerializeField]
		private CookActionResourcesLoader resourcesLoader = null;
		[SerializeField]
		private CookActionResultEvaluator resultEvaluator = null;
		/// <summary>
		/// Passed unchanged to every spawned note.
		/// </summary>
		[SerializeField]
		private float restoreWaitTimeMax = 0.1f;
		[SerializeField]
		[Scene]
		private string CookEndScenePath = string.Empty;

		[SerializeField]
		private GUIAnimationTimer startAnimation = null;
		[SerializeField]
		private GameObject dialoguePrefab = null;

		[SerializeField]
		private Text debugText = null;

		#endregion

		#region Fields

		/// <summary>
		/// 入力ボタンの押し間隔。
		/// </summary>
		private float[] timing;
		/// <summary>
		/// 押すキー。
		/// </summary>
		private string[] keyCode;
		/// <summary>
		/// 使用するキー。
		/// </summary>
		private readonly string[] enableKey = new string[]{InputAlias.CABUp, InputAlias.CABRight, InputAlias.CABDown, InputAlias.CABLeft};
		/// <summary>
		/// ゲームパッド用のボタン名。
		/// </summary>
		private readonly string[][] buttonNameList = new string[][]
		{
			new string[]{InputAlias.CABUp, InputAlias.CABUp2},
			new string[]{InputAlias.CABRight, InputAlias.CABRight2},
			new string[]{InputAlias.CABDown, InputAlias.CABDown2},
			new string[]{InputAlias.CABLeft, InputAlias.CABLeft2}
		};
		/// <summary>
		/// 使用できるボタン。
		/// </summary>
		private Dictionary<string, List<string>> enableButtonNames = new Dictionary<string, List<string>>();
		/// <summary>
		/// 次のノーツを出す数。
		/// </summary>
		private int notesCount = 0;
		/// <summary>
		/// ノーツ数。
		/// </summary>
		private int notesCountMax = 0;
		/// <summary>
		/// Excellent の数。
		/// </summary>
		private int excellentCount = 0;
		/// <summary>
		/// Nice の数。
		/// </summary>
		private int niceCount = 0;
		/// <summary>
		/// ゲーム状態。
		/// </summary>
		private State state = State.None;

		/// <summary>
		/// 料理調理のフィールドアクション。
		/// </summary>
		private FieldActionCook fieldActionCook;

		/// <summary>
		/// 使用するキーに必要となる食材スプライト。
		/// </summary>
		private SortedDictionary<string, Sprite> useKeySprites = new SortedDictionary<string, Sprite>();
		/// <summary>
		/// 判定用の時間を供給するもの。
		/// </summary>
		private CookActionTimingEvaluator timingEvaluator = null;
		/// <summary>
		/// 生成されたノーツ。
		/// </summary>
		private List<NotesController> notes = new List<NotesController>();

		/// <summary>
		/// 使用するキーを押した時に音が出るまでのラグ。
		/// </summary>
		private readonly float SElatency = 0.12f;

		/// <summary>
		/// ノーツの判定位置。視認ではない。
		/// </summary>
		private Vector3 judgePosition = Vector3.zero;
		

		/// <summary>
		/// 使われる食材のイメージ。
		/// </summary>
		private Sprite[] notesSprite = null;

		#endregion

		#region Properties
		#endregion
		
		#region Public methods

		/// <summary>
		/// ミス。
		/// </summary>
		public void NoteMiss()
		{
			// The gap argument is ignored when isMiss is true. A Miss also lowers the effect stage
			// by two.
			this.PlayTapEffect( 0, true );
			this.cookActionEffectManager.UpdateEffect( CookActionTimingEvaluator.Type.Miss );
		}
		
		/// <summary>
		/// リズムゲーム開始。
		/// </summary>
		public void StartGame()
		{
			// Only a call made while still in None starts a round. The state never returns to
			// None, so later calls are ignored.
			if( this.state != State.None )
			{
				return;
			}
			
			// 調理の開始を通知。
			this.fieldActionCook.Cooking( true );
			
			this.state = State.PlayGame;
			// Stopping before Play restarts the clip from the beginning. CheckNextNotes uses
			// audioSource.time as the chart clock.
			this.audioSource.Stop();
			this.audioSource.Play();

			// Spawning begins again at the chart's first entry.
			this.notesCount = 0;
		}
		
		/// <summary>
		/// リズムゲーム終了。
		/// </summary>
		public void StopGame()
		{
			// Only a running game can stop, so the music-end path and the debug Tab path cannot
			// score the same round twice.
			if( this.state != State.PlayGame )
			{
				return;
			}
			
			this.state = State.ShowResult;
			this.audioSource.Stop();
			
			Recipe cookRecipe = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe;
			// With pointMax 100, ten notes with 6 Excellent and 2 Nice score 70, which the next
			// step scales to 0.7.
			float evaluation = resultEvaluator.Evaluate( this.notesCountMax, this.excellentCount, this.niceCount );
			// 今は%表示になっているので、0.0f～1.0fに変換。
			evaluation = evaluation / 100;
			// The value may be raised for a main-quest cooking task; it is never lowered.
			evaluation = OverwriteEvaluationByMainQuestTask( evaluation );

			Dish dish = CookingService.DoCooking( cookRecipe, evaluation );

			// 調理の終了を通知。
			this.fieldActionCook.Cooking( false );
			
			#region ミニゲーム評価の判定の生成。

			float musicActionSuccessRate = dish.MusicActionSuccessRate;
			// The int bonus is stored in CookActionParam.CookResult. CookActionResultDialog reads
			// it and treats any value above zero as success.
			int cookResult = ( int )SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMusicActionBonus( musicActionSuccessRate );

			// 結果表示のための情報。
			SingletonMonoBehaviour<CookActionParam>.Instance.CookResult = cookResult;

			#endregion

			this.DisplayDebugDishInfo( dish );

			// The dialog's enter callback, OnEnterCallback, resumes the BGM and leaves this scene.
			this.CreateDialog( dish );
		}
		
		/// <summary>
		/// 特定のノーツを削除する。
		/// </summary>
		/// <param name="note">削除するノーツ。</param>
		public void RemoveNotes( NotesController note )
		{
			// List.Remove drops only the first match and does nothing if the note is already gone.
			this.notes.Remove( note );
		}

		#endregion

		#region Private methods

		/// <summary>
		/// ノーツに対して入力をした時のため、ノーツの位置から差を計算する。
		/// @note ズレるのはポーズを挟むため。
		/// </summary>
		/// <returns>時間差。</returns>
		/// <param name="note">ノーツ。</param>
		private float PlayNotes( NotesController note )
		{
			// Timing is judged by distance, not by time. The gap is the note's local x distance
			// from justTimePosition, measured in the same units as the evaluator's ranges. For
			// example, a note 45 units from the line rates Excellent with excellentRange 60.
			float positionX = note.gameObject.transform.localPosition.x;
			return Mathf.Abs( positionX - ( this.justTimePosition.x ) );
		}

		/// <summary>
		/// Awake.
		/// </summary>
		private void Awake()
		{
			// 仕方ない。
			SceneSequencer.ResolveMultipleAudioListener();

			// enableKey and buttonNameList are paired by index, so their orders (Up, Right, Down,
			// Left) must match. Each timing key maps to both of its button names.
			for( int i = 0; i < this.enableKey.Length; i++ )
			{
				string key = this.enableKey[i];
				string[] buttons = this.buttonNameList[i];
				
				this.enableButtonNames.Add( key, new List<string>( buttons ) );
			}
		}

		/// <summary>
		/// Start.
		/// </summary>
		private void Start()
		{
			// The evaluator must sit on this same GameObject. It is fetched first because
			// judgePosition depends on its PressValidRange.
			this.timingEvaluator = this.GetComponent<CookActionTimingEvaluator>();

			// ノーツの判定位置で少し早めに止めておく。
			this.judgePosition = this.justTimePosition;
			// For example, a justTimePosition x of 0 and a range of 100 put the judge point at x
			// 100.
			this.judgePosition.x += this.timingEvaluator.PressValidRange;
			
			// The dish name is filled only when a recipe is set.
			if( SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe )
			{
				this.dishNameText.text = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe.GetLocalizedName();
			}
			AudioClip clip = this.resourcesLoader.LoadAudioClip();
			this.audioSource.clip = clip;
			// 音楽の再生時間が取得できるようにしとく。
			SingletonMonoBehaviour<CookActionParam>.Instance.MusicPlayTime = clip.length;
			// The chart arrays hold up to 1024 entries. Loading also assigns food sprites through
			// the current recipe, so the recipe must already be set.
			this.LoadCSV( 1024 );

			this.notesCount = 0;
			this.notes.Clear();
			
			// 調理のフィールドアクションを取得して、キャラクターを最初のアニメ位置に置く。
			this.fieldActionCook = Utility.FindComponent<FieldActionCook>( "Cook" );
			// The FieldActionCook found under "Cook" may be absent; its setup runs only when it is
			// found.
			if( this.fieldActionCook )
			{
				this.fieldActionCook.LoadInfo();
				this.fieldActionCook.SetCharacterToAnimPos( 0 );
			}
			
			// Only the opening animation and jingle start here. Play waits for StartGame.
			this.StartCall();
		}
		
		/// <summary>
		/// 破棄。
		/// </summary>
		private void OnDestroy()
		{
		}

		/// <summary>
		/// 曲経過後、リズムゲーム終了。
		/// </summary>
		private void Update()
		{
			switch( this.state )
			{
				case State.None:
				{	// シーン開始直後。
				}
				break;
				
				case State.PlayGame:
				{	// ゲームプレイ中。
					// Setting excellentCount to notesCountMax makes Evaluate return pointMax, so
					// the round scores 1.0.
					if( Debug.isDebugBuild && Input.GetKeyDown( KeyCode.Tab ) )
					{	// デバッグ時のみ有効。
						// 常にExcellentしてすぐ終わる。
						excellentCount = notesCountMax;
						this.StopGame();
						return;
					}

					// Input is judged before new notes spawn this frame. The game stops on the
					// first frame the AudioSource no longer reports playing.
					this.CheckPlayNotes();
					this.CheckNextNotes();
					if( ! this.audioSource.isPlaying )
					{	// 曲の再生が終了後、ゲームを終了する。
						this.StopGame();
					}
				}
				break;
				
				case State.ShowResult:
				{	// 終了処理。
				}
				break;
			}
		}
		
		/// <summary>
		/// 各タイミングキーのボタンを押したか判定。
		/// </summary>
		/// <returns>押してたら true。</returns>
		/// <param name="key">タイミングキー。</param>
		private bool GetButtonDown( string key )
		{
			// Throws KeyNotFoundException for a key outside enableKey. Returns true when any of
			// the key's buttons went down this frame.
			List<string> buttons = this.enableButtonNames[ key ];
			for( int i = 0; i < buttons.Count; i++ )
			{
				string name = buttons[i];
				bool isDown = InputHelper.GetButtonDown( name );
				if( isDown )
				{
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// チェックノーツ入力判定。
		/// </summary>
		private void CheckPlayNotes()
		{
			// minGap starts at 10000, so a press that judges no note rates as Miss in
			// PlayTapEffect and shows the normal tap effect.
			bool isHit = false;
			bool isHitNextNote = false;
			float minGap = 10000f;

			// 押すタイミングのUpKey、LeftKeyなどを同時押しすることに対する処理
			int tappedKeyCount = 0;
			// The first pass counts how many timing keys went down this frame. Any press sets
			// isHit, so the sound and tap effect play even when no note is judged.
			foreach( string key in this.enableKey )
			{
				if( this.GetButtonDown( key ) )
				{
					tappedKeyCount++;

					isHit = true;
				}
			}

			foreach( string key in this.enableKey )
			{
				if( isHitNextNote )
				{	// 必ず1つだけ判定されるようにする。
					break;
				}
				
				// 各キーで押したか判定。
				if( this.GetButtonDown( key ) && tappedKeyCount == 1 )
				{	// Keyが押された。
					isHit = true;
					
					// Notes are scanned in spawn order, and the first input-enabled, unjudged note
					// of this key within range is taken. minGap keeps the gap of the last note
					// checked, even one that was out of range.
					foreach( NotesController note in this.notes )
					{
						if( ! note.EnableInput || note.IsJudged )
						{
							continue;
						}
						
						if( note.Key == key )
						{	// Keyが一致した。
							minGap = this.PlayNotes( note );
							// 押したキーが有効範囲にいるか。
							if( this.timingEvaluator.IsSuccess( minGap ) )
							{
								// NoteSucess runs only when the gap is within pressValidRange, so
								// its rating is Excellent or Nice, never Miss.
								this.NoteSucess( minGap );
								note.TapNote();
								isHitNextNote = true;
								break;
							}
						}
					}
				}
			}
			
			if( isHit )
			{
				// SE再生はどの時点でも通るように。
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kPlayNotes );
				this.PlayTapEffect( minGap );
			}

			// Walking backward means a note that leaves the list during its own update does not
			// shift the notes still to be visited. Notes move by PauseManager.DeltaTime.
			for( int i = notes.Count - 1; 0 <= i; i-- )
			{	// ノーツ更新。
				notes[i].NoteUpdate( PauseManager.DeltaTime, judgePosition, disappearPosition );
			}
		}
		
		/// <summary>
		/// チェックノーツの出現判定。
		/// </summary>
		private void CheckNextNotes()
		{
			// Every note whose spawn time (chart time minus duration) has passed is spawned,
			// several in one frame if needed. Unused slots hold 0, so a zero entry ends the chart.
			// The length check bounds the 1024-slot array.
			while( notesCount < timing.Length && timing[notesCount] != 0 && timing[notesCount] - duration < audioSource.time )
			{	// ノーツの次生成条件。
				SpawnNotes();
				notesCount++;
			}
		}
		
		/// <summary>
		/// ノーツ生成。
		/// </summary>
		private void SpawnNotes()
		{
			GameObject go = null;
			string key = keyCode[notesCount];
			// Down, Left and Right pick their own prefabs. Every other key, Up included, uses the
			// up prefab.
			if( key == InputAlias.CABDown )
			{
				go = this.notesDownPrefab;
			}
			else if( key == InputAlias.CABLeft )
			{
				go = this.notesLeftPrefab;
			}
			else if( key == InputAlias.CABRight )
			{
				go = this.notesRightPrefab;
			}
			else
			{
				go = this.notesUpPrefab;
			}
			
			GameObject notesObject = UnityEngine.Object.Instantiate(
				go,
				Vector3.zero,
				Quaternion.identity );
			// SetParent keeps the world transform, so the local scale and rotation are reset
			// afterward to match the prefab.
			notesObject.transform.SetParent( this.notesRoot.transform );
			notesObject.transform.localScale = Vector3.one;

			// LoadCSV added a sprite for every chart key, so the useKeySprites lookup below always
			// finds the key.
			NotesController notesController = notesObject.GetComponent<NotesController>();
			
			// ノーツのUnityPrefabの向きを再適用する。
			notesObject.transform.localRotation = go.transform.localRotation;
			// 決定された食材を使用する。
			notesController.FoodIcon.sprite = this.useKeySprites[key];
			notesController.GameManager = this;
			notesController.Key = key;
			notesController.Index = notesCount;
			notesController.RestoreWaitTimeMax = restoreWaitTimeMax;
			// 楽曲再生時間からずれたノーツのスタート時間。
			float delayed = audioSource.time - ( timing[notesCount] - duration );
			// ノーツの移動時間が狂わないようにする。
			float moveTime = this.duration - delayed;
			// A late spawn is made up for. At chart time 5.0, duration 2.0 and music time 3.05,
			// delayed is 0.05 and the note moves for 1.95 s, so it still reaches justTimePosition
			// at 5.0.
			notesController.NotesStart( this.startPosition, this.justTimePosition, moveTime );
			
			// 消す時か終了時に備えて、生成したノーツを配列に格納しておく。、
			notes.Add( notesController );
		}
		
		/// <summary>
		/// 演奏エフェクトを発生させる。
		/// </summary>
		private void PlayTapEffect( float minGap, bool isMiss = false )
		{
			// With isMiss the gap is never rated. Otherwise a gap rated Miss, such as the 10000
			// default, keeps the normal effect key.
			string key = isMiss ? "EffectCookTapMiss" : "EffectCookTapNormal";
			if( ! isMiss )
			{
				CookActionTimingEvaluator.Type type = timingEvaluator.GetEvaluation( minGap );
				switch( type )
				{
				case CookActionTimingEvaluator.Type.Excellent:
					key = "EffectCookTapExcellent";
					break;
					
				case CookActionTimingEvaluator.Type.Nice:
					key = "EffectCookTapNice";
					break;
				}
			}
			this.animatorEffectManager.Play( key );
		}
		
		/// <summary>
		/// CSVからデータを読み込む。
		/// </summary>
		/// <param name="notesMax">Notes max.</param>
		private void LoadCSV( int notesMax )
		{
			UnityEngine.TextAsset csv = this.resourcesLoader.LoadNoteCSV();
			StringReader reader = new StringReader( csv.text );
			
			timing = new float[notesMax];
			keyCode = new string[notesMax];
			
			// ファイルの終わりまで読み込む。
			int i = 0;
			// Each line is "keycode,seconds". The key code is compared with Unity's KeyCode arrow
			// values, and any other number means Left. Every line must parse, because int.Parse
			// and float.Parse throw otherwise, and there may be at most notesMax lines.
			while( reader.Peek() > -1 )
			{
				string line = reader.ReadLine();
				string[] valueText = line.Split( new char[]{ ',' } );
				
				int keyCodeInt = int.Parse( valueText[0] );
				string key;
				switch( keyCodeInt )
				{
					case ( int )KeyCode.UpArrow:
					{
						key = InputAlias.CABUp;
					}
					break;
					case ( int )KeyCode.RightArrow:
					{
						key = InputAlias.CABRight;
					}
					break;
					case ( int )KeyCode.DownArrow:
					{
						key = InputAlias.CABDown;
					}
					break;
					default:
					{
						key = InputAlias.CABLeft;
					}
					break;
				}
				this.keyCode[i] = key;
				// Keys get food sprites in the order they first appear. The stored time is the CSV
				// time minus SElatency, so 5.12 becomes 5.0.
				this.AddUseFoodSprite( key );
				// ズレて聞こえるといけないので0.12f分だけ早くしておく。
				this.timing[i] = float.Parse( valueText[1], System.Globalization.CultureInfo.InvariantCulture ) - SElatency;
				
				i++;
			}
			// notesCountMax is the real note count, which is used for scoring and the debug text.
			notesCountMax = i;

			// The text asset is released once it has been parsed into the arrays.
			Resources.UnloadAsset( csv );
			csv = null;
			
			reader.Close();
			reader = null;
		}
		
		/// <summary>
		/// 完成報告を演出する。
		/// </summary>
		/// <param name="dish">完成した料理。</param>
		private void CreateDialog( Dish dish )
		{
			DialogueElement element = new DialogueElement();
			element.MessageText = dish.GetLocalizedName();
			element.Sprite = dish.Recipe.dishThumbnail;
			// NoWait shows the dialog right away. The registered callback runs when the dialog is
			// entered.
			element.Prefab = this.dialoguePrefab;

			// 終了時コールバックを登録する。
			element.SetOnEnterCallback( OnEnterCallback );
			
			// クイックの時間で始める。
			SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue( element, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard );
		}
		
		/// <summary>
		/// ダイアログ表示終了時のコールバック。
		/// </summary>
		/// <param name="value">在中のインデックス。</param>
		private void OnEnterCallback( int value )
		{
			// BGM再開。
			SingletonMonoBehaviour<BGMManager>.Instance.ResumeBGM();
			// シーン削除。
			SceneSequencer.RemoveScene( this.gameObject.scene.path );

			// 調理中のレシピ。
			Recipe usedRecipe = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe;
			// 調理中のレシピ情報。
			RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( usedRecipe );

			// タスク評価対象.
			bool isTaskEvaluate = SingletonMonoBehaviour<DishEvaluator>.Instance.DishFailed( condition.LastMadeDish );
            // isTaskEvaluate is true when DishEvaluator.DishFailed reports the last made dish as
            // failed. Only a dish not reported as failed lets QuestExecuter.OnCookEnd choose a
            // next scene.
            if (!isTaskEvaluate)
            {
                SceneList nextScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnCookEnd();
                // A non-null scene replaces the usual flow. The pause is lifted, the UI overlay
                // flag is cleared and the scene changes, and the cook end scene is skipped.
                if (null != nextScene)
                {
					SingletonMonoBehaviour<PauseManager>.Instance.Resume();
					// UISceneの重なりをなくす。
					SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;

					// 次シーンの開始。
					SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( nextScene );
					return;
				}
            }
			
			// 料理調理終了シーンを追加する。
			SceneSequencer.AddScene( this.CookEndScenePath );
		}
		
		/// <summary>
		/// 成功判定時の処理。
		/// </summary>
		/// <param name="gap">ラグ。</param>
		private void NoteSucess( float gap )
		{
			// With the default ranges, a gap of 30 counts as Excellent and a gap of 80 as Nice.
			CookActionTimingEvaluator.Type type = timingEvaluator.GetEvaluation( gap );
			switch( type )
			{
			case CookActionTimingEvaluator.Type.Excellent:
				{
					// Excellentの数を増やす。
					excellentCount++;
				}
				break;
			case CookActionTimingEvaluator.Type.Nice:
				{
					// Niceの数を増やす。
					niceCount++;
				}
				break;
			}
			
			// エフェクトの更新。
			this.cookActionEffectManager.UpdateEffect( type );
		}
		
		/// <summary>
		/// 成功した数。
		/// </summary>
		/// <returns>成功数。</returns>
		private int SuccessCount()
		{
			return excellentCount + niceCount;
		}
		
		/// <summary>
		/// 演出開始。
		/// </summary>
		private void StartCall()
		{
			// The start animation object is activated before it plays, and the jingle plays on the
			// standard channel.
			startAnimation.gameObject.SetActive( true );
			startAnimation.StartAnimation();
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( SEPlayer.Channel.kStandard, "JingleCookStart" );
		}
		
		/// <summary>
		/// 食材イメージの追加。
		/// </summary>
		/// <param name="key">該当キー。</param>
		private void AddUseFoodSprite( string key )
		{
			// A key seen again keeps its first sprite.
			if( this.useKeySprites.ContainsKey( key ) )
			{
				return;
			}
			
			// The number of keys so far serves as the food index, so the first new key gets the
			// first usable food, the second key the next, and so on.
			int count = this.useKeySprites.Count;
			Sprite sprite = GetFoodSprite( count );

			this.useKeySprites.Add( key, sprite );
		}
		
		/// <summary>
		/// 使えるような食材のスプライトを返す。
		/// （食材情報が入っている場所を1つずつ参照をしている）
		/// </summary>
		/// <returns>食材のスプライト。</returns>
		/// <param name="index">使用される食材は3までしか存在しないため、Recipe内のListのIndexと関連性無し。</param>
		private Sprite GetFoodSprite( int index )
		{
			Recipe usedRecipe = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe;
			RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find( usedRecipe );
			
			int dataPointer = 0;
			// Only unlocked, filled slots are counted. Index 1 returns the icon of the second such
			// slot, and an index past the last one gives null.
			for( int i = 0; i < condition.UsedFoodstuffs.Length; i++ )
			{
				if( ! condition.SlotUnlocked( i ) )
				{	// 空のスロットを返すな。
					continue;
				}
				
				ProducedFoodstuff usedFood = condition.UsedFoodstuffs[i];
				if( usedFood == null )
				{	// 食材がスロットに存在しないから返すな。
					continue;
				}

				if( dataPointer == index )
				{
					return usedFood.Foodstuff.icon;
				}

				dataPointer++;
			}
			
			// 表示できるスロットがないか探しきったなら、nullを返す。ただしレシピが間違ってないなら起こり得ない結果だが。
			return null;
		}
		
		/// <summary>
		/// メインタスク達成のためのギリギリ生成制御。
		/// </summary>
		/// <returns>完成度。</returns>
		/// <param name="evaluation">音楽ゲーム完成度。</param>
		private float OverwriteEvaluationByMainQuestTask( float evaluation )
		{
			// 進行度が一定以上なら上書きしない。
			if( SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress >= 20000 )
			{	// 可能性を除去するのが目的だから、シナリオタスクだったら無視。
				return evaluation;
			}
			
			// The evaluation is touched only when main-quest progress is below 20000, the current
			// task triggers on CookEnd, and its recentDishes is the recipe being cooked.
			QuestTask currentTask = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask;
			if( currentTask.triggerType != QuestTask.TriggrType.CookEnd )
			{	// もし料理終了が誤条件だった場合乱暴に引っ掛からないようにする。
				return evaluation;
			}

			if( currentTask.recentDishes != SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe )
			{	// もし既定のレシピ以外だったら乱暴に引っ掛からないようにする。
				return evaluation;
			}

			// 成功した料理の中で完成度が最小のものを返す。
			float result = SingletonMonoBehaviour<DishEvaluator>.Instance.GetMinMusicActionSuccessRateSuccessDish();
			// The result can only go up. With evaluation 0.3 and a reported value of 0.5 it
			// returns 0.5; with 0.7 it keeps 0.7.
			if( result < evaluation )
			{	// 本来の出来より悪ければ、上書きしない。
				return evaluation;
			}
			
			return result;
		}
		
		/// <summary>
		/// デバッグ用で 評価画面に リズムゲーム のおかげで うまれる 料理完成度を表示する。
		/// </summary>
		/// <param name="dish">完成した料理。</param>
		private void DisplayDebugDishInfo( Dish dish )
		{
			if( ! Debug.isDebugBuild )
			{
				return;
			}
			
			string countFormat = "{0}: {1}/{2}\n";
			string rankFormat = "料理ランク：{0}({1}+{2}+{3})\n";
			string pointFormat = "評価点：{0}\n";
			// The rank shown adds the food bonus to dish.Rank. The rank line breaks it down into
			// recipe rank, added value and food bonus.
			int rank = dish.Rank + dish.FoodStuffBonus;
			int point = SingletonMonoBehaviour<DishEvaluator>.Instance.GetRankPoint( rank );

			this.debugText.enabled = true;
			// Misses are whatever was not hit. Ten notes with 6 Excellent and 2 Nice show Miss
			// 2/10. Text is appended with += rather than replaced.
			int miss = this.notesCountMax - ( this.excellentCount + this.niceCount );
			this.debugText.text += string.Format( countFormat, "Excellent", this.excellentCount, this.notesCountMax );
			this.debugText.text += string.Format( countFormat, "Nice", this.niceCount, this.notesCountMax );
			this.debugText.text += string.Format( countFormat, "Miss", miss, this.notesCountMax );
			this.debugText.text += string.Format( rankFormat, rank, dish.Recipe.rank,
			                                      dish.AddedValue.addedValue, dish.FoodStuffBonus );
			this.debugText.text += string.Format( pointFormat, point );
		}

		#endregion
		
		#region Structs
		
		/// <summary>
		/// ゲームの状態。
		/// </summary>
		private enum State : int
		{
			/// <summary>
			/// 無。
			/// </summary>
			None,
			/// <summary>
			/// プレイ中。
			/// </summary>
			PlayGame,
			/// <summary>
			/// 結果表示。
			/// </summary>
			ShowResult
		}
		
		#endregion
	}
}
