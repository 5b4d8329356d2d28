// Stand-in for the Unity engine (UnityEngine.AnimationClip, AnimationEvent, RuntimeAnimatorController, AnimatorOverrideController, Avatar): animation data the host builds in code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9,
	}

	public class AnimatorControllerParameter
	{
		public string name = string.Empty;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;

		public int nameHash { get { return Animator.StringToHash(this.name); } }
	}

	/// <summary>A named event on a clip; the Animator calls functionName on the GameObject's behaviours when the clip passes time.</summary>
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = string.Empty;
		public string stringParameter = string.Empty;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		float clipLength;
		bool looping;
		readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		/// <summary>Host-side: a clip with a name, a length in seconds and whether it loops.</summary>
		public AnimationClip(string name, float length, bool isLooping = false)
		{
			this.name = name;
			this.clipLength = length;
			this.looping = isLooping;
		}

		public float length { get { return this.clipLength; } }

		public bool isLooping { get { return this.looping; } }

		public AnimationEvent[] events
		{
			get { return this.clipEvents.ToArray(); }
			set
			{
				this.clipEvents.Clear();
				if (value != null)
				{
					this.clipEvents.AddRange(value);
				}
				this.clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			this.clipEvents.Add(evt);
			this.clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
		}

		internal List<AnimationEvent> EventList { get { return this.clipEvents; } }
	}

	public class Avatar : Object
	{
	}

	/// <summary>
	/// Holds named clips, the layers (with their default state and weight), the parameters and the
	/// state machine behaviours of a controller. A state named X plays the clip named X.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		internal sealed class LayerDef
		{
			public string name;
			public float defaultWeight;
			public string defaultState;
		}

		internal sealed class BehaviourDef
		{
			public string state;
			public StateMachineBehaviour behaviour;
		}

		readonly List<AnimationClip> clipList = new List<AnimationClip>();
		readonly List<LayerDef> layerList = new List<LayerDef>();
		readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
		readonly List<BehaviourDef> behaviourList = new List<BehaviourDef>();

		public RuntimeAnimatorController()
		{
			this.layerList.Add(new LayerDef { name = "Base Layer", defaultWeight = 1f });
		}

		/// <summary>Host-side: a controller with a name and clips (each clip is a state of the same name).</summary>
		public RuntimeAnimatorController(string name, params AnimationClip[] clips) : this()
		{
			this.name = name;
			if (clips != null)
			{
				foreach (var clip in clips)
				{
					this.AddClip(clip);
				}
			}
		}

		public virtual AnimationClip[] animationClips { get { return this.clipList.ToArray(); } }

		/// <summary>Host-side: add a clip; a state of the same name plays it.</summary>
		public void AddClip(AnimationClip clip)
		{
			if (clip != null)
			{
				this.clipList.Add(clip);
			}
		}

		/// <summary>Host-side: the first state of the base layer.</summary>
		public void SetDefaultState(string stateName)
		{
			this.layerList[0].defaultState = stateName;
		}

		/// <summary>Host-side: add a layer after the base layer.</summary>
		public void AddLayer(string layerName, float defaultWeight = 0f, string defaultState = null)
		{
			this.layerList.Add(new LayerDef { name = layerName, defaultWeight = defaultWeight, defaultState = defaultState });
		}

		/// <summary>Host-side: declare a parameter (with a default value) that every Animator using this controller has.</summary>
		public void AddParameter(string parameterName, AnimatorControllerParameterType type, float defaultValue = 0f)
		{
			this.parameterList.Add(new AnimatorControllerParameter
			{
				name = parameterName,
				type = type,
				defaultFloat = defaultValue,
				defaultInt = (int)defaultValue,
				defaultBool = defaultValue != 0f,
			});
		}

		/// <summary>Host-side: attach a behaviour to a state (by short name or full path; null means every state).</summary>
		public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			this.behaviourList.Add(new BehaviourDef { state = stateName, behaviour = behaviour });
		}

		internal virtual RuntimeAnimatorController BaseController { get { return this; } }

		internal List<LayerDef> Layers { get { return this.BaseController.layerList; } }

		internal List<AnimatorControllerParameter> Parameters { get { return this.BaseController.parameterList; } }

		internal List<BehaviourDef> Behaviours { get { return this.BaseController.behaviourList; } }

		internal AnimationClip FindOwnClip(string clipName)
		{
			foreach (var clip in this.clipList)
			{
				if (clip != null && clip.name == clipName)
				{
					return clip;
				}
			}
			return null;
		}

		/// <summary>The clip a state plays (by the state's short name, then its full path).</summary>
		internal virtual AnimationClip ResolveClip(string shortName, string fullPath)
		{
			return this.FindOwnClip(shortName) ?? this.FindOwnClip(fullPath);
		}
	}

	public class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}

	/// <summary>Wraps a controller and replaces its clips by original clip name.</summary>
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		RuntimeAnimatorController baseController;
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public AnimatorOverrideController()
		{
		}

		public AnimatorOverrideController(RuntimeAnimatorController controller)
		{
			this.baseController = controller;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return this.baseController; }
			set
			{
				this.baseController = value;
				this.overrides.Clear();
			}
		}

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip clip;
				if (this.overrides.TryGetValue(name, out clip) && clip != null)
				{
					return clip;
				}
				return this.baseController != null ? this.baseController.ResolveClip(name, name) : null;
			}
			set { this.overrides[name] = value; }
		}

		public AnimationClip this[AnimationClip clip]
		{
			get { return clip != null ? this[clip.name] : null; }
			set
			{
				if (clip != null)
				{
					this[clip.name] = value;
				}
			}
		}

		/// <summary>One pair per clip of the wrapped controller: the original and its replacement (or null).</summary>
		public AnimationClipPair[] clips
		{
			get
			{
				var pairs = new List<AnimationClipPair>();
				if (this.baseController != null)
				{
					foreach (var original in this.baseController.animationClips)
					{
						AnimationClip replacement;
						this.overrides.TryGetValue(original.name, out replacement);
						pairs.Add(new AnimationClipPair { originalClip = original, overrideClip = replacement });
					}
				}
				return pairs.ToArray();
			}
			set
			{
				if (value == null)
				{
					return;
				}
				foreach (var pair in value)
				{
					if (pair != null && pair.originalClip != null)
					{
						this.overrides[pair.originalClip.name] = pair.overrideClip;
					}
				}
			}
		}

		public override AnimationClip[] animationClips
		{
			get
			{
				var result = new List<AnimationClip>();
				if (this.baseController != null)
				{
					foreach (var original in this.baseController.animationClips)
					{
						result.Add(this[original.name]);
					}
				}
				return result.ToArray();
			}
		}

		internal override RuntimeAnimatorController BaseController
		{
			get { return this.baseController != null ? this.baseController.BaseController : this; }
		}

		internal override AnimationClip ResolveClip(string shortName, string fullPath)
		{
			AnimationClip clip;
			if (this.overrides.TryGetValue(shortName, out clip) && clip != null)
			{
				return clip;
			}
			if (this.overrides.TryGetValue(fullPath, out clip) && clip != null)
			{
				return clip;
			}
			return this.baseController != null ? this.baseController.ResolveClip(shortName, fullPath) : null;
		}
	}
}
