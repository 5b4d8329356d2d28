/*
 * Shows a no-wait notification dialogue with the localized message for all recipe fragments being
 * unlocked.
 */
using UnityEngine;

namespace BRIMELIN {
public class MenuCommonDialog : SingletonMonoBehaviour<MenuCommonDialog> {
	private static readonly string TextIdAllFragmentUnlocked = "AllFragmentUnlocked_Message";

	[SerializeField]
	private LocalizedTextReference textRefFieldAction = null;

	public void NotificationRecipeFragmentFilled() {
		var info = new DialogueNotificationElement();
		// The ID is written into the serialized reference before lookup, so the reference keeps
		// this ID afterwards.
		this.textRefFieldAction.TextID = MenuCommonDialog.TextIdAllFragmentUnlocked;
		var text = LocalizedTextRepository.Find( this.textRefFieldAction );
		info.MessageText = text;
		var dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
		dialogueManager.CreateNotificationDialog( info, DialogueManager.Timing.NoWait );
	}
}

} // namespace BRIMELIN
