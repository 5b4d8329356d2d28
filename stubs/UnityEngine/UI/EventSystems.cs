// Stand-in for the Unity engine's event system (UnityEngine.EventSystems.UIBehaviour, EventSystem, BaseInputModule,
// StandaloneInputModule, BaseEventData, IEventSystemHandler, ExecuteEvents): no pointer input is simulated;
// ExecuteEvents.Execute really calls the handlers on the target object (ExecuteHierarchy on the first of it and its
// parents that has one), as Unity does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>The most recently enabled event system is the current one, and it keeps the selected object.</summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		GameObject selected;

		static EventSystem()
		{
			PlayerLoopHooks.EngineReset += systems.Clear;
		}

		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[systems.Count - 1] : null;
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

		protected override void OnEnable()
		{
			systems.Remove(this);
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
	}

	public class StandaloneInputModule : BaseInputModule
	{
		public string submitButton = "Submit";
		public string cancelButton = "Cancel";
		public bool forceModuleActive;
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Calls <paramref name="functor"/> on every component of <paramref name="target"/> that implements T
		/// (behaviours only when active and enabled). True when at least one handler was called.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null)
			{
				return false;
			}
			bool handled = false;
			foreach (var component in target.GetComponents<Component>())
			{
				if (!(component is T handler))
				{
					continue;
				}
				if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				functor(handler, eventData);
				handled = true;
			}
			return handled;
		}

		/// <summary>Executes on <paramref name="root"/> or, failing that, on the nearest parent with a handler; that object, or null.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform current = root != null ? root.transform : null; current != null; current = current.parent)
			{
				if (Execute(current.gameObject, eventData, callbackFunction))
				{
					return current.gameObject;
				}
			}
			return null;
		}
	}
}
