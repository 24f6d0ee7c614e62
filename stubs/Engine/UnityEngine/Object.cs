// Stand-in for Unity's Object and Component: names, Unity-style null for destroyed objects, Instantiate (deep copy), deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		string m_name = string.Empty;

		// A component's name is its GameObject's name, as in Unity.
		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.m_gameObject != null ? c.m_gameObject.name : m_name; }
			set { Component c = this as Component; if (c != null && (object)c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		// Destroy takes effect at the end of the current (or next) Engine.Step.
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !Engine.s_pendingDestroy.Contains(obj)) Engine.s_pendingDestroy.Add(obj);
		}
		internal virtual void DestroyNow() { m_destroyed = true; }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is GameObject ? (GameObject)(Object)original : original is Component ? ((Component)(Object)original).m_gameObject : null;
			if ((object)srcGo == null)
			{
				// An object outside any GameObject is copied with MemberwiseClone, so its
				// reference-type fields stay shared with the original, while Unity duplicates such
				// an object through serialization.
				Object shallow = (Object)original.MemberwiseClone();
				shallow.name = original.name + "(Clone)";
				return (T)shallow;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(srcGo, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			copy.name = srcGo.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.rotation = rotation;
			copy.WakeTree();
			return (T)map[original];
		}

		// Builds the object tree with fresh components; fields are copied afterwards so references can be remapped.
		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
				if (!(c is Transform)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		// Copies every instance field not marked [NonSerialized], remapping references into the copied tree.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			// Private fields without SerializeField and fields of types Unity cannot serialize (a
			// Dictionary, for example) are copied too, while Unity's Instantiate copies only
			// serialized fields.
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array a = (Array)arr.Clone();
				if (!arr.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(arr.GetValue(i), map), i);
				return a;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(Remap(e, map));
				return list;
			}
			return v;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			m_destroyed = true;
			m_gameObject.m_components.Remove(this);
			MonoBehaviour mb = this as MonoBehaviour;
			if ((object)mb != null) mb.StopAllCoroutines();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
