// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens on the engine's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only three ease types exist here, and any value other than OutBack or InOutQuad is eased as
	/// OutQuad; the plug-in's Ease enum has many more, Linear among them.
	/// </summary>
	public enum Ease { OutQuad, OutBack, InOutQuad }

	/// <summary>
	/// Here OnComplete, OnUpdate, SetDelay and SetEase are instance methods of Tweener; in the
	/// plug-in they are extension methods on Tween, called the same way.
	/// </summary>
	public class Tweener
	{
		internal object m_target;
		internal bool m_killed;
		float m_dur, m_delay, m_time;
		Ease m_ease = Ease.OutQuad;
		Func<Action<float>> m_setup;
		Action<float> m_apply;
		TweenCallback m_onComplete, m_onUpdate;

		internal Tweener(object target, float dur, Func<Action<float>> setup) { m_target = target; m_dur = dur; m_setup = setup; }

		public Tweener OnComplete(TweenCallback cb) { m_onComplete = cb; return this; }
		public Tweener OnUpdate(TweenCallback cb) { m_onUpdate = cb; return this; }
		public Tweener SetDelay(float delay) { m_delay = delay; return this; }
		public Tweener SetEase(Ease ease) { m_ease = ease; return this; }

		// The start value is read when the tween starts, that is after its delay.
		internal void Step(float dt)
		{
			m_time += dt;
			if (m_time < m_delay) return;
			if (m_apply == null) m_apply = m_setup();
			float p = m_dur > 0f ? (m_time - m_delay) / m_dur : 1f;
			if (p > 0.9999f) p = 1f;
			m_apply(Eval(m_ease, p));
			if (m_onUpdate != null) m_onUpdate();
			if (p >= 1f && !m_killed) { DOTween.Remove(this); if (m_onComplete != null) m_onComplete(); }
		}

		internal bool TargetDestroyed { get { UnityEngine.Object o = m_target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; } }

		static float Eval(Ease e, float t)
		{
			switch (e) {
				case Ease.OutBack: { const float c1 = 1.70158f, c3 = c1 + 1f; float u = t - 1f; return 1f + c3 * u * u * u + c1 * u * u; }
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				default: return 1f - (1f - t) * (1f - t);
			}
		}
	}

	public static class DOTween
	{
		static readonly List<Tweener> s_tweens = new List<Tweener>();

		internal static Tweener Add(Tweener t) { s_tweens.Add(t); return t; }
		internal static void Remove(Tweener t) { t.m_killed = true; s_tweens.Remove(t); }

		// Called once a frame by UnityEngine.Engine.Step. Callbacks may add or kill tweens.
		public static void Tick(float dt)
		{
			foreach (Tweener t in s_tweens.ToArray()) {
				if (t.m_killed) continue;
				if (t.TargetDestroyed) { Remove(t); continue; }
				// A callback that throws is logged like a script error and its tween dropped; the frame goes on.
				try { t.Step(dt); }
				catch (Exception e) { Remove(t); Debug.LogException(e); }
			}
		}

		// The game never completes the tweens it kills (complete is always false).
		public static int Kill(object target, bool complete) { return KillWhere(t => ReferenceEquals(t.m_target, target)); }
		/// <summary>
		/// As in Kill, complete is ignored here; with complete true the plug-in would first send
		/// each tween to its end value and fire its OnComplete.
		/// </summary>
		public static int KillAll(bool complete = false) { return KillWhere(t => true); }

		static int KillWhere(Predicate<Tweener> match)
		{
			List<Tweener> hit = s_tweens.FindAll(match);
			foreach (Tweener t in hit) Remove(t);
			return hit.Count;
		}
	}

	public static class ShortcutExtensions
	{
		static float L(float a, float b, float k) { return a + (b - a) * k; }
		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		static Vector3 Set(Vector3 v, int i, float f) { return new Vector3(i == 0 ? f : v.x, i == 1 ? f : v.y, i == 2 ? f : v.z); }
		static Vector3 L3(Vector3 a, Vector3 b, float k) { return new Vector3(L(a.x, b.x, k), L(a.y, b.y, k), L(a.z, b.z, k)); }
		static Tweener Tw(object target, float dur, Func<Action<float>> setup) { return DOTween.Add(new Tweener(target, dur, setup)); }

		static Tweener Pos(Transform t, int i, float to, float d) { return Tw(t, d, () => { float s = Get(t.position, i); return k => t.position = Set(t.position, i, L(s, to, k)); }); }
		static Tweener Scl(Transform t, int i, float to, float d) { return Tw(t, d, () => { float s = Get(t.localScale, i); return k => t.localScale = Set(t.localScale, i, L(s, to, k)); }); }

		public static Tweener DOMove(this Transform t, Vector3 to, float d) { return Tw(t, d, () => { Vector3 s = t.position; return k => t.position = L3(s, to, k); }); }
		public static Tweener DOMoveX(this Transform t, float to, float d) { return Pos(t, 0, to, d); }
		public static Tweener DOMoveY(this Transform t, float to, float d) { return Pos(t, 1, to, d); }
		public static Tweener DOMoveZ(this Transform t, float to, float d) { return Pos(t, 2, to, d); }
		public static Tweener DOScale(this Transform t, Vector3 to, float d) { return Tw(t, d, () => { Vector3 s = t.localScale; return k => t.localScale = L3(s, to, k); }); }
		public static Tweener DOScale(this Transform t, float to, float d) { return DOScale(t, new Vector3(to, to, to), d); }
		public static Tweener DOScaleX(this Transform t, float to, float d) { return Scl(t, 0, to, d); }
		public static Tweener DOScaleY(this Transform t, float to, float d) { return Scl(t, 1, to, d); }
		public static Tweener DOScaleZ(this Transform t, float to, float d) { return Scl(t, 2, to, d); }

		// Turns each axis the short way round to the target angles.
		public static Tweener DORotate(this Transform t, Vector3 to, float d)
		{
			return Tw(t, d, () => {
				Vector3 s = t.rotation.eulerAngles;
				Vector3 e = new Vector3(s.x + Turn(s.x, to.x), s.y + Turn(s.y, to.y), s.z + Turn(s.z, to.z));
				return k => { Quaternion q = t.rotation; q.eulerAngles = L3(s, e, k); t.rotation = q; };
			});
		}
		static float Turn(float from, float to) { float d = (to - from) % 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

		public static int DOKill(this Transform t, bool complete) { return DOTween.Kill(t, complete); }

		public static Tweener DOFade(this SpriteRenderer r, float to, float d)
		{
			return Tw(r, d, () => { float s = r.color.a; return k => { Color c = r.color; r.color = new Color(c.r, c.g, c.b, L(s, to, k)); }; });
		}
		public static Tweener DOColor(this SpriteRenderer r, Color to, float d)
		{
			return Tw(r, d, () => { Color s = r.color; return k => r.color = new Color(L(s.r, to.r, k), L(s.g, to.g, k), L(s.b, to.b, k), L(s.a, to.a, k)); });
		}
	}
}
