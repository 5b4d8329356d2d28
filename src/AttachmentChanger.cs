/*
 * Shows and hides props from an AttachmentList on this character as animation clips change. Each
 * prop is created under its bone the first time it is shown. Attachments, attachBones and
 * attachObjects are parallel arrays that share one index and are sized in Awake. Every public
 * entry point returns early when the list is empty, which also covers the case where the arrays
 * were never allocated. Update reapplies each visible prop's offset every frame.
 */
namespace BRIMELIN
{
	using UnityEngine;

	public class AttachmentChanger : MonoBehaviour
	{
		[SerializeField]
		AttachmentList attachmentList;

		[SerializeField]
		bool isMultiple	= false;

		/// <summary>
		/// Slots stay null until CreateAttachObject succeeds, so a failed prefab or bone lookup is
		/// retried the next time the prop is shown.
		/// </summary>
		Transform[] attachBones;
		GameObject[] attachObjects;

		/// <summary>
		/// Last clip passed to VisibleAttachmentsByAnimation. Passing the same name again is
		/// ignored, and SetVisibleAttachment(bool) only touches props that match this clip.
		/// </summary>
		string currentClipName	= string.Empty;

		public AttachmentList AttachmentList { get { return attachmentList; } }
		public Attachment[] Attachments { get { return attachmentList ? attachmentList.attachments : null; } }

		public bool IsManualVisible { get; private set; }

		public bool IsMultiple { get { return isMultiple; } set { isMultiple = value; } }


		void Awake()
		{
			SetupAttachments();

			IsManualVisible	= false;
		}

		void Update()
		{
			UpdateAttachments();
		}

		public void VisibleAttachmentsByAnimation(string clipName)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			if (currentClipName == clipName)
			{
				return;
			}

			currentClipName	= clipName;

			/// アタッチアイテムリストから、現在のアニメーションと一致しているものだけに表示設定
			for (int i = 0; i < Attachments.Length; ++ i)
			{
				// When IsMultiple is false, props that do not match the clip are hidden. When it
				// is true they are only ever shown here, so earlier props stay visible.
				VisibleAttachmentByAnimation(i, clipName, !IsMultiple);
			}
		}

		public void SetVisibleAttachment(bool visible)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			for (int i = 0; i < Attachments.Length; i ++)
			{
				// Only props belonging to the current clip are toggled; all others keep their
				// state.
				if (ContainsAnimationName(i, currentClipName))
				{
					SetVisibleAttachment(i, visible);
				}
			}

			IsManualVisible	= visible;
		}

		public void SetVisibleAttachment(int index, bool visible)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			if (visible)
			{
				// Hiding never instantiates, so a prop that was never created simply stays absent.
				CreateAttachObject(index);
			}
			if (attachObjects[index] != null)
			{
				attachObjects[index].SetActive(visible);
			}
		}

		public bool IsVisibleAttachment(int index)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return false;
			}

			return attachObjects[index] != null && attachObjects[index].activeSelf;
		}

		// 補助アイテム関連

		void SetupAttachments()
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			attachBones	= new Transform[Attachments.Length];
			attachObjects	= new GameObject[Attachments.Length];
		}

		void UpdateAttachments()
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			for (var i = 0; i < Attachments.Length; ++ i)
			{
				if (!IsVisibleAttachment(i))
				{
					continue;
				}

				// This overwrites the prefab's local transform that was copied at creation, so the
				// asset's Position and Rotation take effect from the first visible frame.
				attachObjects[i].transform.localPosition	= Attachments[i].Position;
				attachObjects[i].transform.localEulerAngles	= Attachments[i].Rotation;
			}
		}

		void VisibleAttachmentByAnimation(int index, string clipName, bool isAutoHide = true)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			// 自動制御不可
			if (!Attachments[index].IsAutoVisible)
			{
				return;
			}

			// アニメーションと一致するか
			var isVisible	= ContainsAnimationName(index, clipName);

			/// 自動で非表示にする(または現在一致しているアニメーションなら制御する)
			if (isAutoHide || isVisible)
			{
				SetVisibleAttachment(index, isVisible);
			}
		}

		bool ContainsAnimationName(int index, string clipName)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return false;
			}

			var names	= Attachments[index].AnimationNames;
			if (names.IsNullOrEmpty())
			{
				return false;
			}

			var isContain	= false;

			/// 登録されているアニメーション名リストから一致するものを探し、フラグを立てる
			foreach (var name in Attachments[index].AnimationNames)
			{
				// Suffix match with ordinal comparison: clip "chara_idle" matches the registered
				// name "idle", and the first hit ends the search.
				isContain	= clipName.EndsWith(name, System.StringComparison.Ordinal);
				if (isContain)
				{
					break;
				}
			}

			return isContain;
		}

		void CreateAttachObject(int index)
		{
			if (Attachments.IsNullOrEmpty())
			{
				return;
			}

			// すでに作成済み
			if (attachObjects[index] != null)
			{
				return;
			}

			var prefab	= Attachments[index].Prefab;
			/// プレハブの指定なし
			if (prefab == null)
			{
				Debug.LogError("Attachment: Not found prefab. " + Attachments[index].name);
				return;
			}

			/// ボーン取得
			attachBones[index]	= Utility.FindDeepChild(transform, Attachments[index].BoneName, true);
			/// ボーンの参照が存在しない
			if (attachBones[index] == null)
			{
				Debug.LogError("Attachment: Not found bone. " + Attachments[index].name);
				return;
			}

			/// インスタンス化
			var instance	= Instantiate(prefab);
			instance.transform.parent			= attachBones[index].transform;
			instance.transform.localPosition	= prefab.transform.localPosition;
			instance.transform.localRotation	= prefab.transform.localRotation;
			instance.transform.localScale		= prefab.transform.localScale;
			instance.name		= prefab.name;

			// Lets RoomShadowController turn off this prop's shadow when the prop leaves the band
			// around the camera.
			instance.AddComponent<RoomShadowTargets>();

			attachObjects[index]	= instance;
		}
	}
}
