/*
 * Swaps the main texture of bone renderers through property blocks when the base clip's name ends
 * with a configured animation name. It restores the first replaced texture when no entry matches.
 */
namespace BRIMELIN
{
	using System;
	using UnityChan;
	using UnityEngine;
	using VoxelBusters.CoreLibrary;

	public class EventTextureChanger : MonoBehaviour
	{

		[SerializeField]
		private EventTexture[] textures;

		/// <summary>
		/// A repeat of the same clip name returns early. Every matching entry is applied in array
		/// order, so a later match on the same renderer wins.
		/// </summary>
		public void ChangeTexturesByAnimation(string clipName)
		{
			if (this.textures.IsNullOrEmpty()) {
				return;
			}

			if (this.currentClipName == clipName) {
				return;
			}

			this.currentClipName = clipName;

			var isContain = false;
			for (int index = 0; index < this.textures.Length; index++) {
				if (this.ChangeTextureByAnimation(index, clipName)) {
					isContain = true;
				}
			}

			if (!isContain) {
				this.ResetTexture();
			}
		}
		
		private bool ChangeTextureByAnimation(int index, string clipName)
		{
			var isContaint = this.ContainsAnimationName(index, clipName);
			if (isContaint) {
				this.ChangeTexture(this.textures[index]);
			}
			return isContaint;
		}

		private bool ContainsAnimationName(int index, string clipName)
		{
			if (this.textures.IsNullOrEmpty()) {
				return false;
			}

			var targetAnimationNames = this.textures[index].AnimationNames;
			if (targetAnimationNames.IsNullOrEmpty()) {
				return false;
			}

			foreach (var animationName in targetAnimationNames) {
				// Ordinal suffix match. For example, "Chara@Wave" matches the entry "Wave".
				if (clipName.EndsWith(animationName, StringComparison.Ordinal)) {
					return true;
				}
			}

			return false;
		}

		private void ChangeTexture(EventTexture eventTexture) {
			var targetTransform = BRIMELIN.Utility.FindDeepChild(this.transform, eventTexture.BoneName, false);
			var targetRenderer = targetTransform.GetComponent<SkinnedMeshRenderer>();

			// Only the first renderer changed after a reset is remembered, together with its
			// material texture, and only that one is restored.
			if (this.resetTargetRenderer == null) {
				this.resetTargetRenderer = targetRenderer;
				this.originTexture = targetRenderer.sharedMaterial.GetTexture(mainTextureName);
			}
			// A property block overrides the texture on this renderer without assigning a new
			// material.
			var materialPropertyBlock = new MaterialPropertyBlock();
			targetRenderer.GetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.SetTexture(shaderID, eventTexture.Texture);
			targetRenderer.SetPropertyBlock(materialPropertyBlock);
		}

		private void ResetTexture() {
			if (this.resetTargetRenderer == null) {
				return;
			}

			var materialPropertyBlock = new MaterialPropertyBlock();
			this.resetTargetRenderer.GetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.SetTexture(shaderID, this.originTexture);
			this.resetTargetRenderer.SetPropertyBlock(materialPropertyBlock);
			// Clearing these lets the next swap record a fresh original.
			this.resetTargetRenderer = null;
			this.originTexture = null;
		}

		private void Awake() {
			if (this.shaderID == 0) {
				this.shaderID = Shader.PropertyToID(mainTextureName);
			}
		}

		private SkinnedMeshRenderer resetTargetRenderer;
		private Texture originTexture;
		private int shaderID;
		// 変更するテクスチャの名前
		private const string mainTextureName = "_MainTex";
		// 再生中のアニメーションクリップ
		private string currentClipName = string.Empty;
	}
}
