/*
 * Destroys its own GameObject in Start, so the object is gone after its first frame.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class SceneStartDestroyer : MonoBehaviour
	{
		// Use this for initialization
		void Start () {
			UnityEngine.Object.Destroy(gameObject);
		}

		// Update is called once per frame
		void Update()
		{
		
		}
	}
}
