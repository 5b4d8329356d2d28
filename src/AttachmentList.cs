using UnityEngine;

/// <summary>
/// アタッチメントリスト.
/// </summary>
/// <remarks>
/// 武器やアクセサリー.
/// 初期セットを参照する.複数連結.
/// </remarks>
public class AttachmentList : ScriptableObject {
	public BRIMELIN.Attachment[] attachments;
}
