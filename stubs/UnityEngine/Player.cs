// The stand-in's own player loop (no Unity counterpart) for the host and tests: frames, scenes, input and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		internal static readonly List<string> screenshots = new List<string>();
		static AsyncOperation loading;
		static string loadingName;
		static int loadingFrames;
		static float fixedTime;
		static bool quitRequested;
		internal static bool deferActivation;
		internal static bool inEndOfFrame;
		const float FixedDeltaTime = 0.02f;

		// Exceptions thrown by scripts; like Unity, they are logged and the frame goes on.
		public static readonly List<Exception> Errors = new List<Exception>();

		public static bool QuitRequested
		{
			get { return quitRequested; }
		}

		public static void RegisterScene(string name, Action builder)
		{
			scenes[name] = builder;
		}

		public static void SetPlatform(RuntimePlatform platform)
		{
			Application.m_platform = platform;
		}

		public static void SetPersistentDataPath(string path)
		{
			Application.m_persistentDataPath = path;
		}

		public static void PressKey(KeyCode key)
		{
			Input.queued.Add(key);
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.axes[axisName] = value;
		}

		public static GameObject[] AllObjects()
		{
			return objects.ToArray();
		}

		public static GameObject[] Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in objects)
			{
				if (go.transform.parent == null)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		// Builds a registered scene at once: non-DontDestroyOnLoad roots go, then the builder runs and Awake follows it.
		public static void LoadScene(string name)
		{
			Action builder;
			if (!scenes.TryGetValue(name, out builder))
			{
				throw new ArgumentException("Level '" + name + "' is not registered.");
			}
			foreach (GameObject root in Roots())
			{
				if (!root.m_dontDestroyOnLoad)
				{
					root.DestroyNow();
				}
			}
			deferActivation = true;
			try
			{
				builder();
			}
			finally
			{
				deferActivation = false;
			}
			foreach (GameObject root in Roots())
			{
				root.RefreshState();
			}
		}

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			loading = new AsyncOperation();
			loadingName = name;
			loadingFrames = 0;
			return loading;
		}

		// One frame: Start, FixedUpdate, Update, coroutines, LateUpdate, destroys, cameras (each renders between OnPreCull and OnPostRender), OnGUI, end of frame.
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			AdvanceLoading();
			RunStarts();
			fixedTime += Time.deltaTime;
			// At most ten FixedUpdate calls run in one frame, and any time left over stays in
			// fixedTime for later frames. Unity instead cuts the frame's time to
			// Time.maximumDeltaTime, so that surplus is dropped there. The 0.02 step here is also
			// fixed, while Unity's Time.fixedDeltaTime can be set.
			for (int i = 0; fixedTime >= FixedDeltaTime && i < 10; i++)
			{
				fixedTime -= FixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Ready())
				{
					c.Advance();
				}
			}
			Broadcast("LateUpdate");
			ProcessDestroys();
			// Cameras render in the order their objects were registered. Unity orders them by
			// Camera.depth.
			foreach (GameObject go in Cameras())
			{
				SendAll(go, "OnPreCull");
				go.GetComponent<Camera>().RecordRender();
				SendAll(go, "OnPostRender");
			}
			GUI.BeginFrame();
			Broadcast("OnGUI");
			foreach (string path in screenshots.ToArray())
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// The PNG is encoded from a newly made texture of the screen's size, not from the
				// rendered frame as Unity's screenshot capture is, so only the image's dimensions
				// reflect the game.
				File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG());
			}
			screenshots.Clear();
			inEndOfFrame = true;
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.ReadyAtEndOfFrame())
				{
					c.ResumeAtEndOfFrame();
				}
			}
			inEndOfFrame = false;
			ProcessDestroys();
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done; });
		}

		public static void Reset()
		{
			foreach (GameObject root in Roots())
			{
				root.DestroyNow();
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroys.Clear();
			scenes.Clear();
			Resources.prefabs.Clear();
			screenshots.Clear();
			Errors.Clear();
			loading = null;
			fixedTime = 0f;
			quitRequested = false;
			deferActivation = false;
			Application.m_platform = RuntimePlatform.LinuxPlayer;
			Time.Reset();
			Input.Reset();
		}

		static void AdvanceLoading()
		{
			if (loading == null)
			{
				return;
			}
			loadingFrames++;
			if (loadingFrames < 3)
			{
				return;
			}
			AsyncOperation op = loading;
			loading = null;
			LoadScene(loadingName);
			op.m_isDone = true;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.m_started && mb.m_live && Object.IsAlive(mb))
					{
						mb.m_started = true;
						any = true;
						Send(mb, "Start");
					}
				}
				if (!any)
				{
					return;
				}
			}
		}

		static void Broadcast(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.m_started && mb.m_live && Object.IsAlive(mb))
				{
					Send(mb, method);
				}
			}
		}

		static void SendAll(GameObject go, string method)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_live && Object.IsAlive(mb))
				{
					Send(mb, method);
				}
			}
		}

		static List<GameObject> Cameras()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects.ToArray())
			{
				Camera cam = go.GetComponent<Camera>();
				if (cam != null && cam.enabled && go.activeInHierarchy)
				{
					list.Add(go);
				}
			}
			return list;
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> pair in destroys.ToArray())
			{
				if (Time.time >= pair.Value)
				{
					destroys.Remove(pair);
					Object.DestroyImmediate(pair.Key);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void Quit()
		{
			if (quitRequested)
			{
				return;
			}
			quitRequested = true;
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (Object.IsAlive(mb) && mb.m_live)
				{
					Send(mb, "OnApplicationQuit");
				}
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			objects.Remove(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			behaviours.Add(mb);
		}

		internal static void Unregister(MonoBehaviour mb)
		{
			behaviours.Remove(mb);
		}

		internal static void AddRoutine(Coroutine c)
		{
			coroutines.Add(c);
		}

		// Calls a parameterless script message if the script's type declares it; a coroutine result is started.
		internal static void Send(MonoBehaviour mb, string method)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), method))
			{
				if (m.GetParameters().Length == 0)
				{
					IEnumerator routine = Call(mb, m, null) as IEnumerator;
					if (routine != null && Object.IsAlive(mb))
					{
						mb.StartCoroutine(routine);
					}
					return;
				}
			}
		}

		// The method a message with this argument reaches: one taking the argument, else one taking none.
		internal static MethodInfo FindMessage(Type type, string method, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, method))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (value == null)
					{
						return m;
					}
					if (none == null)
					{
						none = m;
					}
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
				{
					if (value != null)
					{
						return m;
					}
					if (none == null)
					{
						none = m;
					}
				}
			}
			return none;
		}

		static MethodInfo[] Methods(Type type, string method)
		{
			string key = type.AssemblyQualifiedName + ":" + method;
			MethodInfo[] found;
			if (!methods.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == method && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(delegate(MethodInfo o) { return o.GetBaseDefinition() == m.GetBaseDefinition(); }))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				methods[key] = found;
			}
			return found;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.WriteLine(e.ToString());
		}
	}
}
