/*
 * Shared state and helpers for dialogue windows: the DialogueElement being shown, its dialog type,
 * open and close sound effects, and a readiness flag. Subclasses implement OnEnterButton and use
 * the helpers for sound, player control, vertical-input gating, loop decisions and a real-time
 * input pause.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	public abstract class DialogueBase : MonoBehaviour
	{
		/// <summary>
		/// Button count from which navigation loops, unless the element forces looping.
		/// </summary>
		protected static readonly int LoopItemCount = 3;

		[SerializeField]
		protected string openSE = string.Empty;

		[SerializeField]
		protected string closeSE = string.Empty;

		protected bool isDownVertical;

		protected bool isReady = true;

		protected DialogueElement dialogueElement;

		protected DialogueManager.DialogType dialogueType;

		public bool IsReady
		{
			get
			{
				return isReady;
			}
			set
			{
				isReady = value;
			}
		}

		public DialogueElement DialogueElement
		{
			get
			{
				return dialogueElement;
			}
			set
			{
				dialogueElement = value;
			}
		}

		public DialogueManager.DialogType DialogueType
		{
			get
			{
				return dialogueType;
			}
			set
			{
				dialogueType = value;
			}
		}

		public string ScenePath()
		{
			return base.gameObject.scene.path;
		}

		public abstract void OnEnterButton(int index);

		public virtual void SetUIKey()
		{
		}

		/// <summary>
		/// Non-empty sound names from the element override the serialized defaults, and empty ones
		/// keep them; dialogueElement must already be set.
		/// </summary>
		protected void SetSE()
		{
			if (!string.IsNullOrEmpty(dialogueElement.OpenSE))
			{
				openSE = dialogueElement.OpenSE;
			}
			if (!string.IsNullOrEmpty(dialogueElement.CloseSE))
			{
				closeSE = dialogueElement.CloseSE;
			}
		}

		protected void OpenSE()
		{
			if (!string.IsNullOrEmpty(openSE))
			{
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, openSE);
			}
		}

		protected void CloseSE()
		{
			if (!string.IsNullOrEmpty(closeSE))
			{
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, closeSE);
			}
		}

		protected void PlayerControll(bool isEnableControll)
		{
			if (dialogueElement.IsPlayerActiveControll)
			{
				PlayerController.ActiveInstance.IsEnableControll = isEnableControll;
			}
		}

		/// <summary>
		/// Once the vertical axis reads approximately zero, this returns true from then on without
		/// rechecking; nothing here resets the latch.
		/// </summary>
		protected bool CheckIsDownVertical()
		{
			if (isDownVertical)
			{
				return true;
			}
			float current = InputHelper.Vertical.Current;
			isDownVertical = Mathf.Approximately(current, 0f);
			return isDownVertical;
		}

		protected bool IsLoopEnable(int buttonCount)
		{
			return dialogueElement.IsForceLoop || buttonCount >= LoopItemCount;
		}

		/// <summary>
		/// Clears isReady for waitTime seconds of unscaled time. A negative time, or a wait already
		/// running, makes it return at once, so overlapping calls don't extend the wait.
		/// </summary>
		protected IEnumerator DialogWait(float waitTime)
		{
			if (!(waitTime < 0f) && isReady)
			{
				isReady = false;
				yield return new WaitForSecondsRealtime(waitTime);
				isReady = true;
			}
		}
	}
}
