// Stand-in for the Unity engine: the player loop. Not a Unity class: the Player and the tests step it.
// It runs the life cycle as Unity does (Awake, OnEnable, Start before the first Update, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Invoke, Destroy at the end of the frame, and scene loads through the
// builders that the Player registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction {}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction {}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitOn;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public static class Engine
	{
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string sceneToLoad;
		static bool endOfFrame;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float at, repeat;
		}

		public static int frameCount { get; private set; }
		public static bool quitRequested { get; set; }

		// The Player registers a builder for each scene that Application.LoadLevel may name.
		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		// Makes a prefab: an inactive template object; Instantiate and NGUITools.AddChild give active copies of it.
		public static GameObject Prefab(GameObject template)
		{
			template.SetActive(false);
			template.isPrefab = true;
			return template;
		}

		// Loads a scene now, as at the end of a frame: what is not kept is destroyed, then the scene is built.
		public static void LoadScene(string name)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			Application.loadedLevelName = name;
			Action builder;
			if (scenes.TryGetValue(name, out builder))
				builder();
			else
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder is registered for it");
		}

		internal static void RequestScene(string name) { sceneToLoad = name; }

		// The key goes down: Input.GetKeyDown reports it during the next frame.
		public static void PressKey(KeyCode key) { Input.down = key; }

		// One frame: Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys, then a requested scene load.
		public static void Step(float deltaTime)
		{
			frameCount++;
			// Time.deltaTime is the step the caller passes in, not a measured duration, unlike
			// Unity, which measures each frame's real time.
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.started && Live(b) && b.enabled)
				{
					b.started = true;
					object result = Call(b, "Start");
					if (result is IEnumerator)
						StartCoroutine(b, (IEnumerator)result);
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && Live(b) && b.enabled)
					Call(b, "Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.target.destroyed)
					invokes.Remove(inv);
				else if (Time.time >= inv.at && invokes.Contains(inv))
				{
					if (inv.repeat < 0)
						invokes.Remove(inv);
					else
						inv.at += Math.Max(inv.repeat, 0.0001f);
					Call(inv.target, inv.method);
				}
			}
			Resume(false);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && Live(b) && b.enabled)
					Call(b, "LateUpdate");
			endOfFrame = true;
			Resume(true);
			endOfFrame = false;
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
				if (Time.time >= d.Value)
				{
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			Input.down = null;
			if (sceneToLoad != null)
			{
				string name = sceneToLoad;
				sceneToLoad = null;
				LoadScene(name);
			}
		}

		// Destroys every object and forgets all state: a fresh player, for the next test.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			sceneToLoad = null;
			Input.down = null;
			quitRequested = false;
			Time.time = 0f;
			PlayerPrefs.Reload();
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == name && candidate.GetParameters().Length <= 1)
						{
							m = candidate;
							if (candidate.GetParameters().Length == 0)
								break;
						}
				methods[key] = m;
			}
			return m;
		}

		// Calls a message method by name, as Unity does: exceptions are logged, and the frame goes on.
		internal static object Call(MonoBehaviour target, string name, object arg = null)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Method(c.GetType(), name) != null)
				{
					received = true;
					Call((MonoBehaviour)c, name, arg);
				}
			return received;
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children)
					list.Add(child.gameObject);
			return list;
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken)
				return;
			b.awoken = true;
			behaviours.Add(b);
			Call(b, "Awake");
			if (b.enabled && Live(b))
				Call(b, "OnEnable");
		}

		// A change of activeInHierarchy under root: its active part wakes up (Awake, OnEnable) or goes to sleep (OnDisable).
		internal static void ActiveChanged(GameObject root, bool nowActive)
		{
			foreach (Component c in root.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || root.activeInHierarchy != nowActive)
					continue;
				if (nowActive && !b.awoken)
					Awaken(b);
				else if (b.awoken && b.enabled)
				{
					if (!nowActive)
						StopCoroutines(b);
					Call(b, nowActive ? "OnEnable" : "OnDisable");
				}
			}
			foreach (Transform child in root.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					ActiveChanged(child.gameObject, nowActive);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj)
				toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c != null)
				{
					Teardown(c);
					c.gameObject.components.Remove(c);
				}
				obj.destroyed = true;
				return;
			}
			List<GameObject> tree = Tree(go);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					Teardown(c);
			go.transform.parent = null;
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
				GameObject.all.Remove(g);
			}
		}

		static void Teardown(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed)
			{
				if (b.enabled && Live(b))
					Call(b, "OnDisable");
				Call(b, "OnDestroy");
				StopCoroutines(b);
				CancelInvoke(b, null);
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// Instantiate: copies the hierarchy and points the references inside it at the copies.
		internal static GameObject Clone(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneObject(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			if (source.activeSelf || source.isPrefab)
				root.SetActive(true);
			return root;
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActiveQuiet(false);
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
					map[c] = cc;
				}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject cg = CloneObject(child.gameObject, map);
				cg.SetActiveQuiet(child.gameObject.activeSelf);
				cg.transform.parent = ct;
			}
			return copy;
		}

		// Copies what Unity would serialize: public fields and [SerializeField] ones (every field of the stand-ins).
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool stub = t.Assembly == typeof(Engine).Assembly;
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (t == typeof(MonoBehaviour)))
						continue;
					if (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					// Unity serializes no plain class that isn't [Serializable]: the copy keeps its own new one
					Type ft = f.FieldType;
					if (!stub && (ft.IsInterface || ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !ft.IsArray
						&& !(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) && !ft.IsDefined(typeof(SerializableAttribute), false)))
						continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					list.Add(Remap(item, map));
				return list;
			}
			return value;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!Live(owner))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == owner)
				{
					co.done = true;
					coroutines.Remove(co);
				}
		}

		static void Advance(Coroutine co)
		{
			object current;
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					coroutines.Remove(co);
					return;
				}
				current = co.routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			if (current is IEnumerator)
				current = StartCoroutine(co.owner, (IEnumerator)current);
			co.waitOn = current;
			co.yieldFrame = frameCount;
			if (current is WaitForSeconds)
				co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
		}

		static void Resume(bool atEndOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || !coroutines.Contains(co))
					continue;
				object w = co.waitOn;
				bool ready;
				if (w is WaitForEndOfFrame)
					ready = atEndOfFrame && endOfFrame;
				else if (atEndOfFrame || co.yieldFrame >= frameCount)
					ready = false;
				else if (w is WaitForSeconds)
					ready = Time.time >= co.resumeAt;
				else if (w is WWW)
					ready = ((WWW)w).isDone;
				else if (w is Coroutine)
					ready = ((Coroutine)w).done;
				else
					ready = true;
				if (ready)
					Advance(co);
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}
	}
}
