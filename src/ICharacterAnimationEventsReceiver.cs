namespace BRIMELIN
{
	/// <summary>
	/// Receiver of the animation events that character clips send (face, eyes, meshes, attachments).
	/// </summary>
	public interface ICharacterAnimationEventsReceiver
	{
		void ChangeFace(string clipName);
		void ChangeEye(string clipName);
		void ChangeEmotion(string clipName);
		void ChangeMesh(string meshName);
		void VisibleMesh(string meshName);
		void InvisibleMesh(string meshName);
		void VisibleAttachment(string meshName);
		void InvisibleAttachment(string meshName);
	}
}
