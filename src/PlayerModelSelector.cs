/*
 * Chooses the player model and animator slot from the player's role and the target scene list. If
 * the scene sequencer or role definer is absent, it uses the inspector indices instead.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class PlayerModelSelector : MonoBehaviour
	{
		// モデルは種類だけ
		private readonly int costumeMax = 2;
		[SerializeField]
		private int playerIdx;
		[SerializeField]
		private int costumeIdx;
		// デバッグモード
		[SerializeField]
		private bool debug = false;

		public int GetAnimatorIdx()
		{
			if (SceneSequencer.CheckInstance == null || CharacterRollDefiner.CheckInstance == null)
			{
				return this.playerIdx;
			}
			
			int idx = 0;
			SceneList list = SceneSequencer.Instance.TargetSceneList;
			if (list)
			{
				if (list.name == "CafeDaily")
				{
					idx = 0;
				}
				else if (list.name == "FieldDaily")
				{
					idx = 1;
				}
			}

			// Boy gives 0, other roles give 2, plus 1 for FieldDaily; a non-boy in FieldDaily
			// gives 3, and any other list name adds 0.
			return ((CharacterRollDefiner.Instance.IsPlayerBoy == true) ? 0 : 2) + idx;
		}

		public int GetModelIndex()
		{
			if (SceneSequencer.CheckInstance == null || CharacterRollDefiner.CheckInstance == null)
			{
				// Fallback example: playerIdx 1 and costumeIdx 1 give 1*2+1 = 3.
				return this.playerIdx * this.costumeMax + this.costumeIdx;
			}

			int idx = 0;
			SceneList list = SceneSequencer.Instance.TargetSceneList;
			if (list)
			{
				if (list.name == "CafeDaily")
				{
					idx = 0;
				}
				else if (list.name == "FieldDaily")
				{
					idx = 1;
				}
			}

			int playerIdx = 0;
			if (CharacterRollDefiner.Instance.IsPlayerBoy == true)
			{
				playerIdx = 0;
			}
			else
			{
				playerIdx = 1;
			}

			// Example: a non-boy in CafeDaily gives 1*2+0 = 2.
			return playerIdx * this.costumeMax + idx;
		}

		// Use this for initialization
		void Awake()
		{
			if (SceneSequencer.CheckInstance == null || CharacterRollDefiner.CheckInstance == null)
			{
				return;
			}

			// プレイヤーキャラをロールから決められた値に変更する
			this.playerIdx = (CharacterRollDefiner.Instance.IsPlayerBoy == true) ? 0 : 1;
		}

		void Start()
		{
		}
	}
}
