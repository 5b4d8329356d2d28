/*
 * Spring-bone sphere collider radius, drawn as a green wire gizmo when selected.
 */
using UnityEngine;

namespace UnityChan
{
	public class SpringCollider : MonoBehaviour 
	{

		public float radius = 0.5f;
	

		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (transform.position, radius);
		}
	}
}
