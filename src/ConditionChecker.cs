/*
 * Base of the components that decide, once the game has finished loading, whether their object
 * belongs in the world (and destroy it or themselves). The check runs once: from Start after
 * loading, or earlier when IsDestroyed is read after loading has finished.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	public abstract class ConditionChecker : MonoBehaviour
	{
		private bool isDestroyed;
		private bool isChecked;

		/// <summary>
		/// True once the check has removed the object.
		/// </summary>
		public bool IsDestroyed
		{
			get
			{
				this.Check();
				return this.isDestroyed;
			}
			protected set { this.isDestroyed = value; }
		}

		protected abstract void CheckCondition();

		private void Start()
		{
			this.StartCoroutine(this.CheckAfterLoading());
		}

		private IEnumerator CheckAfterLoading()
		{
			while (IsLoading())
			{
				yield return null;
			}
			this.Check();
		}

		private void Check()
		{
			if (this.isChecked || IsLoading())
			{
				return;
			}
			this.isChecked = true;
			this.CheckCondition();
		}

		private static bool IsLoading()
		{
			var instantiator = SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance;
			return instantiator != null && instantiator.IsLoading;
		}
	}
}
