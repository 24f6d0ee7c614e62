// Stand-in for Unity's player loop (not a Unity API): Engine steps frames, sends clicks and keys, resets the scene; plus Time and Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		internal static int s_frame;
		internal static double s_time;
		internal static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly HashSet<KeyCode> s_keysNext = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		// Exceptions the scripts threw (printed too); tests check it stays empty.
		public static readonly List<Exception> Errors = new List<Exception>();

		// One frame: pending Starts, Updates, coroutines, tweens, then the destroys.
		public static void Step(float seconds)
		{
			s_frame++;
			s_time += seconds;
			Time.deltaTime = seconds;
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_keysNext);
			s_keysNext.Clear();

			MonoBehaviour[] behaviours = MonoBehaviour.s_all.ToArray();
			foreach (MonoBehaviour b in behaviours)
				if (b.m_awoken && !b.m_started && b.isActiveAndEnabled) { b.m_started = true; b.SendMessage("Start"); }
			foreach (MonoBehaviour b in behaviours)
				if (b.m_started && b.isActiveAndEnabled) b.SendMessage("Update");
			Coroutine.ResumeAll();
			DG.Tweening.DOTween.Tick(seconds);

			foreach (Object o in s_pendingDestroy.ToArray()) o.DestroyNow();
			s_pendingDestroy.Clear();
			MonoBehaviour.s_all.RemoveAll(b => b.m_destroyed);
			s_keysDown.Clear();
		}

		// A mouse click on the object: OnMouseDown, OnMouseUp, OnMouseUpAsButton to its behaviours, if it is active and has a BoxCollider2D.
		public static void Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			if (go.GetComponent<BoxCollider2D>() == null) return;
			foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_destroyed) mb.SendMessage(message);
				}
		}

		// Waits (up to the time-out) for the downloads in flight, so a test need not step while the network works.
		public static bool WaitForDownloads(int timeoutMs) { return WWW.WaitAll(timeoutMs); }

		// Input.GetKeyDown(key) is true during the next Step.
		public static void PressKey(KeyCode key) { s_keysNext.Add(key); }

		// Empties the scene and the clock, coroutines, tweens, keys and the recorded URLs / quit request.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_all.ToArray()) go.DestroyNow();
			GameObject.s_all.Clear();
			MonoBehaviour.s_all.Clear();
			foreach (Coroutine c in Coroutine.s_running) c.m_done = true;
			Coroutine.s_running.Clear();
			s_pendingDestroy.Clear();
			DG.Tweening.DOTween.KillAll();
			s_frame = 0;
			s_time = 0;
			Time.deltaTime = 0;
			s_keysNext.Clear();
			s_keysDown.Clear();
			Application.OpenedUrls.Clear();
			Application.QuitRequested = false;
			Errors.Clear();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.s_keysDown.Contains(key); }
	}

	public enum KeyCode { Escape = 27 }
}
