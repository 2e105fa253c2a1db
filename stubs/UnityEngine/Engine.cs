// Stand-in for the Unity engine's player loop: object registry, Instantiate and Destroy, messages,
// coroutines and the frame, stepped by the host. Script errors are printed and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal object wait;
		internal float until;
		internal int readyFrame;
		internal bool done;
	}

	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		// While the host builds a scene, Awake waits until the whole scene is there.
		internal static bool loading;
		internal static int frame;
		static bool endOfFrame;
		internal static Action<string> output = Console.WriteLine;
		internal static Action beforeFrame;
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.prefab && !g.destroyed); }
		static IEnumerable<MonoBehaviour> Running() {
			foreach (GameObject g in Live().ToArray())
				if (g.activeSelf)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed && g.activeSelf) yield return (MonoBehaviour)c;
		}

		// ---- calls into scripts ----
		static MethodInfo[] Methods(Type t, string name) {
			string key = t.FullName + "." + name;
			MethodInfo[] m;
			if (!methods.TryGetValue(key, out m)) {
				List<MethodInfo> l = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					l.AddRange(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= 1));
				methods[key] = m = l.ToArray();
			}
			return m;
		}
		// Calls a script method with no argument or one; a method returning IEnumerator starts as a coroutine.
		internal static bool Call(Component c, string name, object arg, bool hasArg) {
			if (!(c is MonoBehaviour)) return false;
			MethodInfo[] ms = Methods(c.GetType(), name);
			MethodInfo mi = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms.FirstOrDefault();
			if (mi == null) return false;
			try {
				object[] args = mi.GetParameters().Length == 0 ? new object[0] : new object[] { arg };
				object r = mi.Invoke(c, args);
				if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
			} catch (Exception e) {
				Report(c, name, e);
			}
			return true;
		}
		internal static void Report(Component c, string where, Exception e) {
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			output(e.GetType().Name + ": " + e.Message + " (in " + c.GetType().Name + "." + where + " on " + c.go.name + ")");
		}
		internal static void Send(GameObject g, string name, object value, bool hasArg, SendMessageOptions options) {
			bool found = false;
			foreach (Component c in g.components.ToArray())
				found |= Call(c, name, value, hasArg);
			if (!found && options == SendMessageOptions.RequireReceiver)
				output("SendMessage " + name + " has no receiver!");
		}
		internal static void Message(GameObject g, string name, object arg) {
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed) Call(c, name, arg, arg != null);
		}

		// ---- life cycle ----
		internal static Component AddComponent(GameObject g, Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			if (!loading && !g.prefab && g.activeSelf) Awake(c);
			return c;
		}
		static void Awake(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null, false);
			if (b.enabled && !b.destroyed) Call(b, "OnEnable", null, false);
		}
		// Ends a scene build: the scene's active objects wake, the prefabs stay asleep.
		internal static void EndLoading() {
			loading = false;
			for (int i = 0; i < objects.Count; i++)
				if (!objects[i].prefab && objects[i].activeSelf && !objects[i].destroyed)
					foreach (Component c in objects[i].components.ToArray()) Awake(c);
		}
		internal static void MarkPrefab(GameObject g) {
			g.prefab = true;
			foreach (Transform t in g.tr) MarkPrefab(t.gameObject);
		}
		internal static void SetActive(GameObject g, bool value) {
			if (g.activeSelf == value) return;
			g.activeSelf = value;
			if (g.prefab || loading) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				if (value) { if (!b.awoken) Awake(b); else if (b.enabled) Call(b, "OnEnable", null, false); }
				else {
					if (b.enabled) Call(b, "OnDisable", null, false);
					StopCoroutines(b, null);
				}
			}
		}
		internal static void EnabledChanged(MonoBehaviour b) {
			if (b.go.prefab || !b.go.activeSelf || !b.awoken) return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable", null, false);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation) {
			GameObject src = original as GameObject ?? ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map.ToArray())
				if (p.Key is MonoBehaviour) CopyFields(p.Key, p.Value, map);
			if (position.HasValue) { copy.tr.position = position.Value; copy.tr.rotation = rotation; }
			if (!loading) WakeTree(copy);
			return map[original];
		}
		static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name);
			g.tag = src.tag; g.layer = src.layer; g.activeSelf = src.activeSelf;
			map[src] = g; map[src.tr] = g.tr;
			g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
			g.tr.SetParentRaw(parent);
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType(), true) : c.CloneTo(g);
				n.go = g;
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.tr) Clone(t.gameObject, g.tr, map);
			return g;
		}
		// Copies what Unity would serialize: public fields of plain, engine and script-object types,
		// pointing references inside the copied hierarchy at their copies.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			// Only public fields are copied, so private fields marked SerializeField, List<T>
			// fields and fields of serializable classes keep the values the new instance was
			// constructed with, while Unity's Instantiate copies those as well.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f.FieldType)) continue;
					object v = f.GetValue(from);
					if (v is Object && map.ContainsKey((Object)v)) v = map[(Object)v];
					else if (v is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())) {
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) {
							Object o = a.GetValue(i) as Object;
							if (!ReferenceEquals(o, null) && map.ContainsKey(o)) a.SetValue(map[o], i);
						}
						v = a;
					}
					// An array whose elements are not engine objects, such as int[] or Vector3[],
					// is given to the copy as the very same array instance, so the original and
					// the clone share it, while Unity gives the clone its own copy of the array.
					f.SetValue(to, v);
				}
		}
		static bool Serialized(Type t) {
			if (t.IsArray) return Serialized(t.GetElementType());
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false)));
		}
		static void WakeTree(GameObject g) {
			if (g.activeSelf) foreach (Component c in g.components.ToArray()) Awake(c);
			foreach (Transform t in g.tr) WakeTree(t.gameObject);
		}

		internal static void Destroy(Object o) {
			if (!ReferenceEquals(o, null) && !toDestroy.Contains(o)) toDestroy.Add(o);
		}
		static void FlushDestroy() {
			while (toDestroy.Count > 0) {
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject) Kill((GameObject)o);
				else if (o is Component) {
					Component c = (Component)o;
					KillComponent(c);
					c.go.components.Remove(c);
				}
				else o.destroyed = true;
			}
		}
		static void Kill(GameObject g) {
			foreach (Transform t in g.tr) Kill(t.gameObject);
			foreach (Component c in g.components.ToArray()) KillComponent(c);
			g.tr.SetParentRaw(null);
			g.destroyed = true;
			objects.Remove(g);
		}
		/// <summary>
		/// Destruction sends only OnDisable and stops the coroutines; Unity also sends OnDestroy to
		/// a script that has woken, which this stub never calls.
		/// </summary>
		static void KillComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !c.go.prefab) {
				if (b.enabled && c.go.activeSelf && b.awoken) Call(b, "OnDisable", null, false);
				StopCoroutines(b, null);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, string name, object arg, bool hasArg) {
			MethodInfo mi = Methods(owner.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0));
			if (mi == null) { output("Coroutine '" + name + "' couldn't be started!"); return null; }
			IEnumerator e;
			try { e = (IEnumerator)mi.Invoke(owner, hasArg ? new object[] { arg } : new object[0]); }
			catch (Exception ex) { Report(owner, name, ex); return null; }
			return StartCoroutine(owner, e, name);
		}
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name) {
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && (name == null || c.name == name)) { c.done = true; coroutines.Remove(c); }
		}
		static void Step(Coroutine c) {
			bool more = false;
			try { more = c.routine.MoveNext(); } catch (Exception e) { Report(c.owner, c.name ?? "coroutine", e); }
			if (!more) {
				// A coroutine waiting for this one goes on at once.
				c.done = true; coroutines.Remove(c);
				foreach (Coroutine p in coroutines.ToArray())
					if (p.wait == (object)c && !p.done) Step(p);
				return;
			}
			c.wait = c.routine.Current;
			c.readyFrame = endOfFrame ? frame + 1 : c.wait is WaitForEndOfFrame ? frame : frame + 1;
			if (c.wait is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)c.wait).seconds;
		}
		static void RunCoroutines(bool atEnd) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || frame < c.readyFrame || (c.wait is WaitForEndOfFrame) != atEnd) continue;
				if (c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
				if (c.wait is WaitForSeconds && Time.time < c.until) continue;
				if (c.wait is Coroutine && !((Coroutine)c.wait).done) continue;
				if (c.wait is WWW && !((WWW)c.wait).isDone) continue;
				Step(c);
			}
		}

		// ---- the frame ----
		internal static void Frame(float step) {
			frame++;
			// The clock moves by the host's fixed step scaled by timeScale, whatever real time has
			// passed, while Unity's deltaTime follows the real time between frames.
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			WWW.Complete();
			GL.NewFrame();
			if (beforeFrame != null) beforeFrame();
			foreach (MonoBehaviour b in Running())
				if (!b.started) { b.started = true; Call(b, "Start", null, false); }
			// No FixedUpdate message is sent anywhere in this loop, while Unity calls FixedUpdate
			// on its own fixed timestep, ahead of each physics step.
			Physics.Step();
			MouseEvents.Step();
			foreach (MonoBehaviour b in Running()) if (b.started) Call(b, "Update", null, false);
			RunCoroutines(false);
			foreach (MonoBehaviour b in Running()) if (b.started) Call(b, "LateUpdate", null, false);
			FlushDestroy();
			foreach (Camera cam in Camera.Enabled()) {
				Message(cam.go, "OnPreRender", null);
				Message(cam.go, "OnPostRender", null);
			}
			foreach (MonoBehaviour b in Running()) Call(b, "OnRenderObject", null, false);
			GUILayout.items.Clear();
			// OnGUI runs once a frame here, with the layout reset for each script, while Unity
			// calls OnGUI several times a frame, once for each GUI event such as layout, repaint
			// and every input event.
			foreach (MonoBehaviour b in Running()) { GUILayout.Reset(); Call(b, "OnGUI", null, false); }
			endOfFrame = true;
			RunCoroutines(true);
			endOfFrame = false;
			FlushDestroy();
			Input.EndFrame();
		}
		internal static void Quit() {
			foreach (MonoBehaviour b in Running()) Call(b, "OnApplicationQuit", null, false);
		}
	}
}
