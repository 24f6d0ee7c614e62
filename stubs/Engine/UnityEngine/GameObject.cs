// Stand-in for Unity's GameObject and SceneManager: components, activation (Awake on first activation), Find, and the scene registry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every created GameObject that is not destroyed, in creation order (the scene).
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;

		public GameObject() : this("New Game Object") { }

		// Like Unity, listing typeof(RectTransform) among the components gives the object a RectTransform.
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(new Transform());
			s_all.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { Transform p = transform.m_parent; return m_activeSelf && !m_destroyed && ((object)p == null || p.gameObject.activeInHierarchy); }
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (c is T && !c.m_destroyed) return (T)(object)c;
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t))
			{
				if (t == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
				return transform;
			}
			// What Unity's RequireComponent would add: UI elements live on a RectTransform, a TextMesh needs a MeshRenderer.
			if (t.Namespace == "UnityEngine.UI") AddComponent(typeof(RectTransform));
			if (t == typeof(TextMesh) && GetComponent<MeshRenderer>() == null) AddComponent(typeof(MeshRenderer));
			Component c = Attach((Component)Activator.CreateInstance(t, true));
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && activeInHierarchy) mb.Wake();
			return c;
		}

		internal Component Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) MonoBehaviour.s_all.Add(mb);
			return c;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			HierarchyChanged(was);
		}

		// Called after anything that may change activeInHierarchy (SetActive, reparenting).
		internal void HierarchyChanged(bool wasActive)
		{
			bool now = activeInHierarchy;
			if (now && !wasActive) WakeTree();
			else if (!now && wasActive) SleepTree();
		}

		// Awake, once, on every behaviour in the tree that is active in the hierarchy.
		internal void WakeTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed && activeInHierarchy) mb.Wake();
			}
			foreach (Transform child in transform.m_children.ToArray()) child.gameObject.WakeTree();
		}

		// Deactivation stops the coroutines of the tree's behaviours, as in Unity.
		void SleepTree()
		{
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) mb.StopAllCoroutines();
			}
			foreach (Transform child in transform.m_children.ToArray()) child.gameObject.SleepTree();
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			Transform t = transform;
			if ((object)t.m_parent != null) t.m_parent.m_children.Remove(t);
			t.m_parent = null;
			foreach (Transform child in t.m_children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in m_components)
			{
				c.m_destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) { mb.StopAllCoroutines(); if (mb.m_awoken) mb.SendMessage("OnDestroy"); }
			}
			m_destroyed = true;
			s_all.Remove(this);
		}

		// The first active object with that name.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_all) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// The one scene: every GameObject not destroyed.
	public struct Scene
	{
		// The parentless objects, active or not, in creation order.
		public GameObject[] GetRootGameObjects() { return GameObject.s_all.FindAll(go => (object)go.transform.m_parent == null).ToArray(); }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
