using UnityEngine;

/// <summary>
/// アニメーション格納.
/// </summary>
///<remarks>
/// アニメーションをスクリプタブルオブジェクトにより格納し参照する.
///</remarks>
public class AnimationList : ScriptableObject
{
	// Baseアニメーション
	public AnimationClip[] baseAnimations;
	// Faceアニメーション
	public AnimationClip[] faceAnimations;
	// Eyeアニメーション
	public AnimationClip[] eyeAnimations;
}
