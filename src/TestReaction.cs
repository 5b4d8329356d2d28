/*
 * Base for components that TestReactionManager triggers through React; both hooks do nothing by
 * default.
 */
using UnityEngine;

namespace BRIMELIN {
	public abstract class TestReaction : MonoBehaviour {
		protected virtual void Start() {}
		public virtual void React() {}
	}
}
