/*
 * Marks an object as something characters may look at, and exposes the point to face plus the
 * range and priority that AutoLookAtManager.Get filters by. Start resolves that point, by child
 * name or else this transform, and registers with the manager. Update retries registration each
 * frame until a manager exists, and OnDestroy unregisters.
 */
namespace BRIMELIN
{
	using UnityEngine;
	
	public class AutoLookAtTarget : MonoBehaviour
	{
		[SerializeField]
		private string targetName	= null;
		
		[SerializeField]
		private float rangeMax	= 5f;
		
		[SerializeField]
		private float rangeMin	= 0.5f;

		[SerializeField]
		private float priority	= 0f;

		private bool isSet	= false;
		
		private Transform target = null;
		
		private Npc myNPC = null;

		/// <summary>
		/// ルックアットターゲット.
		/// </summary>
		public Transform Target
		{
			get { return target;}
		}

		/// <summary>
		/// ルックアット可能な範囲.
		/// </summary>
		public float RangeMax
		{
			get { return rangeMax;}
		}

		/// <summary>
		/// ルックアット範囲の最小値.
		/// </summary>
		public float RangeMin
		{
			get { return rangeMin;}
		}

		/// <summary>
		/// 優先的に設定したい時は、1以上を設定して下さい.
		/// </summary>
		public float Priority
		{
			get { return priority;}
		}

		public bool IsEnable()
		{
			// NPCの場合しか制御しない
			if(myNPC && !myNPC.ExistPlayingScene)
			{
				// Reached only for an object with an Npc whose ExistPlayingScene is false; objects
				// without an Npc are always enabled.
				return false;
			}
			return true;
		}

		void Start ()
		{
			if(string.IsNullOrEmpty(targetName) == false)
			{
				// Null if no child carries that name, in which case the manager skips this target.
				target = Utility.FindDeepChild(transform, targetName, false);
			}
			else
			{
				target = transform;
			}

			EntryAutoLookAtManager();
			myNPC = GetComponent<Npc>();
		}

		private void OnDestroy()
		{
			RemoveAutoLookAtManager();
			target = null;
		}

		private void Update()
		{
			// NPCのパースが始まるより前にAwakeで呼び出すとバグを起こすのでUpdateで呼ぶようにしてる
			if(isSet == true)
			{
				return;
			}

			EntryAutoLookAtManager();
		}

		/// <summary>
		/// AutoLookAtManagerに登録する
		/// </summary>
		private void EntryAutoLookAtManager()
		{
			var manager = AutoLookAtManager.CheckInstance;
			if(manager)
			{
				manager.Add(this);
				// Registering twice is harmless because the manager stores targets in a HashSet.
				isSet = true;
			}
		}

		/// <summary>
		/// AutoLookAtManagerから削除する
		/// </summary>
		private void RemoveAutoLookAtManager()
		{
			var manager = AutoLookAtManager.CheckInstance;
			if(manager)
			{
				manager.Remove(this);
			}
		}
	}
}
