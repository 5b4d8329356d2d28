// Stand-in for the Unity engine (UnityEngine.Animator): parameters by name and hash, a current state per layer set by Play/CrossFade, its time advanced each frame or by Update(dt), clip events and state machine behaviour callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's Animator. Parameters are kept by name hash, and each layer has one current
	/// state, which Play and the CrossFade methods switch at once. Each layer's time advances every
	/// frame or through Update(deltaTime), clip events go to the GameObject's MonoBehaviours, and
	/// state machine behaviours get their callbacks. Whenever a member finds that the controller
	/// has changed, it first copies in the controller's parameters, layers and default states.
	/// Unlike Unity, there are no transitions, blending or root motion.
	/// </summary>
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2,
		BasedOnRenderers = 1,
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2,
	}

	public class Animator : Behaviour
	{
		sealed class Param
		{
			public string name;
			public int hash;
			public AnimatorControllerParameterType type;
			public float floatValue;
			public int intValue;
			public bool boolValue;
		}

		sealed class State
		{
			public string shortName;
			public string fullPath;
			public int fullPathHash;
			public int shortNameHash;
		}

		sealed class Layer
		{
			public string name;
			public float weight;
			public State current;
			public float time;
			// The state whose OnStateEnter was delivered, and its snapshot taken when it was left.
			public State announced;
			public AnimatorStateInfo exitInfo;
		}

		sealed class OwnBehaviour
		{
			public string state;
			public StateMachineBehaviour behaviour;
		}

		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
		static uint[] crcTable;

		readonly List<Param> paramList = new List<Param>();
		readonly Dictionary<int, Param> paramByHash = new Dictionary<int, Param>();
		readonly List<Layer> layers = new List<Layer>();
		List<OwnBehaviour> ownBehaviours = new List<OwnBehaviour>();
		RuntimeAnimatorController controller;
		[NonSerialized]
		RuntimeAnimatorController boundController;

		public Animator()
		{
			this.layers.Add(new Layer { name = "Base Layer", weight = 1f });
		}

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public Avatar avatar { get; set; }
		/// <summary>
		/// Unity skips or culls updates by cullingMode and runs AnimatePhysics in the physics step.
		/// Here cullingMode is only stored, and Update advances every frame, reading updateMode
		/// only to choose unscaled time.
		/// </summary>
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized { get { return this.controller != null; } }
		public int layerCount { get { return this.Layers.Count; } }
		public int parameterCount { get { this.Bind(); return this.paramList.Count; } }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return this.controller; }
			set
			{
				this.controller = value;
				this.Bind();
			}
		}

		/// <summary>
		/// Takes over the controller's parameters and, for a new state machine, its layers and
		/// default states. Runs lazily too, so a copy made by Instantiate starts from the defaults.
		/// </summary>
		void Bind()
		{
			if (this.boundController == this.controller)
			{
				return;
			}
			var oldBase = this.boundController != null ? this.boundController.BaseController : null;
			this.boundController = this.controller;
			if (this.controller == null)
			{
				return;
			}
			foreach (var def in this.controller.Parameters)
			{
				if (!this.paramByHash.ContainsKey(def.nameHash))
				{
					this.AddParam(def.name, def.type, def.defaultFloat, def.defaultInt, def.defaultBool);
				}
			}
			if (this.controller.BaseController != oldBase)
			{
				this.layers.Clear();
				foreach (var layerDef in this.controller.Layers)
				{
					var layer = new Layer { name = layerDef.name, weight = layerDef.defaultWeight };
					this.layers.Add(layer);
					if (!string.IsNullOrEmpty(layerDef.defaultState))
					{
						layer.current = this.MakeState(layer, layerDef.defaultState);
					}
				}
				this.layers[0].weight = 1f;
			}
		}

		List<Layer> Layers
		{
			get
			{
				this.Bind();
				return this.layers;
			}
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				this.Bind();
				var result = new AnimatorControllerParameter[this.paramList.Count];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = this.GetParameter(i);
				}
				return result;
			}
		}

		/// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return 0;
			}
			if (crcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (hashNames)
			{
				hashNames[hash] = name;
			}
			return hash;
		}

		static string NameOfHash(int hash)
		{
			lock (hashNames)
			{
				string name;
				return hashNames.TryGetValue(hash, out name) ? name : null;
			}
		}

		// ---- parameters ----

		Param AddParam(string name, AnimatorControllerParameterType type, float f, int i, bool b)
		{
			var param = new Param { name = name, hash = StringToHash(name), type = type, floatValue = f, intValue = i, boolValue = b };
			this.paramList.Add(param);
			this.paramByHash[param.hash] = param;
			return param;
		}

		/// <summary>The parameter; one that the controller does not declare is created on first set.</summary>
		Param Find(int hash, AnimatorControllerParameterType createAs, bool create)
		{
			this.Bind();
			Param param;
			if (this.paramByHash.TryGetValue(hash, out param))
			{
				return param;
			}
			if (!create)
			{
				return null;
			}
			// Unity logs that a parameter does not exist and ignores the call, whereas this stub
			// creates the parameter with the type the setter implies.
			return this.AddParam(NameOfHash(hash) ?? hash.ToString(), createAs, 0f, 0, false);
		}

		public bool HasParameter(int nameHash) { this.Bind(); return this.paramByHash.ContainsKey(nameHash); }
		public bool HasParameter(string name) { return this.HasParameter(StringToHash(name)); }

		public AnimatorControllerParameter GetParameter(int index)
		{
			this.Bind();
			var param = this.paramList[index];
			return new AnimatorControllerParameter
			{
				name = param.name,
				type = param.type,
				defaultFloat = param.floatValue,
				defaultInt = param.intValue,
				defaultBool = param.boolValue,
			};
		}

		public bool GetBool(string name) { return this.GetBool(StringToHash(name)); }
		public bool GetBool(int id)
		{
			var param = this.Find(id, AnimatorControllerParameterType.Bool, false);
			return param != null && param.boolValue;
		}

		public void SetBool(string name, bool value) { this.SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { this.Find(id, AnimatorControllerParameterType.Bool, true).boolValue = value; }

		public float GetFloat(string name) { return this.GetFloat(StringToHash(name)); }
		public float GetFloat(int id)
		{
			var param = this.Find(id, AnimatorControllerParameterType.Float, false);
			return param != null ? param.floatValue : 0f;
		}

		public void SetFloat(string name, float value) { this.SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { this.Find(id, AnimatorControllerParameterType.Float, true).floatValue = value; }

		/// <summary>Moves the value toward the target, reaching about two thirds of the way in dampTime.</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { this.SetFloat(StringToHash(name), value, dampTime, deltaTime); }
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			var param = this.Find(id, AnimatorControllerParameterType.Float, true);
			if (dampTime <= 0f)
			{
				param.floatValue = value;
				return;
			}
			float rate = 1f - (float)Math.Exp(-deltaTime / dampTime);
			param.floatValue += (value - param.floatValue) * rate;
		}

		public int GetInteger(string name) { return this.GetInteger(StringToHash(name)); }
		public int GetInteger(int id)
		{
			var param = this.Find(id, AnimatorControllerParameterType.Int, false);
			return param != null ? param.intValue : 0;
		}

		public void SetInteger(string name, int value) { this.SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { this.Find(id, AnimatorControllerParameterType.Int, true).intValue = value; }

		/// <summary>A trigger stays set until ResetTrigger (there are no transitions here to consume it).</summary>
		public void SetTrigger(string name) { this.SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { this.Find(id, AnimatorControllerParameterType.Trigger, true).boolValue = true; }

		public void ResetTrigger(string name) { this.ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { this.Find(id, AnimatorControllerParameterType.Trigger, true).boolValue = false; }

		// ---- layers ----

		public int GetLayerIndex(string layerName)
		{
			for (int i = 0; i < this.Layers.Count; i++)
			{
				if (this.layers[i].name == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public float GetLayerWeight(int layerIndex)
		{
			var layer = this.LayerAt(layerIndex);
			return layer != null ? layer.weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			var layer = this.LayerAt(layerIndex);
			if (layer != null)
			{
				layer.weight = weight;
			}
		}

		Layer LayerAt(int index)
		{
			return index >= 0 && index < this.Layers.Count ? this.layers[index] : null;
		}

		// ---- states ----

		State MakeState(Layer layer, string name)
		{
			var state = new State();
			int dot = name.LastIndexOf('.');
			if (dot >= 0)
			{
				state.fullPath = name;
				state.shortName = name.Substring(dot + 1);
			}
			else
			{
				state.shortName = name;
				state.fullPath = layer.name + "." + name;
			}
			state.fullPathHash = StringToHash(state.fullPath);
			state.shortNameHash = StringToHash(state.shortName);
			return state;
		}

		State MakeState(Layer layer, int hash)
		{
			string name = NameOfHash(hash);
			if (name != null)
			{
				return this.MakeState(layer, name);
			}
			return new State { fullPathHash = hash, shortNameHash = hash };
		}

		AnimationClip ClipOf(State state)
		{
			if (state == null || this.controller == null || state.shortName == null)
			{
				return null;
			}
			return this.controller.ResolveClip(state.shortName, state.fullPath);
		}

		float LengthOf(State state)
		{
			var clip = this.ClipOf(state);
			return clip != null ? clip.length : 1f;
		}

		AnimatorStateInfo InfoOf(Layer layer, State state, float time)
		{
			if (state == null)
			{
				return default(AnimatorStateInfo);
			}
			var clip = this.ClipOf(state);
			float length = clip != null ? clip.length : 1f;
			float normalized = length > 0f ? time / length : 1f;
			return new AnimatorStateInfo(state.fullPathHash, state.shortNameHash, normalized, length, this.speed);
		}

		void Switch(Layer layer, State state, float time)
		{
			if (layer.current != null && layer.current == layer.announced)
			{
				layer.exitInfo = this.InfoOf(layer, layer.current, layer.time);
			}
			layer.current = state;
			layer.time = time;
		}

		void PlayState(int layerIndex, Func<Layer, State> make, float normalizedTime, bool restartSame)
		{
			// With layer -1, Unity plays the state on the first layer that has it; this stub
			// always uses the base layer. A name with no matching clip still becomes the current
			// state here, with a length of 1 second.
			var layer = this.LayerAt(layerIndex < 0 ? 0 : layerIndex);
			if (layer == null)
			{
				Debug.LogWarning("Animator: layer index " + layerIndex + " is out of range.");
				return;
			}
			var state = make(layer);
			bool useTime = !float.IsNegativeInfinity(normalizedTime);
			if (layer.current != null && layer.current.fullPathHash == state.fullPathHash)
			{
				if (useTime || restartSame)
				{
					layer.time = (useTime ? normalizedTime : 0f) * this.LengthOf(layer.current);
				}
				return;
			}
			this.Switch(layer, state, (useTime ? normalizedTime : 0f) * this.LengthOf(state));
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			this.PlayState(layer, l => this.MakeState(l, stateName), normalizedTime, false);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			this.PlayState(layer, l => this.MakeState(l, stateNameHash), normalizedTime, false);
		}

		/// <summary>There is no blending here: the state changes at once, starting at the offset.</summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			this.PlayState(layer, l => this.MakeState(l, stateName), normalizedTimeOffset, true);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			this.PlayState(layer, l => this.MakeState(l, stateHashName), normalizedTimeOffset, true);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			this.CrossFadeFixed(layer, l => this.MakeState(l, stateName), fixedTimeOffset);
		}

		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			this.CrossFadeFixed(layer, l => this.MakeState(l, stateHashName), fixedTimeOffset);
		}

		void CrossFadeFixed(int layerIndex, Func<Layer, State> make, float fixedTimeOffset)
		{
			this.PlayState(layerIndex, make, 0f, true);
			var layer = this.LayerAt(layerIndex < 0 ? 0 : layerIndex);
			if (layer != null)
			{
				layer.time = fixedTimeOffset;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var layer = this.LayerAt(layerIndex);
			return layer != null ? this.InfoOf(layer, layer.current, layer.time) : default(AnimatorStateInfo);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			// Unity returns the destination state while a transition runs. With no transitions in
			// this stub, this is always the empty default.
			return default(AnimatorStateInfo);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			var layer = this.LayerAt(layerIndex);
			var clip = layer != null ? this.ClipOf(layer.current) : null;
			// Unity lists every clip of a blend tree with its blend weight. This stub gives at
			// most the state's single clip, always with weight 1.
			return clip != null ? new[] { new AnimatorClipInfo(clip, 1f) } : new AnimatorClipInfo[0];
		}

		public bool IsInTransition(int layerIndex)
		{
			// Always false in this stub, because states change at once; Unity returns true while a
			// transition runs.
			return false;
		}

		/// <summary>Seconds into the current state of the base layer.</summary>
		public float GetTime()
		{
			return this.Layers[0].time;
		}

		public void SetTime(double time)
		{
			this.Layers[0].time = (float)time;
		}

		/// <summary>Host-side: attach a behaviour to a state of this Animator (short name or full path; null means every state).</summary>
		public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			this.ownBehaviours.Add(new OwnBehaviour { state = stateName, behaviour = behaviour });
		}

		// ---- time ----

		void Update()
		{
			float dt = this.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			this.Update(dt);
		}

		/// <summary>Delivers state enter/exit callbacks, advances every layer by deltaTime * speed, raises the clip events passed and the state update callbacks.</summary>
		public void Update(float deltaTime)
		{
			var entered = new bool[this.Layers.Count];
			for (int i = 0; i < this.layers.Count; i++)
			{
				entered[i] = this.Announce(i);
			}
			float step = deltaTime * this.speed;
			for (int i = 0; i < this.layers.Count && i < entered.Length; i++)
			{
				var layer = this.layers[i];
				if (layer.current == null || step <= 0f)
				{
					continue;
				}
				float from = layer.time;
				layer.time += step;
				if (i == 0 || layer.weight > 0f)
				{
					this.FireEvents(layer, from, layer.time);
				}
			}
			for (int i = 0; i < this.layers.Count && i < entered.Length; i++)
			{
				var layer = this.layers[i];
				if (!entered[i] && layer.current != null && layer.current == layer.announced)
				{
					var info = this.InfoOf(layer, layer.current, layer.time);
					foreach (var behaviour in this.BehavioursOf(layer.current))
					{
						behaviour.OnStateUpdate(this, info, i);
					}
				}
			}
		}

		bool Announce(int index)
		{
			var layer = this.layers[index];
			if (layer.current == layer.announced)
			{
				return false;
			}
			var left = layer.announced;
			var exitInfo = layer.exitInfo;
			layer.announced = layer.current;
			if (left != null)
			{
				foreach (var behaviour in this.BehavioursOf(left))
				{
					behaviour.OnStateExit(this, exitInfo, index);
				}
			}
			var now = layer.announced;
			if (now != null)
			{
				var info = this.InfoOf(layer, now, layer.time);
				foreach (var behaviour in this.BehavioursOf(now))
				{
					behaviour.OnStateEnter(this, info, index);
				}
			}
			return true;
		}

		List<StateMachineBehaviour> BehavioursOf(State state)
		{
			var result = new List<StateMachineBehaviour>();
			if (this.controller != null)
			{
				foreach (var def in this.controller.Behaviours)
				{
					if (Matches(def.state, state) && def.behaviour != null)
					{
						result.Add(def.behaviour);
					}
				}
			}
			foreach (var own in this.ownBehaviours)
			{
				if (Matches(own.state, state) && own.behaviour != null)
				{
					result.Add(own.behaviour);
				}
			}
			return result;
		}

		static bool Matches(string stateName, State state)
		{
			if (stateName == null)
			{
				return true;
			}
			int hash = StringToHash(stateName);
			return hash == state.fullPathHash || hash == state.shortNameHash;
		}

		/// <summary>Raises the events of the layer's clip whose time lies in [from, to) (repeating each cycle of a looping clip).</summary>
		void FireEvents(Layer layer, float from, float to)
		{
			var clip = this.ClipOf(layer.current);
			if (clip == null || clip.EventList.Count == 0)
			{
				return;
			}
			var due = new List<AnimationEvent>();
			float length = clip.length;
			if (clip.isLooping && length > 0f)
			{
				int firstCycle = (int)Math.Floor(from / length);
				int lastCycle = (int)Math.Floor(to / length);
				for (int cycle = firstCycle; cycle <= lastCycle && cycle - firstCycle < 1000; cycle++)
				{
					foreach (var evt in clip.EventList)
					{
						float at = cycle * length + evt.time;
						if (at >= from && at < to)
						{
							due.Add(evt);
						}
					}
				}
			}
			else
			{
				foreach (var evt in clip.EventList)
				{
					if (evt.time >= from && (evt.time < to || (evt.time >= length && to >= length && from < length)))
					{
						due.Add(evt);
					}
				}
			}
			foreach (var evt in due)
			{
				this.SendEvent(evt);
			}
		}

		/// <summary>Calls the event's function by name on every MonoBehaviour of this GameObject, passing the parameter its signature takes.</summary>
		void SendEvent(AnimationEvent evt)
		{
			if (string.IsNullOrEmpty(evt.functionName))
			{
				return;
			}
			bool received = false;
			foreach (var receiver in this.gameObject.GetComponents<MonoBehaviour>())
			{
				if (receiver == null)
				{
					continue;
				}
				var method = FindMethod(receiver.GetType(), evt.functionName);
				if (method == null)
				{
					continue;
				}
				received = true;
				var parameters = method.GetParameters();
				object[] args;
				if (parameters.Length == 0)
				{
					args = new object[0];
				}
				else
				{
					var type = parameters[0].ParameterType;
					object arg;
					if (type == typeof(float)) arg = evt.floatParameter;
					else if (type == typeof(int)) arg = evt.intParameter;
					else if (type == typeof(string)) arg = evt.stringParameter;
					else if (type == typeof(AnimationEvent)) arg = evt;
					else if (type.IsEnum) arg = Enum.ToObject(type, evt.intParameter);
					else if (typeof(Object).IsAssignableFrom(type)) arg = evt.objectReferenceParameter;
					else continue;
					args = new[] { arg };
				}
				try
				{
					method.Invoke(receiver, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
			if (!received)
			{
				Debug.LogError("AnimationEvent '" + evt.functionName + "' has no receiver on " + this.gameObject.name + ".");
			}
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var method in t.GetMethods(flags))
				{
					if (method.Name == name && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition)
					{
						return method;
					}
				}
			}
			return null;
		}
	}
}
