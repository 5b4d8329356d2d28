using System;
using System.Collections.Generic;
using BRIMELIN;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>The cafe's data assets and resident objects as the scenes and asset files would hold them.</summary>
	public static class CafeData
	{
		public static T Asset<T>(string name) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			ImportableObjectBase named = asset as ImportableObjectBase;
			if (named != null)
			{
				named.localizedName = new LocalizedTextReference(null, "#" + name);
			}
			return asset;
		}

		public static L List<L, T>(params T[] items) where L : ImportableObjectList<T> where T : ImportableObjectBase
		{
			L list = Asset<L>(typeof(L).Name);
			list.list = new List<T>(items);
			return list;
		}

		/// <summary>Singleton components, built inactive so their fields are set before Awake.</summary>
		public static T Single<T>(Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			if (setup != null)
			{
				setup(c);
			}
			go.SetActive(true);
			return c;
		}

		/// <summary>The order evaluator with its evaluations, the first being the one for no evaluation.</summary>
		public static EvaluationList OrderEvaluations(params Evaluation[] evaluations)
		{
			EvaluationList list = List<EvaluationList, Evaluation>(evaluations);
			Single<OrderEvaluator>(e =>
			{
				Example.TitleScenes.Set(e, "orderEvaluationList", list);
				Example.TitleScenes.Set(e, "orderEvaluationNone", evaluations[0]);
			});
			return list;
		}

		/// <summary>The key bindings of the running game: these keyboard keys, no game-pad buttons.</summary>
		public static void KeyBindings(params KeyBind[] keys)
		{
			KeyBindList keyboard = ScriptableObject.CreateInstance<KeyBindList>();
			keyboard.list = keys;
			KeyBindList gamePad = ScriptableObject.CreateInstance<KeyBindList>();
			gamePad.keyList = ScriptableObject.CreateInstance<InputKeyList>();
			gamePad.list = Array.ConvertAll(keys, bind => new KeyBind { action = bind.action, key = "None" });
			Single<KeyBindConditionRepository>(r =>
			{
				Example.TitleScenes.Set(r, "gamePadKeybinds", new[] { gamePad });
				Example.TitleScenes.Set(r, "windowsKeyBindList", keyboard);
			});
			Single<InputKeyRepository>(r =>
			{
				Example.TitleScenes.Set(r, "mouseKeyList", ScriptableObject.CreateInstance<InputKeyList>());
				Example.TitleScenes.Set(r, "gamePadKeyList", ScriptableObject.CreateInstance<InputKeyList>());
			});
		}

		/// <summary>A child object carrying one component: a part of a screen.</summary>
		public static T Part<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent);
			return go.AddComponent<T>();
		}
	}
}
