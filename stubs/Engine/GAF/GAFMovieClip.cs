// Stand-in for the GAF animation runtime's movie clip (GAF.Core): five one-second sequences, no drawing.
using System;
using UnityEngine;

namespace GAF.Core
{
	public interface IGAFMovieClip
	{
		uint getCurrentSequenceIndex();
	}

	// Sequences seq1..seq5 (index 0..4) are one second long each. Child 0 holds a MeshFilter whose mesh
	// colours carry the clip's alpha: seq1 and seq4 fade in, seq3 and seq5 fade out, seq2 stays opaque.
	public class GAFMovieClip : MonoBehaviour, IGAFMovieClip
	{
		const float Length = 1f, FrameRate = 25f;
		static readonly string[] s_sequences = { "seq1", "seq2", "seq3", "seq4", "seq5" };

		uint m_sequence;
		float m_time;
		bool m_playing;

		[field: NonSerialized] public event Action<IGAFMovieClip> on_stop_play;

		void Awake()
		{
			if (transform.childCount == 0) {
				new GameObject("mesh").transform.SetParent(transform);
				transform.GetChild(0).localPosition = Vector3.zero;
			}
			GameObject child = transform.GetChild(0).gameObject;
			if (child.GetComponent<MeshFilter>() == null) child.AddComponent<MeshFilter>();
			ShowFrame();
		}

		void Update()
		{
			if (!m_playing) return;
			m_time = Math.Min(Length, m_time + Time.deltaTime);
			ShowFrame();
			if (m_time >= Length) {
				m_playing = false;
				if (on_stop_play != null) on_stop_play(this);
			}
		}

		public uint getCurrentSequenceIndex() { return m_sequence; }

		public void setSequence(string name, bool playImmediately)
		{
			int i = Array.IndexOf(s_sequences, name);
			if (i < 0) return;
			m_sequence = (uint)i;
			m_time = 0f;
			m_playing = playImmediately;
			ShowFrame();
		}

		// play() after the end starts the sequence over; stop() while playing ends the play as the end of the sequence does.
		public void play() { if (m_time >= Length) m_time = 0f; m_playing = true; }
		public void stop() { bool was = m_playing; m_playing = false; if (was && on_stop_play != null) on_stop_play(this); }
		public void gotoAndPlay(uint frame) { Goto(frame); m_playing = true; }
		public void gotoAndStop(uint frame) { Goto(frame); m_playing = false; }

		void Goto(uint frame) { m_time = Math.Min(Length, Math.Max(0, (int)frame - 1) / FrameRate); ShowFrame(); }

		void ShowFrame()
		{
			if (transform.childCount == 0) return;
			MeshFilter mf = transform.GetChild(0).GetComponent<MeshFilter>();
			if (mf == null) return;
			float p = m_time / Length;
			float a = m_sequence == 0 || m_sequence == 3 ? p : m_sequence == 1 ? 1f : 1f - p;
			Color c = new Color(1f, 1f, 1f, a);
			mf.mesh.colors = new Color[] { c, c, c, c };
		}
	}
}
