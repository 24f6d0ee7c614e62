// Stand-in for Unity's Behaviour, MonoBehaviour and coroutines: Awake/Start/Update messages by reflection, StartCoroutine/StopCoroutine, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isActiveAndEnabled { get { return !m_destroyed && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// Every behaviour attached to a GameObject, in creation order (destroyed ones are dropped each frame).
		internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();
		[NonSerialized] internal bool m_awoken, m_started;
		[NonSerialized] readonly List<Coroutine> m_routines = new List<Coroutine>();

		internal void Wake()
		{
			if (m_awoken) return;
			m_awoken = true;
			SendMessage("Awake");
		}

		// Calls a parameterless message method (private included); one returning IEnumerator runs as a coroutine.
		internal void SendMessage(string method)
		{
			MethodInfo m = FindMethod(GetType(), method);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				IEnumerator e = m.Invoke(this, null) as IEnumerator;
				if (e != null) StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
		}

		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo m;
			if (s_methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && (m == null || c.GetParameters().Length == 0)) m = c;
			return s_methods[(type, name)] = m;
		}

		public void StartCoroutine(IEnumerator routine) { Run(routine, null); }

		// The method is found by name, private included; StopCoroutine(name) stops it.
		public void StartCoroutine(string methodName)
		{
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null || m.GetParameters().Length != 0 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return;
			}
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, null); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return; }
			Run(e, methodName);
		}

		void Run(IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + m_gameObject.name + "' is inactive!");
				return;
			}
			Coroutine c = new Coroutine(this, name, routine);
			m_routines.Add(c);
			Coroutine.s_running.Add(c);
			c.Advance();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_routines.ToArray()) if (c.m_name == methodName) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_routines.ToArray()) c.Stop();
		}

		internal void Forget(Coroutine c) { m_routines.Remove(c); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.
	public sealed class Coroutine
	{
		internal static readonly List<Coroutine> s_running = new List<Coroutine>();
		internal readonly string m_name;
		internal bool m_done;
		readonly MonoBehaviour m_owner;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		double m_resumeAt;
		int m_yieldFrame;

		internal Coroutine(MonoBehaviour owner, string name, IEnumerator routine) { m_owner = owner; m_name = name; m_stack.Push(routine); }

		internal void Stop()
		{
			m_done = true;
			m_owner.Forget(this);
		}

		// Nothing resumes in the frame it yielded in.
		bool Ready()
		{
			if (Engine.s_frame <= m_yieldFrame) return false;
			if (m_wait is WaitForSeconds) return Engine.s_time >= m_resumeAt - 1e-6;
			if (m_wait is WWW) return ((WWW)m_wait).isDone;
			return true;
		}

		// Runs the coroutine up to its next wait; a coroutine stopped meanwhile ends at that yield.
		internal void Advance()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_done) return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				m_wait = y;
				m_yieldFrame = Engine.s_frame;
				if (y is WaitForSeconds) m_resumeAt = Engine.s_time + ((WaitForSeconds)y).m_seconds;
				return;
			}
		}

		internal static void ResumeAll()
		{
			foreach (Coroutine c in s_running.ToArray()) if (!c.m_done && c.Ready()) c.Advance();
			s_running.RemoveAll(c => c.m_done);
		}
	}
}
