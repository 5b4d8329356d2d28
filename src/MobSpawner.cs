/*
 * Replaces this placeholder with an instance of mobHolderPrefab at the same position, rotation and
 * parent. It carries its MobPartsRecipe over to the new instance and then removes itself. Start
 * does this once, then asks a parent AnimationViewerCharacter, if there is one, to set up again.
 */
using UnityEngine;

namespace BRIMELIN
{

	[RequireComponent(typeof(MobPartsRecipe))]
	public class MobSpawner : MonoBehaviour
	{	
		public GameObject mobHolderPrefab;

		public GameObject Spawn()
		{
			var mobPartsObj = GameObject.Instantiate(mobHolderPrefab, transform.position, transform.rotation, transform.parent );
			// Runs right after Instantiate and before any Start on the new instance, so a
			// MobPartsSetter there reads the copied recipe in its own Start.
			CopyComponent(ref mobPartsObj, typeof(MobPartsRecipe));
			Destroy(gameObject);
			return mobPartsObj;
		}

		void Start()
		{
			Spawn();

			// Destroy waits until the end of the frame, so this object can still search its
			// parents here.
			AnimationViewerCharacter avch = GetComponentInParent<AnimationViewerCharacter>();
			if( avch )
			{
				avch.ReSetup();
			}
		}

		MonoBehaviour CopyComponent(ref GameObject obj, System.Type type)
		{
			var baseComponent = GetComponent(type) as MonoBehaviour;
			if(baseComponent == null )
			{
				return null;
			}
			// Searches the new instance and its children, inactive ones included; nothing is
			// copied if either side has no recipe.
			var copyComponent = obj.GetComponentInChildren(type, true) as MonoBehaviour;
			if(copyComponent == null )
			{
				return null;
			}
			baseComponent.enabled = false;
			return copyComponent.CopyComponent(baseComponent);
		}

	}

}
