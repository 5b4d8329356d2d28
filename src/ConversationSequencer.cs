/*
 * Drives conversations through a PlayMaker FSM. StartConversation is refused while the FSM's
 * "finished" bool is false. Otherwise it records the conversation, speaker and story flag, writes
 * the conversation and start block into FSM variables, raises OnStarted and sends the
 * StartConversation event. This class only sets "finished" to false, so the FSM must set it back
 * to true. StopConversation sends the stop event once per conversation. Finished raises
 * OnFinished, keeps the conversation and speaker for StartConversationAgain, and clears the
 * current state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN
{
	public class ConversationSequencer : SingletonMonoBehaviour<ConversationSequencer> 
	{
		public PlayMakerFSM conversationSequencerFSM;

		public delegate void ConversationCallback();

		public static event ConversationCallback OnStarted;
		public static event ConversationCallback OnFinished;

		/// <summary>
		/// Cached in Awake, so conversationSequencerFSM must already be assigned at that point.
		/// </summary>
		private FsmBool fsmFinished;
		
		private GameObject 	speakerObject;
		private Conversation conversation = null;

		public Conversation GetConversation() { return conversation; }

		/// <summary>
		/// Makes sure the stop event and the window close happen only once; it is reset on start
		/// and on finish.
		/// </summary>
		private bool		stopConverastionStarted = false;

		private bool isStoryConverastion = false;

		/// <summary>
		/// Kept after Finished so StartConversationAgain can reopen the last conversation.
		/// </summary>
		private GameObject 	prevSpeakerObject;
		private Conversation prevConversation = null;

		/// <summary>
		/// Set through OnDilayConversationSelected by ConversationSelector.RandomSelect and cleared
		/// at each start.
		/// </summary>
		private DailyConversationBlock dailyConversationBlock;

		public bool inConversation { get { return (conversation != null); } }

		public bool isStoryConversation { get { return isStoryConverastion; } }

		public bool IsDailyConversation { get { return !isStoryConverastion && InConversation; } }

		/// <summary>
		/// Returns false when no instance exists, so callers need no instance check.
		/// </summary>
		public static bool InConversation
		{
			get{ 
				if ( instance == null ) {
					return false;
				}
				return instance.inConversation;
			}
		}
		
		public static bool IsStoryConversation
		{
			get{ 
				if ( instance == null ) {
					return false;
				}
				return instance.isStoryConversation;
			}
		}

		public static bool IsDebugAutoPlay
		{
			get{
				// True whenever a StoryConversationAutoPlayer instance exists.
				return !StoryConversationAutoPlayer.IsNullInstance;
			}
		}

		public static SceneList DebugAutoPlayNextScene()
		{
			return StoryConversationAutoPlayer.instance.NextConversationScene();
		}

		public void StartConversation( Conversation conversation, GameObject speakerObject, bool storyConversation = false )
		{
			StartConversation( conversation, speakerObject, "", storyConversation );
		}

		public void StartConversation( Conversation conversation, GameObject speakerObject, string startBlockName, bool storyConversation = false  )
		{
			// A start while a conversation is running is ignored silently, before the null check,
			// so nothing is logged in that case.
			if( !fsmFinished.Value ) {
				return;
			}
			
			if( conversation == null ) {
				Debug.LogError( string.Format("conversation is null. {0}", startBlockName));
				return;
			}
			
			dailyConversationBlock = null;

			stopConverastionStarted = false;

			// デイリー会話か、ストーリー会話か
			this.isStoryConverastion = storyConversation;
			
			this.conversation = conversation;
			this.speakerObject = speakerObject;

			// Set to false before OnStarted is raised, so a handler that calls StartConversation
			// is ignored.
			fsmFinished.Value = false;
			
			FsmString fsmStartBlockName = conversationSequencerFSM.FsmVariables.GetFsmString("blockName");
			FsmObject fsmConversation = conversationSequencerFSM.FsmVariables.GetFsmObject("conversation");
			fsmConversation.Value = conversation;
			// The FSM reads these variables, so they are written before the StartConversation
			// event is sent.
			fsmStartBlockName.Value = startBlockName;
			
			conversation.OnStartConversation();

			if( !storyConversation ) {
				// ストーリー会話以外は、頭のエモーションをクリアする
				ConversationService.ClearEmotion( speakerObject );
			}

			// 会話開始コールバック
			if( OnStarted != null ) {
				// Handlers such as ConversationMainCamera save the camera state here, before the
				// FSM starts.
				OnStarted();
			}
			
			conversationSequencerFSM.Fsm.Event("StartConversation");
		}

		public void StopConversation( bool withFadeOut = false )
		{
			// Does nothing outside a conversation or once a stop has been sent. withFadeOut
			// reaches the FSM as "stopWithFadeOut".
			if( InConversation && !stopConverastionStarted ) {
				stopConverastionStarted = true;
				FsmBool fsmWithFadeOut = conversationSequencerFSM.FsmVariables.GetFsmBool("stopWithFadeOut");
				fsmWithFadeOut.Value = withFadeOut;
				conversationSequencerFSM.Fsm.Event("StopConversation");
				
				// 会話きったらメッセージウィンドウ閉じるぞ
				SingletonMonoBehaviour<MessageWindowManager>.Instance.CloseAll();
			}
		}

		public void OnDilayConversationSelected( DailyConversationBlock dailyConversationBlock )
		{
			this.dailyConversationBlock = dailyConversationBlock;
		}

		public DailyConversationBlock GetDailyConversationBlock()
		{
			return dailyConversationBlock;
		}
		
		public void Finished()
		{
			// 会話終了コールバック
			if( OnFinished != null ) {
				// Raised before the state is cleared, so handlers still see InConversation as true
				// and can still get the speaker.
				OnFinished();
			}

			conversation.OnFinishedConversation();

			prevSpeakerObject = speakerObject;
			prevConversation = conversation;

			stopConverastionStarted = false;
			conversation = null;
			speakerObject = null;
			// dailyConversationBlock is left in place, so GetDailyConversationBlock returns the
			// last choice until the next start.
			isStoryConverastion = false;
		}
		
		protected void Start() {
			
		}

		protected override void Awake() {
			base.Awake();
			fsmFinished = conversationSequencerFSM.FsmVariables.GetFsmBool("finished");
		}
		
		protected void Update() {
			
		}

		public GameObject GetSpeakerObject()
		{
			if( speakerObject == null ) {
				return null;
			}
			
			return speakerObject;
		}

		public void StartConversationAgain(string blockName)
		{
			// Always restarts as a daily talk. If no conversation has finished yet,
			// prevConversation is null and StartConversation logs an error and returns.
			StartConversation (prevConversation, prevSpeakerObject, blockName, false);
		}
	}
}
