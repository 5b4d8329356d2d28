// Stand-in for the iTween asset (global class iTween): each tween is an iTween component on its target that
// advances in Update (time, delay, easetype, looptype, islocal, ignoretimescale) and calls onstart, onupdate
// and oncomplete by method name on a target object, as SendMessage does. Hash keys are read case-insensitively.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	// What this component is doing: type is move, rotate, scale, look, value, punch or shake.
	public string type;
	public string method;
	public string _name;
	public float time;
	public float delay;
	public LoopType loopType;
	public bool isRunning;
	public bool isPaused;

	Hashtable args;
	EaseType easeType;
	bool isLocal;
	bool ignoreTimeScale;
	bool started;
	bool stopped;
	bool reverse;
	float delayLeft;
	float runningTime;
	Vector3 startVec;
	Vector3 endVec;
	Vector3[] path;
	bool orientToPath;
	object fromValue;
	object toValue;
	/// <summary>
	/// The fixed seed makes shake offsets follow the same sequence on every run, while iTween draws
	/// them from UnityEngine.Random.
	/// </summary>
	static readonly System.Random shakeRandom = new System.Random(1);

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		// An odd last argument is dropped silently here, whereas iTween logs an error and returns
		// null for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, args, "rotate", "from"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void LookTo(GameObject target, Hashtable args) { Launch(target, args, "look", "to"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, "punch", "position"); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punch", "rotation"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, "shake", "scale"); }

	public static void Stop(GameObject target)
	{
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		foreach (var tween in Tweens(target, includeChildren))
		{
			tween.Dispose();
		}
	}

	// Stops the tweens of one kind, e.g. "move", "value" or "scaleto".
	public static void Stop(GameObject target, string type)
	{
		string kind = type.ToLowerInvariant();
		foreach (var tween in Tweens(target, false))
		{
			if ((tween.type + tween.method).StartsWith(kind))
			{
				tween.Dispose();
			}
		}
	}

	public static void Pause(GameObject target, bool includeChildren)
	{
		foreach (var tween in Tweens(target, includeChildren))
		{
			tween.isPaused = true;
		}
	}

	public static void Resume(GameObject target, bool includeChildren)
	{
		foreach (var tween in Tweens(target, includeChildren))
		{
			tween.isPaused = false;
		}
	}

	static iTween[] Tweens(GameObject target, bool includeChildren)
	{
		if (target == null)
		{
			return new iTween[0];
		}
		var all = includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
		return Array.FindAll(all, t => t != null && !t.stopped);
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null)
		{
			return;
		}
		var clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		// A new move, rotate, scale or look tween takes over from one of the same type on the object.
		if (type == "move" || type == "rotate" || type == "scale" || type == "look")
		{
			foreach (var other in Tweens(target, false))
			{
				if (other.type == type)
				{
					other.Dispose();
				}
			}
		}
		var tween = target.AddComponent<iTween>();
		tween.Setup(clean, type, method);
	}

	void Setup(Hashtable args, string type, string method)
	{
		this.args = args;
		this.type = type;
		this.method = method;
		_name = args["name"] as string;
		// Only time sets the duration here, so a speed key is ignored, while iTween can derive the
		// duration from speed instead.
		time = GetFloat("time", 1f);
		delay = GetFloat("delay", 0f);
		easeType = GetEnum("easetype", type == "shake" || type == "punch" ? EaseType.linear : EaseType.easeOutExpo);
		loopType = GetEnum("looptype", LoopType.none);
		isLocal = GetBool("islocal", false);
		ignoreTimeScale = GetBool("ignoretimescale", false);
		orientToPath = GetBool("orienttopath", false);
		delayLeft = delay;
		if (delayLeft <= 0f)
		{
			TweenStart();
		}
	}

	void Update()
	{
		if (stopped || isPaused)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delayLeft -= dt;
			if (delayLeft > 0f)
			{
				return;
			}
			dt = -delayLeft;
			TweenStart();
			if (stopped)
			{
				return;
			}
		}
		runningTime += dt;
		if (time <= 0f || (runningTime >= time && loopType == LoopType.none))
		{
			Apply(1f);
			Complete();
			return;
		}
		while (runningTime >= time)
		{
			runningTime -= time;
			if (loopType == LoopType.pingPong)
			{
				reverse = !reverse;
			}
		}
		Apply(runningTime / time);
	}

	void TweenStart()
	{
		started = true;
		isRunning = true;
		Transform t = transform;
		switch (type)
		{
			case "move":
				startVec = isLocal ? t.localPosition : t.position;
				endVec = Components(PointOf(args["position"], startVec));
				path = PathOf(args["path"], startVec);
				break;
			case "rotate":
				startVec = isLocal ? t.localEulerAngles : t.eulerAngles;
				endVec = Components(args["rotation"] is Transform ? ((Transform)args["rotation"]).eulerAngles : args["rotation"] is Vector3 ? (Vector3)args["rotation"] : startVec);
				break;
			case "scale":
				startVec = t.localScale;
				endVec = Components(args["scale"] is Transform ? ((Transform)args["scale"]).localScale : args["scale"] is Vector3 ? (Vector3)args["scale"] : startVec);
				break;
			case "look":
				startVec = t.eulerAngles;
				endVec = LookEuler(t);
				break;
			case "value":
				fromValue = args["from"];
				toValue = args["to"];
				break;
			default:
				startVec = method == "position" ? t.localPosition : method == "rotation" ? t.localEulerAngles : t.localScale;
				endVec = Components(args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero);
				break;
		}
		if (method == "from" && type != "value")
		{
			var swap = startVec;
			startVec = endVec;
			endVec = swap;
			if (path != null)
			{
				Array.Reverse(path);
			}
		}
		Callback("onstart", null, false);
		if (!stopped && method == "from")
		{
			Apply(0f);
		}
	}

	Vector3 PointOf(object value, Vector3 current)
	{
		var target = value as Transform;
		if (target != null)
		{
			return isLocal && transform.parent != null ? transform.parent.InverseTransformPoint(target.position) : target.position;
		}
		return value is Vector3 ? (Vector3)value : current;
	}

	Vector3[] PathOf(object value, Vector3 current)
	{
		Vector3[] points = value as Vector3[];
		var transforms = value as Transform[];
		if (transforms != null)
		{
			points = Array.ConvertAll(transforms, p => p.position);
		}
		if (points == null || points.Length == 0)
		{
			return null;
		}
		// The tween first moves to the start of the path from where the object is.
		var full = new Vector3[points.Length + 1];
		// The movetopath key is never read, so the current point always comes first, while iTween
		// leaves it out when movetopath is false.
		full[0] = current;
		Array.Copy(points, 0, full, 1, points.Length);
		return full;
	}

	// The "x", "y" and "z" keys replace single components of the destination.
	Vector3 Components(Vector3 value)
	{
		if (args.Contains("x")) value.x = GetFloat("x", value.x);
		if (args.Contains("y")) value.y = GetFloat("y", value.y);
		if (args.Contains("z")) value.z = GetFloat("z", value.z);
		return value;
	}

	Vector3 LookEuler(Transform t)
	{
		object target = args["looktarget"];
		Vector3 point = target is Transform ? ((Transform)target).position : target is Vector3 ? (Vector3)target : t.position + t.forward;
		Vector3 direction = point - t.position;
		if (direction.sqrMagnitude < 1e-8f)
		{
			return startVec;
		}
		Vector3 euler = Quaternion.LookRotation(direction).eulerAngles;
		switch (args["axis"] as string)
		{
			case "x": return new Vector3(euler.x, startVec.y, startVec.z);
			case "y": return new Vector3(startVec.x, euler.y, startVec.z);
			case "z": return new Vector3(startVec.x, startVec.y, euler.z);
		}
		return euler;
	}

	void Apply(float percentage)
	{
		float p = reverse ? 1f - percentage : percentage;
		float e = Ease(easeType, p);
		Transform t = transform;
		object updateValue = null;
		bool hasValue = false;
		switch (type)
		{
			case "move":
				Vector3 position = path != null ? PathPoint(e) : Lerp(startVec, endVec, e);
				if (isLocal) t.localPosition = position; else t.position = position;
				if (path != null && orientToPath)
				{
					// The object looks 0.01 ahead along the path and turns at once, so the
					// lookahead and looktime keys that iTween reads are ignored here.
					Vector3 ahead = PathPoint(Math.Min(1f, e + 0.01f)) - position;
					if (ahead.sqrMagnitude > 1e-8f)
					{
						t.rotation = Quaternion.LookRotation(ahead);
					}
				}
				break;
			case "rotate":
				if (isLocal) t.localEulerAngles = LerpAngles(startVec, endVec, e); else t.eulerAngles = LerpAngles(startVec, endVec, e);
				break;
			case "scale":
				t.localScale = Lerp(startVec, endVec, e);
				break;
			case "look":
				t.eulerAngles = LerpAngles(startVec, endVec, e);
				break;
			case "value":
				updateValue = LerpValue(fromValue, toValue, e);
				hasValue = true;
				break;
			default:
				Vector3 offset;
				if (type == "punch")
				{
					offset = endVec * Punch(p);
				}
				else
				{
					float fade = 1f - p;
					offset = new Vector3(Shake(endVec.x) * fade, Shake(endVec.y) * fade, Shake(endVec.z) * fade);
				}
				if (method == "position") t.localPosition = startVec + offset;
				else if (method == "rotation") t.localEulerAngles = startVec + offset;
				else t.localScale = startVec + offset;
				break;
		}
		Callback("onupdate", updateValue, hasValue);
	}

	void Complete()
	{
		Dispose();
		Callback("oncomplete", null, false);
	}

	void Dispose()
	{
		stopped = true;
		isRunning = false;
		Destroy(this);
	}

	Vector3 PathPoint(float t)
	{
		int n = path.Length;
		if (n == 1)
		{
			return path[0];
		}
		// Catmull-Rom through the points, with one extrapolated control point at each end.
		Vector3 Control(int i)
		{
			if (i < 1) return path[0] + (path[0] - path[1]);
			if (i > n) return path[n - 1] + (path[n - 1] - path[n - 2]);
			return path[i - 1];
		}
		float u = Mathf.Clamp01(t) * (n - 1);
		int seg = Math.Min((int)Math.Floor(u), n - 2);
		float s = u - seg;
		Vector3 a = Control(seg), b = Control(seg + 1), c = Control(seg + 2), d = Control(seg + 3);
		return 0.5f * (2f * b + (c - a) * s + (2f * a - 5f * b + 4f * c - d) * (s * s) + (3f * b - a - 3f * c + d) * (s * s * s));
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	static float LerpAngle(float a, float b, float t)
	{
		float delta = ((b - a) % 360f + 540f) % 360f - 180f;
		return a + delta * t;
	}

	static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(LerpAngle(a.x, b.x, t), LerpAngle(a.y, b.y, t), LerpAngle(a.z, b.z, t));
	}

	static object LerpValue(object from, object to, float t)
	{
		if (from is Color && to is Color)
		{
			Color a = (Color)from, b = (Color)to;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		if (from is Vector3 && to is Vector3)
		{
			return Lerp((Vector3)from, (Vector3)to, t);
		}
		if (from is Vector2 && to is Vector2)
		{
			Vector2 a = (Vector2)from, b = (Vector2)to;
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
		// Color, Vector3 and Vector2 are the only structured pairs handled; anything else must
		// convert to float, while iTween's ValueTo also tweens Rect values.
		float fa = Convert.ToSingle(from), fb = Convert.ToSingle(to);
		return fa + (fb - fa) * t;
	}

	// Rises to the amount at once, then swings back and settles to zero.
	static float Punch(float t)
	{
		// iTween's punch is an exponentially damped sine, while this curve is two sine cycles
		// fading linearly; for example, t = 0.125 gives sin(π/2)·0.875 = 0.875.
		if (t <= 0f || t >= 1f)
		{
			return 0f;
		}
		return (float)(Math.Sin(t * Math.PI * 4.0) * (1.0 - t));
	}

	static float Shake(float amount)
	{
		return (float)((shakeRandom.NextDouble() * 2.0 - 1.0) * amount);
	}

	public static float Ease(EaseType ease, float t)
	{
		string name = ease.ToString();
		if (ease == EaseType.linear || ease == EaseType.punch)
		{
			return t;
		}
		if (ease == EaseType.spring)
		{
			// This differs from iTween's spring formula: 1 − (1−t)²·cos(2.5πt), so t = 0.5 gives 1
			// − 0.25·cos(1.25π) ≈ 1.18, an overshoot before settling at 1.
			return 1f - (1f - t) * (1f - t) * (float)Math.Cos(t * Math.PI * 2.5);
		}
		string family = name.StartsWith("easeInOut") ? name.Substring(9) : name.StartsWith("easeIn") ? name.Substring(6) : name.Substring(7);
		if (name.StartsWith("easeInOut"))
		{
			return t < 0.5f ? EaseIn(family, 2f * t) * 0.5f : 1f - EaseIn(family, 2f - 2f * t) * 0.5f;
		}
		if (name.StartsWith("easeIn"))
		{
			return EaseIn(family, t);
		}
		return 1f - EaseIn(family, 1f - t);
	}

	static float EaseIn(string family, float t)
	{
		switch (family)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Quint": return t * t * t * t * t;
			case "Sine": return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case "Expo": return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
			case "Circ": return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
			case "Back": return t * t * (2.70158f * t - 1.70158f);
			case "Elastic":
				if (t <= 0f || t >= 1f) return t;
				return -(float)(Math.Pow(2.0, 10.0 * (t - 1.0)) * Math.Sin((t - 1.075) * 2.0 * Math.PI / 0.3));
			case "Bounce": return 1f - BounceOut(1f - t);
		}
		return t;
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	float GetFloat(string key, float fallback)
	{
		object value = args[key];
		return value == null ? fallback : Convert.ToSingle(value);
	}

	bool GetBool(string key, bool fallback)
	{
		object value = args[key];
		return value is bool ? (bool)value : fallback;
	}

	T GetEnum<T>(string key, T fallback) where T : struct
	{
		object value = args[key];
		if (value is T)
		{
			return (T)value;
		}
		T parsed;
		return value is string && Enum.TryParse((string)value, true, out parsed) ? parsed : fallback;
	}

	// Calls the method named by args[key] on args[key + "target"] (or this object), with the tweened value or
	// args[key + "params"].
	void Callback(string key, object value, bool hasValue)
	{
		var methodName = args[key] as string;
		if (string.IsNullOrEmpty(methodName))
		{
			return;
		}
		var target = args[key + "target"] as GameObject;
		if (target == null)
		{
			target = gameObject;
		}
		SendByName(target, methodName, hasValue ? value : args[key + "params"]);
	}

	static void SendByName(GameObject target, string methodName, object param)
	{
		if (target == null)
		{
			return;
		}
		foreach (var component in target.GetComponents<MonoBehaviour>())
		{
			if (component == null)
			{
				continue;
			}
			MethodInfo found = null;
			for (Type type = component.GetType(); type != null && found == null; type = type.BaseType)
			{
				foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == methodName && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			if (found == null)
			{
				continue;
			}
			var parameters = found.GetParameters();
			object[] callArgs = null;
			if (parameters.Length == 1)
			{
				callArgs = new object[] { Fit(param, parameters[0].ParameterType) };
			}
			found.Invoke(component, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
		}
	}

	static object Fit(object value, Type type)
	{
		if (value == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (!type.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
		{
			return Convert.ChangeType(value, type);
		}
		return value;
	}
}
