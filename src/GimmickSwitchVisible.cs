/*
 * On a collision with an object that has the configured tag, sets the material alpha of each
 * target's renderer to 1 or to invisibleAlpha, depending on switchVisible.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class GimmickSwitchVisible : MonoBehaviour
	{
		[SerializeField] private GameObject[] targets = null;
		private Renderer[] renderers;

		[SerializeField] private bool switchVisible = true;
		[SerializeField, Range(0,1f)] private float invisibleAlpha = 0.1f;
		[SerializeField, Tag] private string hitTag = string.Empty;

		private void Start()
		{
			// Renderers are cached once in Start, in the same order as targets.
			renderers = new Renderer[targets.Length];
			for (int i = 0; i < targets.Length; ++i)
			{
				renderers[i] = targets[i].GetComponent<Renderer>();
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			GameObject target = collision.gameObject;
			if (target.tag == hitTag)
			{
				foreach (var renderer in renderers)
				{
					Color alpha = renderer.material.color;
					alpha.a = switchVisible ? 1f : invisibleAlpha;
					renderer.material.color = alpha;
				}
			}
		}
		
	}
}
