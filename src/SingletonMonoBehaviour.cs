/*
 * Gives each component type T one instance that survives scene loads, and the static field is
 * separate for every closed T. Instance finds a scene object lazily if none is cached yet. Awake
 * keeps the first instance and destroys the GameObject of any later duplicate.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
	/// <summary>
	/// SingletonMonoBehaviour<T>
	/// ex, class Foo : SingletonMonoBehaviour<Foo>{}
	/// instance 経由でいつでもアクセス可能なSingleton
	/// 明示的にアクセスするかObjectが生成されるかで実体化後DontDestroyOnLoad化されます
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour 
		where T : MonoBehaviour
		{
			protected static T instance;

			/// <summary>
			/// Instance Property
			/// instance 経由でいつでもアクセス可能なSingleton
			/// </summary>
			public static T Instance
			{
				get
				{
					// The lookup is lazy, so Instance works even when read before the object's
					// Awake. That Awake then finds itself already cached and carries on.
					if (instance == null)
					{
						instance = FindObjectOfType<T>();
					}

					return instance;
				}
			}

			[Obsolete("Use 'IsNullInstance' or 'Instance' instead")]
			public static T CheckInstance
			{
				get
				{
					if (instance == null)
					{
						instance = FindObjectOfType<T>();
					}
					return instance;
				}
			}

			/// <summary>
			/// Only reports the cached field and, unlike Instance, never searches the scene.
			/// </summary>
			public static bool IsNullInstance
			{
				get
				{
					return instance == null;
				}
			}

			/// <summary>
			/// 明示的な実行が無ければ Start より前に実行されます。
			// / そこではDestroy可能なので、その場合は破棄されます。
			/// </summary>
			protected virtual void Awake() {
				// 他のGameObjectにアタッチされているか調べる
				// アタッチされている場合は破棄する。
				if (instance != null)
				{
					var comp = this as T;
					if (instance != comp)
					{
						// The whole GameObject is destroyed, so any other components on the
						// duplicate's object go with it.
						Destroy(gameObject);
						return;
					}
				}

				instance = this as T;
				DontDestroyOnLoad (gameObject);
			}
		}
}
