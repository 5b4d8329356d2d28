/*
 * Drives the game's object pools, asset bundles, toon-shader and camera helpers and
 * development-build debug windows inside an in-process engine host, each test building its own
 * small scene in code. Build, Asset, Key, Click and StepWhile create components and assets and
 * advance frames and input. A test builds objects, calls EngineHost.Step so Awake, Start and
 * Update run, then asserts on fields, shader globals, the log or written files. Some tests change
 * process-wide state (Time.timeScale, Screen resolution, the current culture, static game fields)
 * and only some put it back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each fact builds its objects from nothing and drives frames itself through EngineHost.Step,
	/// so the number of steps between an action and its assertion is part of what a test checks.
	/// </summary>
	public class RenderingPoolsTests : EngineTest
	{
		// ---- the objects a scene or an asset would hold, built in code ----

		/// <summary>A component whose serialized fields are filled before it wakes up, as when a scene loads.</summary>
		static T Build<T>(Action<T> data, GameObject go = null) where T : Component
		{
			// Without a GameObject, one named after the component type is made; a passed one is
			// reused, which lets a test add the component next to others it set up first.
			go = go ?? new GameObject(typeof(T).Name);
			// Inactive, the object holds back Awake and OnEnable of the component added below
			// until data has run; added to an active object, Awake would run inside AddComponent
			// with the fields still at their defaults.
			go.SetActive(false);
			var c = go.AddComponent<T>();
			// data may be null, and then the component wakes with its defaults.
			data?.Invoke(c);
			// Turning the object on runs the deferred Awake and OnEnable; a GameObject passed in
			// ends active even if it arrived inactive, and one under an inactive parent still does
			// not wake.
			go.SetActive(true);
			return c;
		}

		static T Asset<T>(string name, Action<T> data = null) where T : ScriptableObject
		{
			// A ScriptableObject has no active flag, so unlike Build its own OnEnable has already
			// run inside CreateInstance before data fills it.
			var a = ScriptableObject.CreateInstance<T>();
			// The name is set before data runs; with data null only the name differs from a
			// default instance.
			a.name = name;
			data?.Invoke(a);
			return a;
		}

		/// <summary>The common scene's scene changer with the fade and the save thread it waits on.</summary>
		static SceneSequencer Sequencer()
		{
			// The sequencer's dependencies are spawned before it, so they already exist when it
			// starts.
			Spawn<TransitionFadeScreen>();
			Spawn<BackgroundWorkThread>();
			Spawn<GameSaveThread>();
			return Spawn<SceneSequencer>();
		}

		static SceneList Scenes(params string[] paths)
		{
			// The paths are kept in the order given; with none the list is empty.
			return Asset<SceneList>("Scenes", l => l.ScenePaths.AddRange(paths));
		}

		static void StepWhile(Func<bool> busy, int frames = 600)
		{
			// busy is checked before each frame, so a condition already false costs no frames; the
			// 600-frame budget bounds the wait instead of letting a stuck load hang the test.
			for (int i = 0; i < frames && busy(); i++)
			{
				EngineHost.Step();
				// The 1 ms sleep yields the test thread so work running on other threads can move
				// on between frames.
				System.Threading.Thread.Sleep(1);
			}
			// busy is read once more after the loop: if the budget ran out with work still
			// pending, the test fails here.
			Assert.False(busy());
		}

		// ---- pools ----

		[Fact]
		public void PooledObjectsAreDroppedWhenTheScenesTheyServedAreUnloaded()
		{
			// Each registered scene builds one marker object, so finding Grass or Counter shows
			// which scene is loaded.
			EngineHost.RegisterScene("Field", s => new GameObject("Grass"));
			EngineHost.RegisterScene("Cafe01", s => new GameObject("Counter"));
			EngineHost.LoadScene("Field");
			// The sequencer is spawned after Field is loaded, so the change below starts from
			// Field.
			var sequencer = Sequencer();
			var prefab = EngineHost.CreatePrefab("Spark");
			// Preload parks three inactive copies under a root named ObjectPool; the Step lets
			// them appear there before the count is read.
			ObjectPoolManager.Preload(prefab, 3);
			EngineHost.Step();
			var root = GameObject.Find("ObjectPool");
			Assert.Equal(3, root.transform.childCount);
			// Spawn hands out one of the three copies, active, at Vector3.one with no parent: one
			// in use, two idle.
			var spark = ObjectPoolManager.Spawn(prefab, Vector3.one, Quaternion.identity, null);
			Assert.True(spark.activeSelf);

			// The list's path ends in Cafe01, the name the scene was registered under above.
			sequencer.StartChangeScene(Scenes("Assets/BRIMELIN/Scenes/Cafe/Cafe01.unity"));
			// The single Step lets the change start before IsLoading is polled; if the flag were
			// still unset, StepWhile would return at once.
			EngineHost.Step();
			StepWhile(() => sequencer.IsLoading);

			Assert.NotNull(GameObject.Find("Counter"));
			// the idle ones are gone; the one in use stays with its user
			Assert.Single(root.transform);
			// Unity's overloaded != tells whether the object is destroyed; Assert.NotNull would
			// pass for a destroyed object, since its C# reference is still set. Of the three
			// copies, only one child is left under the root.
			Assert.True(spark != null);
			// Preloading after the scene change builds a fresh pool: the 1 survivor plus 2 new
			// copies gives 3 children.
			ObjectPoolManager.Preload(prefab, 2);
			Assert.Equal(3, root.transform.childCount);
			// given back after its pool was dropped, it goes too
			ObjectPoolManager.Despawn(spark);
			// Destroy takes effect at the end of the frame, so a Step is needed before == null can
			// report true.
			EngineHost.Step();
			Assert.True(spark == null);
			// ObjectPoolManager is used through static calls, so its state is not tied to this
			// test's objects; Destory is called last, after every assertion.
			ObjectPoolManager.Destory();
		}

		[Fact]
		public void ParticlePoolReusesAFinishedSystemAndGrowsWhileAllPlay()
		{
			var prefab = EngineHost.CreatePrefab("Splash");
			// The system is non-looping with a 1 second duration, so it stops on its own well
			// inside the 600 frames stepped below.
			var system = prefab.AddComponent<ParticleSystem>();
			var main = system.main;
			main.loop = false;
			main.duration = 1f;
			// Build fills particlePrefab before the pool wakes.
			var pool = Build<ParticleEffectPool>(p => Set(p, "particlePrefab", prefab));

			// Each play while every pooled system is still busy adds a child: two plays make two
			// systems.
			pool.PlayParticle(new Vector3(1, 0, 0));
			pool.PlayParticle(new Vector3(2, 0, 0), false);
			var systems = pool.GetComponentsInChildren<ParticleSystem>();
			Assert.Equal(2, systems.Length);
			Assert.All(systems, s => Assert.True(s.isPlaying));
			// GetComponentsInChildren follows child order, so systems[1] is the second one played;
			// the pool sits at the origin, so world and local position agree.
			Assert.Equal(new Vector3(2, 0, 0), systems[1].transform.position);

			// 600 frames is ten seconds at 60 frames a second, far past the 1 second duration, so
			// both systems have finished.
			EngineHost.Step(60 * 10);
			pool.PlayParticle(new Vector3(3, 0, 0));
			// With a finished system available the pool reuses it instead of growing: the count
			// stays 2, and the first child, systems[0], moves to (3,0,0) and plays again.
			Assert.Equal(2, pool.GetComponentsInChildren<ParticleSystem>().Length);
			Assert.Equal(new Vector3(3, 0, 0), systems[0].transform.localPosition);
			Assert.True(systems[0].isPlaying);
		}
	
		// ---- asset bundles ----

		/// <summary>Collects what the game logs (IntegrationTest reports through the log).</summary>
		sealed class LogReader : IDisposable
		{
			/// <summary>
			/// Every message whose type is not Error or Assert, so Log, Warning and Exception
			/// entries all land here.
			/// </summary>
			public readonly List<string> Messages = new List<string>();
			/// <summary>
			/// Only Error and Assert messages; an Exception is not counted as an error by OnLog.
			/// </summary>
			public readonly List<string> Errors = new List<string>();

			public LogReader()
			{
				// Messages logged before the reader exists are not collected, so it is made before
				// the objects under test are spawned.
				Application.logMessageReceived += this.OnLog;
			}

			/// <summary>
			/// Only the condition text is kept; the stack trace is dropped.
			/// </summary>
			void OnLog(string condition, string stackTrace, LogType type)
			{
				(type == LogType.Error || type == LogType.Assert ? this.Errors : this.Messages).Add(condition);
			}

			public void Dispose()
			{
				// Dispose is reached through using even when an assertion throws, so a later
				// test's log is not collected into these lists.
				Application.logMessageReceived -= this.OnLog;
			}
		}

		static void Bundle(string bundle, string asset, UnityEngine.Object content)
		{
			// The asset is registered under the path AssetBundleEntity.GetPath gives for the
			// bundle name, the same path a later AssetBundle.LoadFromFile uses; content may be
			// null, as for the scene bundle below.
			AssetBundle.Register(AssetBundleEntity.GetPath(bundle), asset, content);
		}

		[Fact]
		public void ProjectAssetBundleRepositoryTestPasses()
		{
			// the test bundles: spawners -> spawn params -> spawn prefabs
			var manifest = new AssetBundleManifest();
			// A bundle with no dependencies, holding the single-reference asset.
			manifest.AddBundle("test/singlereferencetest");
			// spawners depends on spawnparams and spawnprefabs, and spawnparams on spawnprefabs,
			// so loading a spawner needs the other two loaded as well.
			manifest.AddBundle("test/spawners", "test/spawnparams", "test/spawnprefabs");
			manifest.AddBundle("test/spawnparams", "test/spawnprefabs");
			manifest.AddBundle("test/spawnprefabs");
			// The manifest is itself served from a bundle named assetbundles under the asset name
			// AssetBundleManifest.
			Bundle("assetbundles", "AssetBundleManifest", manifest);
			Bundle("test/singlereferencetest", "assets/test/single.asset", ScriptableObject.CreateInstance<AssetBundleTestScriptableObjectA>());
			var cube = EngineHost.CreatePrefab("Cube");
			Bundle("test/spawnprefabs", "assets/test/cube.prefab", cube);
			var param = ScriptableObject.CreateInstance<AssetBundleTestSpawnParam>();
			// The param points at the cube and places it at (0,5,0); the assertions below check
			// that each cube ended there.
			param.prefab = cube;
			param.position = new Vector3(0, 5, 0);
			Bundle("test/spawnparams", "assets/test/param.asset", param);
			var spawner = EngineHost.CreatePrefab("Spawner");
			// The spawner prefab references the param, which references the cube, matching the
			// bundle chain in the manifest.
			spawner.AddComponent<AssetBundleTestSpawner>().spawnParam = param;
			Bundle("test/spawners", "assets/test/spawner.prefab", spawner);

			using (var log = new LogReader())
			{
				// The repository is spawned before the test component, and both after the
				// LogReader, so their messages are caught.
				var repository = Spawn<AssetBundleRepository>();
				Spawn<AssetBundleRepositoryTest>();
				// Up to 300 frames, five seconds at 60 a second, waiting for the success line; the
				// loop ends as soon as it appears.
				for (int i = 0; i < 60 * 5 && !log.Messages.Contains("IntegrationTest passed"); i++)
				{
					EngineHost.Step();
				}

				Assert.Contains("IntegrationTest passed", log.Messages);
				// Any Error or Assert message fails the test even when the success line appeared.
				Assert.Empty(log.Errors);
				// the spawner was put in the scene twice, and each made its cube
				Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<AssetBundleTestSpawner>().Length);
				// Instantiated copies carry the Clone suffix, which tells them apart from the cube
				// prefab itself.
				var cubes = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Cube(Clone)");
				Assert.Equal(2, cubes.Length);
				Assert.All(cubes, c => Assert.Equal(new Vector3(0, 5, 0), c.position));
				// A count of 0 means each reference taken on the spawners bundle during the run
				// was given back.
				Assert.Equal(0, repository.GetReferenceCount("test/spawners"));
			}
		}

		[Fact]
		public void ProjectAssetBundleSceneLoadTestLoadsTheScenesOfABundle()
		{
			EngineHost.RegisterScene("BundleScene", s => new GameObject("FromBundle"));
			// A scene bundle holds no object, so null content is registered under the scene's
			// path.
			Bundle("scenes/bundlescene", "Assets/Test/BundleScene.unity", null);
			var test = Spawn<AssetBundleSceneLoadTest>();
			// The bundle name is set after Spawn returns; the five frames stepped below give the
			// component time to load the bundle and its scene.
			test.assetBundleName = "scenes/bundlescene";

			EngineHost.Step(5);

			// The scene is found under its registered name, and its builder's marker object
			// exists.
			Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("BundleScene").isLoaded);
			// AssetBundle.LoadFromFile returns null for a bundle that is still loaded, so the
			// non-null load that follows shows the test component unloaded it.
			Assert.NotNull(GameObject.Find("FromBundle"));
			// the bundle was let go: it loads again
			Assert.NotNull(AssetBundle.LoadFromFile(AssetBundleEntity.GetPath("scenes/bundlescene")));
		}
	
		// ---- rendering helpers (values only, nothing drawn) ----

		static Camera MainCamera(Vector3 at)
		{
			var go = new GameObject("Main Camera");
			// The MainCamera tag is what Camera.main looks for, so code reading Camera.main finds
			// this camera.
			go.tag = "MainCamera";
			go.transform.position = at;
			return go.AddComponent<Camera>();
		}

		[Fact]
		public void RaldaVoResolverHandsTheToonParametersToTheShaders()
		{
			var param = ScriptableObject.CreateInstance<RaldaVo.GlobalShaderParams>();
			param.LightOffsetRate = 0.3f;
			param.HatchingNearRate = 0.9f;
			param.OutlineNearRate = 1.5f;
			var camera = MainCamera(Vector3.zero);
			// The camera is turned off while the resolver is added, so data and globalShaderParams
			// are set before it wakes, as Build does for a fresh object.
			camera.gameObject.SetActive(false);
			var resolver = camera.gameObject.AddComponent<RaldaVoResolver>();
			Set(resolver, "data", ScriptableObject.CreateInstance<RaldaVoResolverData>());
			Set(resolver, "globalShaderParams", param);
			// Waking the resolver pushes the parameters at once: the globals are read with no Step
			// in between.
			camera.gameObject.SetActive(true);

			Assert.NotNull(RaldaVo.GlobalShaderScript.GetInstance());
			Assert.Same(camera, RaldaVo.GlobalShaderScript.GetInstance().MyCam);
			// LightOffsetRate 0.3 reaches the shader global _LightOffset unchanged.
			Assert.Equal(0.3f, Shader.GetGlobalFloat("_LightOffset"));
			Assert.Equal(0.9f, Shader.GetGlobalFloat(RaldaVo.Constants.TBT_HATCHING_NEAR_RATE));
			Assert.Equal(1.5f, Shader.GetGlobalFloat(RaldaVo.Constants.TBT_OUTLINE_NEAR_RATE));
			// hatching on, outlines off in this build
			Assert.Equal(1f, Shader.GetGlobalFloat(RaldaVo.Constants.TBT_ENABLE_HATCHING));
			Assert.Equal(0f, Shader.GetGlobalFloat(RaldaVo.Constants.TBT_ENABLE_OUTLINE));

			// each time the camera renders: where it is, the screen size and the parameters as they are now
			camera.transform.position = new Vector3(1, 2, 3);
			// The asset is changed after the resolver woke; the render below shows it is read
			// again on each render, 0.3 becoming 0.7.
			param.LightOffsetRate = 0.7f;
			camera.Render();
			// The camera position is sent as a Vector4 with w set to 1.
			Assert.Equal(new Vector4(1, 2, 3, 1), Shader.GetGlobalVector(RaldaVo.Constants.TBT_CAMERA_POS));
			// The pixel size goes in x and y of TBT_SCREEN_WH, with z and w both 1.
			Assert.Equal(new Vector4(camera.pixelRect.width, camera.pixelRect.height, 1, 1), Shader.GetGlobalVector(RaldaVo.Constants.TBT_SCREEN_WH));
			Assert.Equal(0.7f, Shader.GetGlobalFloat("_LightOffset"));
		}

		[Fact]
		public void ToonModelGetsHatchingCoordinatesAndFadesOut()
		{
			// Hatching and animation keywords are on before the model's shader script wakes.
			var material = new Material(Shader.Find("RaldaVo/TBToon"));
			material.EnableKeyword("USE_HATCHING");
			material.EnableKeyword("HAS_ANIMATION");
			var mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) };
			mesh.normals = new[] { Vector3.up, Vector3.forward };
			var model = new GameObject("Player");
			model.AddComponent<MeshFilter>().sharedMesh = mesh;
			model.AddComponent<MeshRenderer>().sharedMaterial = material;
			var shader = model.AddComponent<RaldaVo.LocalShaderScript>();
			// resolverData is assigned after the component was added to an active object, so only
			// code running from the Step below on can see it.
			shader.resolverData = ScriptableObject.CreateInstance<RaldaVoResolverData>();
			EngineHost.Step();

			// uv3 holds each vertex's x and y: (1,2,3) gives (1,2) and (4,5,6) gives (4,5).
			Assert.Equal(new[] { new Vector2(1, 2), new Vector2(4, 5) }, mesh.uv3);
			// uv4 holds each normal's x and y: up (0,1,0) gives (0,1) and forward (0,0,1) gives
			// (0,0).
			Assert.Equal(new[] { new Vector2(0, 1), new Vector2(0, 0) }, mesh.uv4);
			// No fade until fadeAlpha is set.
			Assert.Equal(0f, material.GetFloat("_UseFade"));

			// the dragon ride fades the rider out
			shader.fadeAlpha = 0.4f;
			// Setting fadeAlpha applies to the material at once, with no Step: _UseFade 1,
			// _FadeAlpha 0.4, the keyword on and render queue 3000, Unity's transparent queue.
			Assert.Equal(1f, material.GetFloat("_UseFade"));
			Assert.Equal(0.4f, material.GetFloat("_FadeAlpha"));
			Assert.True(material.IsKeywordEnabled("USE_FADE"));
			Assert.Equal(3000, material.renderQueue);
			// A value above 1 is clamped to 1, which counts as no fade: the keyword goes off and
			// the queue returns to 2000, Unity's geometry queue.
			shader.fadeAlpha = 1.5f;
			Assert.Equal(1f, material.GetFloat("_FadeAlpha"));
			Assert.False(material.IsKeywordEnabled("USE_FADE"));
			Assert.Equal(2000, material.renderQueue);
		}

		[Fact]
		public void RoomShadowsAreCastOnlyNearTheCameraFloor()
		{
			// The scene's builder is empty; the room is built in code after loading.
			EngineHost.RegisterScene("Cafe01", s => { });
			EngineHost.LoadScene("Cafe01");
			Spawn<SceneSequencer>();
			// The camera stands at height 5, and each piece's casting is decided from its height
			// against it.
			MainCamera(new Vector3(0, 5, 0));
			var controller = Spawn<RoomShadowController>("RoomController");
			var room = new GameObject("Room");
			// Pieces are children of Room placed by world height; Room is at the origin.
			MeshRenderer Piece(string name, float y)
			{
				var go = new GameObject(name);
				go.transform.SetParent(room.transform);
				go.transform.position = new Vector3(0, y, 0);
				return go.AddComponent<MeshRenderer>();
			}
			var near = Piece("Table", 4.5f);
			var above = Piece("Upstairs", 8f);
			// A piece set to Off before the targets component exists stays Off below, even at the
			// camera's height.
			var noShadow = Piece("Rug", 5f);
			noShadow.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			var curtain = Piece("Curtain", 4.6f);
			// TwoSided is a mode the controller has to keep rather than turn into On.
			curtain.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
			// The targets component is added last, after every piece exists; two Steps let it and
			// the controller run.
			room.AddComponent<RoomShadowTargets>();
			EngineHost.Step(2);

			// With the camera at 5, the table at 4.5 casts and the piece at 8 does not.
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, near.shadowCastingMode);
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, above.shadowCastingMode);
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, noShadow.shadowCastingMode);

			// Moving the camera to 8.5 swaps them: the table at 4.5 stops, the piece at 8 casts.
			Camera.main.transform.position = new Vector3(0, 8.5f, 0);
			EngineHost.Step();
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, near.shadowCastingMode);
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, above.shadowCastingMode);

			// the next scenes start while the table casts none; back on its floor it casts again, the curtain two-sided
			SceneSequencer.Instance.OnStartedScenes();
			// OnStartedScenes ran while the table was Off; once the camera is back at 5 the table
			// casts On again and the curtain gets back TwoSided, its starting mode, not On.
			Camera.main.transform.position = new Vector3(0, 5, 0);
			EngineHost.Step();
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, near.shadowCastingMode);
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.TwoSided, curtain.shadowCastingMode);

			// After the controller is destroyed the table keeps On.
			UnityEngine.Object.Destroy(controller.gameObject);
			EngineHost.Step();
			Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, near.shadowCastingMode);
		}

		[Fact]
		public void TargetLayerCameraDrawsItsLayerOverTheMainCamera()
		{
			var main = MainCamera(new Vector3(1, 2, 3));
			// The layer name and depth are set before the component wakes, and the overlay camera
			// exists right after Build with no Step.
			var layer = Build<TargetLayerCamera>(c => { Set(c, "layerName", "MenuModel"); Set(c, "depth", 5); });

			// The test takes MenuModel to be layer 10, so its mask bit is 1 << 10, which is 1024.
			int bit = 1 << 10;
			// The overlay is a child named LayerCamera that draws only that layer at depth 5 and
			// clears depth only, so it draws over the main camera's picture.
			var overlay = layer.transform.Find("LayerCamera").GetComponent<Camera>();
			Assert.Equal(bit, overlay.cullingMask);
			Assert.Equal(5f, overlay.depth);
			Assert.Equal(CameraClearFlags.Depth, overlay.clearFlags);
			// The main camera stops drawing the layer.
			Assert.Equal(0, main.cullingMask & bit);

			main.transform.position = new Vector3(7, 8, 9);
			EngineHost.Step();
			// The overlay copies the main camera's position, read here after one Step.
			Assert.Equal(new Vector3(7, 8, 9), overlay.transform.position);

			UnityEngine.Object.Destroy(layer.gameObject);
			EngineHost.Step();
			// After the component is destroyed the bit is back in the main camera's mask.
			Assert.Equal(bit, main.cullingMask & bit);
		}

		[Fact]
		public void MaterialPropertyChangerPutsEachMaterialsTextureOnItsRenderers()
		{
			var wood = new Material(Shader.Find("Standard"));
			var stone = new Material(Shader.Find("Standard"));
			var woodTexture = new Texture2D(2, 2);
			var root = new GameObject("House");
			// The root stays inactive until the properties array is in place, so the changer wakes
			// with it filled.
			root.SetActive(false);
			MeshRenderer Piece(Material m)
			{
				// The hash code only gives each piece a distinct name.
				var go = new GameObject(m.GetHashCode().ToString());
				go.transform.SetParent(root.transform);
				var r = go.AddComponent<MeshRenderer>();
				r.sharedMaterial = m;
				return r;
			}
			var wall = Piece(wood);
			var floor = Piece(stone);
			var changer = root.AddComponent<MaterialPropertyChanger>();
			// Property is a private nested type, reached by reflection, and its fields are set
			// with Set like a component's.
			var propertyType = typeof(MaterialPropertyChanger).GetNestedType("Property", BindingFlags.NonPublic);
			// A one-entry array: only wood gets a texture, stone has none.
			var properties = Array.CreateInstance(propertyType, 1);
			var property = Activator.CreateInstance(propertyType);
			Set(property, "material", wood);
			Set(property, "texture", woodTexture);
			properties.SetValue(property, 0);
			Set(changer, "properties", properties);
			root.SetActive(true);

			var block = new MaterialPropertyBlock();
			// GetPropertyBlock replaces the block's content with the renderer's, so one block can
			// be reused for both reads.
			wall.GetPropertyBlock(block);
			// The wall uses wood, so its block carries woodTexture as _MainTex.
			Assert.Same(woodTexture, block.GetTexture("_MainTex"));
			floor.GetPropertyBlock(block);
			// The floor's material has no entry, so its block has no _MainTex.
			Assert.Null(block.GetTexture("_MainTex"));
		}

		[Fact]
		public void SpriteSwitcherFlipsItsPicturesEvenWhileTheGameIsPaused()
		{
			var sprites = new Sprite[3];
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i] = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
				// The names are what the loop compares.
				sprites[i].name = "Frame" + i;
			}
			var go = new GameObject("Loading");
			// The sprites and a 0.25 s switch time are filled before the switcher wakes on the
			// given object.
			var switcher = Build<SpriteSwitcher>(c => { Set(c, "sprites", sprites); Set(c, "switchTime", 0.25f); }, go);
			var seen = new List<string>();
			// With timeScale 0 scaled time stands still, so any switch seen below comes from
			// unscaled time.
			Time.timeScale = 0f;
			for (int i = 0; i < 60; i++)
			{
				EngineHost.Step();
				string name = switcher.GetComponent<Image>().sprite.name;
				// A name is recorded only when it differs from the last one, so the list holds the
				// order of switches, not one entry per frame.
				if (seen.Count == 0 || seen[seen.Count - 1] != name)
				{
					seen.Add(name);
				}
			}
			// a picture every quarter second of real time: 0, 1, 2 and round again
			Assert.Equal(new[] { "Frame0", "Frame1", "Frame2", "Frame0" }, seen);
		}

		[Fact]
		public void MultiResolutionAdjusterStretchesTheLetterboxToTheScreen()
		{
			// The screen is set to 1920 by 1440 here and put back to 1920 by 1080 at the end.
			Screen.SetResolution(1920, 1440, true);
			var go = new GameObject("Letterbox", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(1920, 100);
			// imageSize is the letterbox's design size, 1920 by 100, the same as its starting
			// sizeDelta.
			Build<MultiResolutionAdjuster>(c => Set(c, "imageSize", new Vector2(1920, 100)), go);
			// The 980 rows are 1080 - 100, so the 360 rows by which 1440 exceeds 1080 all go to
			// the letterbox: 100 + 360 = 460.
			EngineHost.Step();
			// 1440 high screen: the 980 picture rows stay, the letterbox takes the other 460
			Assert.Equal(460f, ((RectTransform)go.transform).sizeDelta.y, 3);
			Screen.SetResolution(1920, 1080, true);
		}
	
		// ---- developer tools (a development build; IMGUI draws nothing, its buttons are pressed by label) ----

		/// <summary>A development build with the debug window owner of the common scene.</summary>
		static IMGUIWindowOwner DevelopmentBuild()
		{
			// EngineHost.DebugBuild makes the code under test act as in a development build; once
			// set, it stays set for the rest of the test.
			EngineHost.DebugBuild = true;
			Spawn<SceneSequencer>();
			// The window owner is what F5 and VisibleWindows work through in the tests below.
			return Spawn<IMGUIWindowOwner>();
		}

		static void Key(KeyCode key)
		{
			// Press, Step, Release, Step: the key is down for one frame and up on the next, so a
			// handler checking for a key press sees it once.
			EngineInput.Press(key);
			EngineHost.Step();
			EngineInput.Release(key);
			EngineHost.Step();
		}

		static void Click(params string[] labels)
		{
			foreach (string label in labels)
			{
				// Each label is pressed in its own frame. Pressing the same label twice before one
				// Step reaches the next button with that label in draw order, which the inventory,
				// staff and character tests rely on.
				IMGUIHost.Click(label);
				EngineHost.Step();
			}
		}

		[Fact]
		public void GameTimerWindowAndKeysChangeHowFastTimeRuns()
		{
			var owner = DevelopmentBuild();
			var timer = Spawn<GameTimer>();
			// One Step lets the window owner and the timer wake; the windows start hidden.
			EngineHost.Step();
			Assert.False(owner.VisibleWindows);

			Key(KeyCode.F5);
			Assert.True(owner.VisibleWindows);
			Click(">>");
			// One >> press takes LocalTimeScale to 101.
			Assert.Equal(101f, timer.LocalTimeScale);
			Click("-", "-");
			// Each - takes off 1: 101 - 1 - 1 = 99.
			Assert.Equal(99f, timer.LocalTimeScale);
			Click("0.0");
			// 0.0 sets the scale outright, stopping local time.
			Assert.Equal(0f, timer.LocalTimeScale);

			Key(KeyCode.F3);
			// F3 and F2 change Time.timeScale, the engine's own scale, not the timer's
			// LocalTimeScale: F3 gives 2, F2 brings it back to 1.
			Assert.Equal(2f, Time.timeScale);
			Key(KeyCode.F2);
			Assert.Equal(1f, Time.timeScale);

			// F5 again leaves the last page: the windows close
			Key(KeyCode.F5);
			Assert.False(owner.VisibleWindows);
			// With the windows closed the 1.0 button is not drawn, so the press does nothing and
			// the scale stays 0.
			Click("1.0");
			Assert.Equal(0f, timer.LocalTimeScale);
		}

		[Fact]
		public void InventoryMonitorAddsAndTakesFoodOfTheChosenKind()
		{
			DevelopmentBuild();
			// Two foods, Apple at index 0 and Fish at 1, and a single added value.
			var foods = Asset<FoodstuffList>("Foods", l => l.list.AddRange(new[] { Asset<Foodstuff>("Apple"), Asset<Foodstuff>("Fish") }));
			var values = Asset<FoodstuffAddedValueList>("Values", l => l.list.Add(Asset<FoodstuffAddedValue>("Plain")));
			Build<FoodstuffRepository>(c => Set(c, "foodstuffList", foods));
			Build<FoodstuffAddedValueRepository>(c => Set(c, "addedValues", values));
			Spawn<FoodstuffConditionRepository>();
			// The inventory gets the same value list as its repository and monitor.
			var inventory = Build<ItemInventory>(c => Set(c, "foodstuffAddedValueList", values));
			Build<ItemInventoryMonitor>(c => Set(c, "addValueList", values));
			// One Step wakes the repositories and monitors before F5 opens the windows.
			EngineHost.Step();
			Key(KeyCode.F5);

			// the window has two ">" buttons, added value then food: the second press in a frame moves the food
			IMGUIHost.Click(">");
			// The two presses share a frame: the first hits the added-value arrow, the second
			// moves the food choice from Apple to Fish.
			IMGUIHost.Click(">");
			EngineHost.Step();
			// +10, +10, -1 on Fish: 0 + 10 + 10 - 1 = 19, while Apple stays at 0.
			Click("+10", "+10", "-1");
			var fish = inventory.FindFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods.list[1], values.list[0])), false);
			Assert.Equal(19, fish.Count);
			Assert.Equal(0, inventory.FindFoodstuff(new ItemDataFoodstuff(new ProducedFoodstuff(foods.list[0], values.list[0])), false).Count);
			// These presses leave the player list empty.
			Assert.Empty(inventory.PlayerFoodstuffList);

			// player switches the window to the player's list, where +1 adds one entry.
			Click("player", "+1");
			Assert.Single(inventory.PlayerFoodstuffList);
		}

		[Fact]
		public void BuildInformationShowsInADevelopmentBuildAndGoesInARelease()
		{
			// The cached instance is cleared first, so the asset registered next is the one
			// loaded.
			BuildInformation.instance = null;
			Resources.Register(BuildInformation.resourcePath, Asset<BuildInformation>("BuildInformation", b =>
			{
				b.date = "2026-12-18";
				b.buildNumber = "#42";
				b.branchName = "main";
				b.revision = "abc";
			}));
			// Builds a DebugPanel with a BuildInfo child holding the FPS counter and a Text turned
			// off; the drawer gets the Text before it wakes.
			Text Panel()
			{
				var panel = new GameObject("DebugPanel");
				var go = new GameObject("BuildInfo");
				go.transform.SetParent(panel.transform);
				go.AddComponent<CalculateFPS>();
				var text = go.AddComponent<Text>();
				text.enabled = false;
				Build<BuildInformationDrawer>(c => Set(c, "text", text), go);
				return text;
			}

			Panel();
			// Outside a development build the drawer removes the whole panel within one Step.
			EngineHost.Step();
			Assert.Null(GameObject.Find("DebugPanel"));

			EngineHost.DebugBuild = true;
			var shown = Panel();
			// After 30 frames the text is on, shows FPS and ends with four fields joined by single
			// spaces: date, build number, branch, revision.
			EngineHost.Step(30);
			Assert.True(shown.enabled);
			Assert.Contains("FPS", shown.text);
			Assert.EndsWith("2026-12-18 #42 main abc", shown.text);
			// F1 hides the text again.
			Key(KeyCode.F1);
			Assert.False(shown.enabled);
		}

		[Fact]
		public void NotesTimingMakerRecordsTheArrowKeysWhileTheMusicPlaysToCsv()
		{
			var music = new GameObject("Music").AddComponent<AudioSource>();
			// A one-minute mono clip: 44100 samples a second for 60 seconds.
			music.clip = AudioClip.Create("Song", 44100 * 60, 1, 44100, false);
			// A fresh name per run keeps this csv apart from any other.
			string name = "notes-" + System.Guid.NewGuid().ToString("N");
			var maker = Build<NotesTimingMaker>(c => { Set(c, "audioSource", music); Set(c, "fileName", name); });
			// This Up press comes before the music plays and is not recorded: the first line is
			// LeftArrow.
			Key(KeyCode.UpArrow);
			music.Play();
			// 30 frames of music, so the Left press below is stamped at about half a second.
			EngineHost.Step(30);
			Key(KeyCode.LeftArrow);
			EngineHost.Step(30);
			// Up and Down go down in the same frame and are written in that order, as the second
			// and third lines.
			EngineInput.Press(KeyCode.UpArrow);
			EngineInput.Press(KeyCode.DownArrow);
			EngineHost.Step();

			maker.WriteNotesTiming();
			// The file is written into Application.dataPath under the given name with a .csv
			// suffix.
			string file = System.IO.Path.Combine(Application.dataPath, name + ".csv");
			var lines = System.IO.File.ReadAllLines(file);
			// The file is deleted before the assertions, so a failing check does not leave it
			// behind.
			System.IO.File.Delete(file);
			Assert.Equal(3, lines.Length);
			// Each line is the KeyCode as an integer, a comma, then the time.
			Assert.StartsWith((int)KeyCode.LeftArrow + ",", lines[0]);
			Assert.StartsWith((int)KeyCode.UpArrow + ",", lines[1]);
			Assert.StartsWith((int)KeyCode.DownArrow + ",", lines[2]);
			float first = float.Parse(lines[0].Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
			float last = float.Parse(lines[2].Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
			Assert.InRange(first, 0.4f, 0.6f);
			// Between the Left press and the last two lie Key's two frames and 30 more, about 0.53
			// s at 60 frames a second.
			Assert.InRange(last - first, 0.45f, 0.6f);
		}

		[Fact]
		public void NotesTimingMakerWritesTheTimeWithAPointWhereTheCultureUsesAComma()
		{
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// A clone of the invariant culture with only the decimal separator turned into a
			// comma.
			var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			// CurrentCulture is put back in finally, even when an assertion fails.
			System.Globalization.CultureInfo.CurrentCulture = comma;
			try
			{
				var music = new GameObject("Music").AddComponent<AudioSource>();
				music.clip = AudioClip.Create("Song", 44100 * 60, 1, 44100, false);
				string name = "notes-" + System.Guid.NewGuid().ToString("N");
				var maker = Build<NotesTimingMaker>(c => { Set(c, "audioSource", music); Set(c, "fileName", name); });
				music.Play();
				EngineHost.Step(30);
				Key(KeyCode.LeftArrow);

				maker.WriteNotesTiming();
				string file = System.IO.Path.Combine(Application.dataPath, name + ".csv");
				var lines = System.IO.File.ReadAllLines(file);
				System.IO.File.Delete(file);
				Assert.Single(lines);
				string[] fields = lines[0].Split(',');
				// Two fields show the time has no comma in it; written with the comma culture, 0.5
				// would split into three.
				Assert.Equal(2, fields.Length);
				Assert.InRange(float.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture), 0.4f, 0.6f);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}
	
		[Fact]
		public void NavMeshMoverSendsItsAgentToTheTargetOnItsKey()
		{
			var target = new GameObject("Target");
			target.transform.position = new Vector3(4, 0, 3);
			// The target is filled before the mover wakes, and the agent is read off the same
			// object.
			var mover = Build<NavMeshMover>(c => Set(c, "target", target));
			var agent = mover.GetComponent<UnityEngine.AI.NavMeshAgent>();
			EngineHost.Step(5);
			// Nothing moves the agent until the key is pressed.
			Assert.False(agent.hasPath);

			Key(KeyCode.C);
			Assert.Equal(new Vector3(4, 0, 3), agent.destination);
			target.transform.position = new Vector3(-2, 0, 1);
			EngineHost.Step(5);
			// The destination is taken when C is pressed and not followed afterwards: moving the
			// target leaves it at (4,0,3) until the next C.
			Assert.Equal(new Vector3(4, 0, 3), agent.destination);
			Key(KeyCode.C);
			Assert.Equal(new Vector3(-2, 0, 1), agent.destination);
		}
	
		[Fact]
		public void CameraRigLockSwitchesTheRigOnF5InADevelopmentBuild()
		{
			var camera = new GameObject("CameraRig");
			var rig = camera.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>();
			camera.AddComponent<SwitchCameraRigLock>();
			// This first rig is made outside a development build.
			EngineHost.Step();
			Key(KeyCode.F5);
			// Outside a development build F5 leaves the rig on.
			Assert.True(rig.enabled);

			// The first rig and its lock stay in the scene; the assertions below look only at the
			// second.
			EngineHost.DebugBuild = true;
			var devCamera = new GameObject("DevCameraRig");
			var devRig = devCamera.AddComponent<UnityStandardAssets.Cameras.FreeLookCam>();
			devCamera.AddComponent<SwitchCameraRigLock>();
			EngineHost.Step();
			Key(KeyCode.F5);
			// In a development build each F5 turns the rig off, then on again.
			Assert.False(devRig.enabled);
			Key(KeyCode.F5);
			Assert.True(devRig.enabled);
		}

		[Fact]
		public void EmotionCharaTestPutsAModelOnEveryStand()
		{
			var model = EngineHost.CreatePrefab("Chara");
			model.transform.localScale = new Vector3(2, 2, 2);
			var stage = new GameObject("Stage");
			// The stage stays inactive until modelPrefab is set, so the test component wakes with
			// it.
			stage.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				var stand = new GameObject("Stand" + i);
				stand.transform.SetParent(stage.transform);
				// Stands at x = 0, 2, 4, all turned 90° about y.
				stand.transform.position = new Vector3(i * 2, 0, 0);
				stand.transform.eulerAngles = new Vector3(0, 90, 0);
			}
			Set(stage.AddComponent<EmotionCharaTest>(), "modelPrefab", model);
			stage.SetActive(true);

			for (int i = 0; i < 3; i++)
			{
				var chara = stage.transform.GetChild(i).Find("Chara(Clone)");
				Assert.NotNull(chara);
				Assert.Equal(new Vector3(i * 2, 0, 0), chara.position);
				Assert.Equal(90f, chara.eulerAngles.y, 3);
				// Each clone sits at its stand's position and yaw, and its local scale is one
				// although the prefab's is 2.
				Assert.Equal(Vector3.one, chara.localScale);
			}
		}

		[Fact]
		public void AchievementTestTogglesAnAchievementOnAndOffThroughSteam()
		{
			var service = Spawn<AchievementService>();
			Spawn<AchievementTest>();
			// Two frames let the service and the test window start before their buttons are
			// pressed.
			EngineHost.Step(2);

			// The first press of the HardWorker button unlocks it both in the service and on
			// Steam; the second press locks both again.
			Click("HardWorker");
			Assert.True(service.IsUnlocked(AchievementID.HardWorker));
			Steamworks.SteamUserStats.GetAchievement("HardWorker", out bool onSteam);
			Assert.True(onSteam);
			// Other achievements are left as they were.
			Assert.False(service.IsUnlocked(AchievementID.PopularShop));

			Click("HardWorker");
			Assert.False(service.IsUnlocked(AchievementID.HardWorker));
			Steamworks.SteamUserStats.GetAchievement("HardWorker", out onSteam);
			Assert.False(onSteam);
		}
	
		[Fact]
		public void DebugCommandsSetTheClockStopItAndBreedTheDragon()
		{
			Spawn<SceneSequencer>();
			var timer = Spawn<GameTimer>();
			var dragon = Spawn<DragonStatus>();
			EngineHost.Step();
			var flowchart = Spawn<Fungus.Flowchart>();
			var block = flowchart.AddBlock("Debug");
			// The four commands run in order in one block: reset the clock to the next 06:00, stop
			// time, breed the dragon, keep it from tiring.
			block.AddCommand<BRIMELIN.FungusIntegration.ResetGameTime>().targetHours = 6;
			block.AddCommand<BRIMELIN.FungusIntegration.ToggleStopGameTime>();
			block.AddCommand<BRIMELIN.FungusIntegration.DragonBred>();
			block.AddCommand<BRIMELIN.FungusIntegration.DragonNotTired>();

			flowchart.ExecuteBlock("Debug");
			// 60 frames give the block time to run its commands.
			EngineHost.Step(60);

			// 09:00 on day 0: the next 06:00 is the next morning, and the clock stands there
			Assert.Equal(new TimeSpan(1, 6, 0, 0), timer.GameTime);
			Assert.Equal(0f, timer.LocalTimeScale);
			Assert.Equal(dragon.GetHealthMax(), dragon.GetHealth());
			Assert.True(dragon.GetHealthMax() > 0);
			dragon.DecHealth(10);
			// DecHealth(10) leaves health at its maximum once the dragon is not tired.
			Assert.Equal(dragon.GetHealthMax(), dragon.GetHealth());

			// A second block toggles the clock back on; the same 60 frames then add 30 game
			// seconds, from 06:00:00 to 06:00:30.
			flowchart.AddBlock("Run").AddCommand<BRIMELIN.FungusIntegration.ToggleStopGameTime>();
			flowchart.ExecuteBlock("Run");
			EngineHost.Step(60);
			Assert.Equal(new TimeSpan(1, 6, 0, 30), timer.GameTime);
		}
	
		[Fact]
		public void StoryAutoPlayerOpensTheFirstStorySceneAndWalksTheStory()
		{
			// Registers a scene named after the story and returns a list with that story's path
			// under the story folder.
			SceneList Story(string name)
			{
				EngineHost.RegisterScene(name, scene => new GameObject(name + "Stage"));
				return Scenes("Assets/BRIMELIN/Scenes/Story/" + name + ".unity");
			}
			QuestTask Task(params SceneList[] scenes)
			{
				return Asset<QuestTask>("Task", t => t.scenes = new List<SceneList>(scenes));
			}
			var s1 = Story("Story1");
			var s2 = Story("Story2");
			var s3 = Story("Story3");
			var s4 = Story("Story4");
			// The main quest has an empty task between its first task and a two-scene task.
			var main = Asset<Quest>("Main", q => q.list.AddRange(new[] { Task(s1), Task(), Task(s2, s3) }));
			var side = Asset<Quest>("Side", q => q.list.Add(Task(s4)));
			// The start instantiator gets an empty bundle list.
			Build<GameStartPrefabInstantiator>(c => Set(c, "assetBundleNames", new List<string>()));
			Build<QuestRepository>(c => Set(c, "quests", new List<Quest> { main, side }));
			var sequencer = Sequencer();
			Spawn<GameTimer>();
			// The auto player is added by type name from the game's assembly through
			// AddComponent(Type).
			new GameObject("AutoPlayer").AddComponent(typeof(SceneSequencer).Assembly.GetType("BRIMELIN.StoryConversationAutoPlayer"));
			EngineHost.Step();
			// Waits until the load ends and the fade has finished.
			StepWhile(() => sequencer.IsLoading || !TransitionFadeScreen.Instance.finished);

			Assert.NotNull(GameObject.Find("Story1Stage"));
			Assert.True(ConversationSequencer.IsDebugAutoPlay);
			// what each story scene's starter asks for when its talk ends
			var next = new List<SceneList>();
			for (int i = 0; i < 4; i++)
			{
				next.Add(ConversationSequencer.DebugAutoPlayNextScene());
			}
			// The next scene walks the main quest's tasks in order, skipping the task with no
			// scenes, then the side quest, and after its last scene wraps round: s1, s2, s3, s4,
			// s1.
			Assert.Equal(new[] { s2, s3, s4, s1 }, next);
		}
	
		[Fact]
		public void DishTestShowsTheChosenCookableDishOnItsPlate()
		{
			// Each recipe gets a dish prefab and a plate whose prefab is named after it.
			Recipe Recipe(string name, bool cookable)
			{
				return Asset<Recipe>(name, r =>
				{
					r.importName = name;
					r.cookable = cookable;
					r.dishPrefab = EngineHost.CreatePrefab(name + "Dish");
					r.plate = Asset<Plate>(name + "Plate", p => p.platePrefab = EngineHost.CreatePrefab(name + "Plate"));
				});
			}
			// Secret is not cookable; Stew is first in the list and shown at start.
			var recipes = Asset<RecipeList>("Recipes", l => l.list.AddRange(new[] { Recipe("Stew", true), Recipe("Secret", false), Recipe("Salad", true) }));
			Build<RecipeRepository>(c => Set(c, "recipeList", recipes));
			Spawn<DishTestContorol>();
			EngineHost.Step();
			Assert.NotNull(GameObject.Find("StewDish(Clone)"));
			// The plate is placed at height 0.38.
			Assert.Equal(new Vector3(0, 0.38f, 0), GameObject.Find("StewPlate(Clone)").transform.position);

			// The label is the recipe's list index, 2 for Salad, in three digits, a line break and
			// the name; choosing it removes both clones of the previous dish.
			Click("002\nSalad");
			EngineHost.Step();
			Assert.Null(GameObject.Find("StewDish(Clone)"));
			Assert.Null(GameObject.Find("StewPlate(Clone)"));
			Assert.NotNull(GameObject.Find("SaladDish(Clone)"));
			Assert.NotNull(GameObject.Find("SaladPlate(Clone)"));
		}
	
		[Fact]
		public void StaffCafeAndGraphicsMonitorsChangeWhatTheirButtonsName()
		{
			DevelopmentBuild();
			Staff Worker(string name)
			{
				return Asset<Staff>(name, s =>
				{
					s.importName = name;
					// Levels 1, 2 and 3 need 0, 100 and 300 experience.
					s.level = Asset<StaffLevel>(name + "Level", l => l.list = new List<StaffStatusByLevel>
					{
						new StaffStatusByLevel { level = 1, requirementExperiences = 0 },
						new StaffStatusByLevel { level = 2, requirementExperiences = 100 },
						new StaffStatusByLevel { level = 3, requirementExperiences = 300 },
					});
				});
			}
			var staffs = Asset<StaffList>("Staffs", l => l.list.AddRange(new[] { Worker("Anna"), Worker("Ben") }));
			// staffs is assigned directly rather than through Set.
			var repository = Build<StaffConditionRepository>(r => r.staffs = staffs);
			var characters = Asset<CharacterList>("Characters", l => l.list.AddRange(new[] { Asset<Character>("Cid"), Asset<Character>("Dot") }));
			Build<CharacterRepository>(r => Set(r, "characterList", characters));
			var guests = Spawn<CharacterConditionRepository>();
			// 42 is the value the cafe button below hands to the guests.
			Spawn<CafeReputation>().AverageCustomerSatisfaction = 42f;
			var standards = Asset<StandardReputationList>("Standards", l => l.list.Add(new StandardReputation()));
			Build<CafeEvaluator>(e => Set(e, "standardReputationList", standards));
			var main = Asset<Quest>("Main", q => q.list.Add(Asset<QuestTask>("Task")));
			Build<QuestRepository>(c => Set(c, "quests", new List<Quest> { main }));
			Build<QuestConditionRepository>(c => Set(c, "questMain", main));
			Spawn<StaffConditionMonitor>();
			Spawn<CafeConditionMonitor>();
			Spawn<GraphicsOptionsMonitor>();
			EngineHost.Step();
			Key(KeyCode.F5);

			// staff page: pick Ben, a level up, then a level up and one point (the level's "+" comes first)
			var anna = repository.GetList()[0];
			var ben = repository.GetList()[1];
			// > moves the choice to the second staff member, and the level + sets its experience
			// to level 2's requirement, 100.
			Click(">", "+");
			Assert.Equal(100, ben.ExperiencePoint);
			IMGUIHost.Click("+");
			// Both + presses share one frame: the level + comes first and the point + second, so
			// experience becomes level 3's 300 plus 1, which is 301.
			IMGUIHost.Click("+");
			EngineHost.Step();
			Assert.Equal(301, ben.ExperiencePoint);
			// The staff member's name button, with its trailing space, takes it off cafe work, and
			// Trouble marks it in trouble; the first staff member is untouched.
			Click("Ben ", "Trouble");
			Assert.False(ben.EnableCafeWork);
			Assert.True(ben.InTrouble);
			Assert.Equal(0, anna.ExperiencePoint);
			Assert.True(anna.EnableCafeWork);
			// the cafe window hands the average satisfaction to every guest
			Click("全員の満足度へ反映");
			Assert.All(guests.GetList(), g => Assert.Equal(42f, g.Satisfaction));

			// graphics page
			Key(KeyCode.F5);
			// Window mode, forced anisotropic filtering, 8x anti-aliasing, the next resolution,
			// then apply: the width becomes 1600 and full screen turns off; the resolution is put
			// back after.
			Click("Window", "ForceEnable", "8", ">", "Applay");
			Assert.Equal(AnisotropicFiltering.ForceEnable, QualitySettings.anisotropicFiltering);
			Assert.Equal(8, QualitySettings.antiAliasing);
			Assert.Equal(1600, Screen.width);
			Assert.False(Screen.fullScreen);
			Screen.SetResolution(1920, 1080, true);
		}

		/// <summary>A character model whose event animation changer plays the given base clips.</summary>
		static EventSceneAnimationChanger Model(GameObject owner, params string[] clips)
		{
			var model = new GameObject("Model");
			model.transform.SetParent(owner.transform);
			// Each named clip is a looping 1 second clip.
			var animations = Array.ConvertAll(clips, c => new AnimationClip(c, 1f, true));
			// The controller holds two placeholder base clips; the clips to play come from the
			// animation list.
			model.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Npc",
				new AnimationClip("EventBaseClip0", 1f), new AnimationClip("EventBaseClip1", 1f));
			var changer = model.AddComponent<EventSceneAnimationChanger>();
			Set(changer, "animationList", Asset<AnimationList>("Animations", l => l.baseAnimations = animations));
			return changer;
		}

		[Fact]
		public void TestReactionSceneMakesEveryActorReactOnItsKey()
		{
			var manager = new GameObject("Reactors");
			// The manager stays inactive until every actor and component is in place.
			manager.SetActive(false);
			var dancer = new GameObject("Dancer");
			dancer.transform.SetParent(manager.transform);
			var dance = Model(dancer, "Ann@Idle01", "Ann@Dance", "Ann@Bow");
			dancer.AddComponent<TestReactionAnimation>();
			var guest = new GameObject("Guest");
			guest.transform.SetParent(manager.transform);
			guest.transform.position = new Vector3(0, 0, -5);
			var sit = Model(guest, "Bob@Idle01", "Bob@Sit", "Bob@Eat01", "Bob@Drink");
			var chair = new GameObject("Chair").transform;
			chair.position = new Vector3(3, 0, 0);
			chair.eulerAngles = new Vector3(0, 90, 0);
			// The chair offset asset uses medium (0.2, 0.5).
			Set(guest.AddComponent<ChairOffsetHelper>(), "chairOffset", Asset<ChairOffset>("Offset", o => o.medium = new Vector2(0.2f, 0.5f)));
			Set(guest.AddComponent<TestReactionSit>(), "sitAttachPoint", chair);
			manager.AddComponent<TestReactionManager>();
			manager.SetActive(true);
			EngineHost.Step();

			Key(KeyCode.R);
			// One R press: the dancer moves to its second clip and the guest sits.
			Assert.Equal("Ann@Dance", dance.CurrentBaseClipName);
			Assert.Equal("Bob@Sit", sit.CurrentBaseClipName);
			// With the chair turned 90° its forward is +x, so the offset's 0.2 lands on x, 3 + 0.2
			// = 3.2, and 0.5 gives the height; the guest also takes the chair's yaw.
			Assert.Equal(3.2f, guest.transform.position.x, 4);
			Assert.Equal(0.5f, guest.transform.position.y, 4);
			Assert.Equal(90f, guest.transform.eulerAngles.y, 3);

			var seen = new List<string>();
			for (int i = 0; i < 4; i++)
			{
				Key(KeyCode.R);
				seen.Add(sit.CurrentBaseClipName);
			}
			// no second eating clip: that step keeps the last one; after drinking the guest stands up where it was
			Assert.Equal(new[] { "Bob@Eat01", "Bob@Eat01", "Bob@Drink", "Bob@Idle01" }, seen);
			// Standing up returns the guest to (0,0,-5), where it stood before sitting.
			Assert.Equal(new Vector3(0, 0, -5), guest.transform.position);
			// the dancer went round its clips: Dance, Bow, Idle01, Dance, Bow
			Assert.Equal("Ann@Bow", dance.CurrentBaseClipName);
		}

		[Fact]
		public void FlyThroughLetsThePlayerFlyTheWayTheCameraLooks()
		{
			var owner = DevelopmentBuild();
			// The camera is pitched 30° and turned 90°, so its forward on the level is +x.
			MainCamera(Vector3.zero).transform.eulerAngles = new Vector3(30, 90, 0);
			var player = new GameObject("Player");
			var body = player.AddComponent<Rigidbody>();
			var collider = player.AddComponent<BoxCollider>();
			var agent = player.AddComponent<UnityEngine.AI.NavMeshAgent>();
			player.AddComponent<FlyThroughController>();
			EngineHost.Step();
			// Entry 0 is the fly-through's window.
			var window = owner.GetEntry(0);
			Assert.False(window.visible);

			// F turns flight on: the window shows, and collider, agent and gravity are all
			// switched off.
			Key(KeyCode.F);
			Assert.True(window.visible);
			Assert.False(collider.enabled);
			Assert.False(agent.enabled);
			Assert.False(body.useGravity);

			// X speeds up along the camera's level forward (+x); the stick's up and down lifts
			EngineInput.Press(KeyCode.X);
			EngineInput.SetAxis("MoveVertical", 1f);
			EngineHost.Step(60);
			EngineInput.Release(KeyCode.X);
			EngineInput.SetAxis("MoveVertical", 0f);
			EngineHost.Step();
			// After 60 frames the player is past x 1 with z still 0; the 30° pitch does not tip
			// the flight down, and height, between 4 and 6, comes from the stick.
			Assert.True(player.transform.position.x > 1f);
			Assert.Equal(0f, player.transform.position.z, 3);
			Assert.InRange(player.transform.position.y, 4f, 6f);
			Assert.Equal(90f, player.transform.eulerAngles.y, 0);

			// F again restores collider, agent and gravity.
			Key(KeyCode.F);
			Assert.False(window.visible);
			Assert.True(collider.enabled);
			Assert.True(agent.enabled);
			Assert.True(body.useGravity);
		}

		[Fact]
		public void AnimationViewerPlaysTheClipsPickedInItsWindows()
		{
			DevelopmentBuild();
			MainCamera(new Vector3(0, 1, -3));
			AnimationViewerCharacter Character(string name, Transform viewer, bool active)
			{
				var go = new GameObject(name);
				go.transform.SetParent(viewer);
				// Each character is built inactive so baseController and animationList are set
				// before it wakes, then given its wanted active state.
				go.SetActive(false);
				var character = go.AddComponent<AnimationViewerCharacter>();
				var controller = new RuntimeAnimatorController("Viewer", new AnimationClip("ViewerBase", 1f),
					new AnimationClip("ViewerFace00", 1f), new AnimationClip("ViewerFace01", 1f), new AnimationClip("ViewerEye00", 1f));
				// Layer 1 is Face, starting on ViewerFace00; layer 2 is Eye.
				controller.AddLayer("Face", 1f, "ViewerFace00");
				controller.AddLayer("Eye", 1f, "ViewerEye00");
				Set(character, "baseController", controller);
				Set(character, "animationList", Asset<AnimationList>(name + "Animations", l =>
				{
					l.baseAnimations = new[] { new AnimationClip(name + "@Idle", 2f, true), new AnimationClip(name + "@Walk", 1f, true) };
					l.faceAnimations = new[] { new AnimationClip("SmileOff", 1f), new AnimationClip("SmileOn", 1f) };
					l.eyeAnimations = new[] { new AnimationClip("Open", 1f) };
				}));
				go.SetActive(active);
				return character;
			}
			var viewer = new GameObject("Viewer");
			// The first character starts inactive and the second active; the controller is added
			// while the whole viewer is off.
			viewer.SetActive(false);
			var ann = Character("Ann", viewer.transform, false);
			var bob = Character("Bob", viewer.transform, true);
			viewer.AddComponent<AnimationViewerController>();
			viewer.SetActive(true);
			EngineHost.Step();
			Assert.False(ann.gameObject.activeSelf);

			// The walk button picks the second base clip, Face the face layer and SmileOn its
			// second clip: the override puts the walk clip in place of ViewerBase, and layer 1
			// plays ViewerFace01.
			Click("Bob@Walk", "Face", "SmileOn");
			var animator = bob.GetComponent<Animator>();
			Assert.Equal("Bob@Walk", ((AnimatorOverrideController)animator.runtimeAnimatorController)["ViewerBase"].name);
			Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName("ViewerFace01"));
			Assert.Equal(1, bob.GetLayerParam(AnimationViewerCharacter.Layer.Base).animationIndex);

			// the other character starts over from its first clips; the stick turns the stage
			Click("Ann");
			// Choosing the other character turns it on, turns the first off and puts the chosen
			// one back on its first base clip.
			Assert.True(ann.gameObject.activeSelf);
			Assert.False(bob.gameObject.activeSelf);
			Assert.Equal("Ann@Idle", ((AnimatorOverrideController)ann.GetComponent<Animator>().runtimeAnimatorController)["ViewerBase"].name);
			EngineInput.SetAxis("MoveHorizontal", -1f);
			EngineHost.Step(10);
			EngineInput.SetAxis("MoveHorizontal", 0f);
			// Ten frames of the stick at -1 turn the viewer to between 19° and 23° about y, about
			// 2° a frame, with a negative stick giving a positive angle.
			Assert.InRange(viewer.transform.eulerAngles.y, 19f, 23f);
		}

		[Fact]
		public void PlantModelGrowsStageByStageWithTheGameClock()
		{
			// No start bundles and empty food lists, just enough for the growth code to run.
			Build<GameStartPrefabInstantiator>(c => Set(c, "assetBundleNames", new List<string>()));
			Spawn<SceneSequencer>();
			var timer = Spawn<GameTimer>();
			Build<FoodstuffRepository>(c => Set(c, "foodstuffList", Asset<FoodstuffList>("Foods")));
			Build<FoodstuffAddedValueRepository>(c => Set(c, "addedValues", Asset<FoodstuffAddedValueList>("Values")));
			Spawn<FoodstuffConditionRepository>();
			var production = Asset<PlantProduction>("Production", p => p.counts = new int[0]);
			var plants = Build<FoodstuffSpawnConditionRepository>(r =>
			{
				Set(r, "plantProductionList", Asset<PlantProductionList>("Productions", l => l.list.Add(production)));
				// A crop takes 4 hours to grow, shown with three models.
				Set(r, "plantProduceHour", 4);
			});
			var field = new GameObject("Field");
			// The field stays inactive until the monitor's type and the model's fields are set.
			field.SetActive(false);
			Set(field.AddComponent<PlantGrowthMonitor>(), "type", PlantType.Crops);
			var models = new[] { EngineHost.CreatePrefab("Seed"), EngineHost.CreatePrefab("Sprout"), EngineHost.CreatePrefab("Crop") };
			var model = field.AddComponent<PlantGrowthModel>();
			Set(model, "monitor", field.GetComponent<PlantGrowthMonitor>());
			Set(model, "modelParent", field.transform);
			Set(model, "models", models);
			field.SetActive(true);

			// the first pick-up of a crop sets the field growing: 4 hours over three models
			timer.ResetGameTime(1, 8, 0, 0);
			plants.CheckHarvestable(PlantType.Crops);
			var seen = new List<string>();
			foreach (int hour in new[] { 9, 10, 11, 13 })
			{
				timer.ResetGameTime(1, hour, 0, 0);
				// Two frames let the monitor and model catch up with the new clock.
				EngineHost.Step(2);
				Assert.Equal(1, field.transform.childCount);
				seen.Add(field.transform.GetChild(0).name);
			}
			// 1 hour in shows the seed, 2 and 3 hours the sprout, 5 hours the crop; each reading
			// finds one child, the old model replaced.
			Assert.Equal(new[] { "Seed(Clone)", "Sprout(Clone)", "Sprout(Clone)", "Crop(Clone)" }, seen);
		}

		[Fact]
		public void CharacterMonitorFixesTheSeatAndRegradesTheGuestsLastOrder()
		{
			DevelopmentBuild();
			Spawn<GameTimer>();
			Character Guest(string name)
			{
				// Every guest shares a Regular customer type asset.
				return Asset<Character>(name, c => c.customerType = Asset<CustomerType>("Regular"));
			}
			var cid = Guest("Cid");
			var dot = Guest("Dot");
			Build<CharacterRepository>(r => Set(r, "characterList", Asset<CharacterList>("Characters", l => l.list.AddRange(new[] { cid, dot }))));
			Spawn<CharacterConditionRepository>();
			var grades = new[] { Asset<Evaluation>("Bad"), Asset<Evaluation>("Good"), Asset<Evaluation>("Great") };
			Build<OrderEvaluator>(e => Set(e, "orderEvaluationList", Asset<EvaluationList>("Grades", l => l.list.AddRange(grades))));
			// The order belongs to the second guest, graded Good at 09:30 on day 0.
			var order = new Order { customer = dot, evaluation = grades[1], evaluateTime = new GameTime(new TimeSpan(0, 9, 30, 0)) };
			Spawn<OrderHistory>().Add(order);
			// The seat group is named CustomerSeat and holds two points.
			var seats = Asset<NpcNavigationGroup>("CustomerSeat");
			seats.Add(Asset<NpcNavigationPoint>("Seat1"));
			seats.Add(Asset<NpcNavigationPoint>("Seat2"));
			Build<CharacterConditionMonitor>(m => m.customerSeatGroup = seats);
			EngineHost.Step();
			Key(KeyCode.F5);

			// the window's ">" buttons: guest, then seat (while fixed), then the last order's grade
			Click(">", "席固定");
			Assert.True(CharacterConditionMonitor.EnableDebugFixedCustomerSeat);
			Assert.Same(seats.GetList()[0], CharacterConditionMonitor.FixedCustomerSeatPoint);
			IMGUIHost.Click(">");
			// Two presses in one frame reach the guest arrow and then the seat arrow, moving to
			// the second seat while the grade stays Good.
			IMGUIHost.Click(">");
			EngineHost.Step();
			Assert.Same(seats.GetList()[1], CharacterConditionMonitor.FixedCustomerSeatPoint);
			Assert.Same(grades[1], order.evaluation);
			// Three presses in one frame reach the third arrow, the grade's, which moves Good to
			// Great.
			for (int i = 0; i < 3; i++)
			{
				IMGUIHost.Click(">");
			}
			EngineHost.Step();
			Assert.Same(grades[2], order.evaluation);

			// The same label turns the seat flag off again.
			Click("席固定");
			Assert.False(CharacterConditionMonitor.EnableDebugFixedCustomerSeat);
		}

		[Fact]
		public void QuestMonitorStepsTheStoryProgressTaskByTask()
		{
			DevelopmentBuild();
			Spawn<CafeReputation>();
			var executer = Spawn<QuestExecuter>();
			var main = Asset<Quest>("Main");
			foreach (int progress in new[] { 100, 200, 300 })
			{
				// Three tasks whose progress marks are 100, 200 and 300, with the condition
				// starting at 100.
				main.list.Add(Asset<QuestTask>("Task" + progress, t => t.progress = progress));
			}
			Build<QuestRepository>(c => Set(c, "quests", new List<Quest> { main }));
			var quests = Build<QuestConditionRepository>(c => Set(c, "questMain", main));
			quests.QuestMainCondition.progress = 100;
			Build<QuestConditionMonitor>(c => Set(c, "targetQuest", main));
			// the clock's window comes after the monitor's (its "<<", ">>", "-", "+" would take the presses first)
			Spawn<GameTimer>();
			EngineHost.Step();
			Key(KeyCode.F5);

			var seen = new List<int>();
			// >> jumps to the next task's mark, 200; + adds 1, giving 201; << goes back to the
			// mark at or below, 200; - takes off 1, giving 199.
			foreach (string button in new[] { ">>", "+", "<<", "-" })
			{
				Click(button);
				seen.Add(quests.QuestMainCondition.progress);
			}
			Assert.Equal(new[] { 200, 201, 200, 199 }, seen);

			bool enabled = executer.EnableStartStoryConversation;
			// Enable flips the executer's flag, whatever it started as.
			Click("Enable");
			Assert.Equal(!enabled, executer.EnableStartStoryConversation);
		}
	}
}
