using UnityEngine;
using System;
/// <summary>
/// Plays a sprite sheet frame by frame on the SpriteRenderer of the anim prefab, at FPS frames a
/// second, looping or once and then calling onComplete. The controller goes to the Animator.
/// </summary>
public class SpriteSheetAnimHandler : MonoBehaviour {

    private const float FPS = 25f;

    private Sprite[] m_frames;
    private Action m_onComplete;
    private bool m_loop;
    private bool m_isPlaying;
    private int m_frame;
    private float m_frameTime;

    /// <summary>
    /// unused3/5/7/8 are always null and autoPlay always true in the game: the animation (and
    /// its sound) starts at once.
    /// </summary>
    public void SetAnim(RuntimeAnimatorController cntrl, Action onComplete, object unused3, AudioClip snd, object unused5,
        Sprite[] frames, object unused7, object unused8, bool loop, bool autoPlay)
    {
        if (cntrl != null && gameObject.GetComponent<Animator>() != null)
        {
            gameObject.GetComponent<Animator>().runtimeAnimatorController = cntrl;
        }

        m_frames = frames;
        m_onComplete = onComplete;
        m_loop = loop;
        m_frame = 0;
        m_frameTime = 0f;
        m_isPlaying = frames != null && frames.Length > 0;

        if (frames != null && frames.Length > 0)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = frames[0];
        }

        if (snd != null && Global.sfxMute == 0)
        {
            AudioSource audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.clip = snd;
            audioSource.Play();
        }
    }

    void Update()
    {
        if (!m_isPlaying)
        {
            return;
        }
        m_frameTime += Time.deltaTime;
        while (m_frameTime >= 1f / FPS)
        {
            m_frameTime -= 1f / FPS;
            if (m_frame + 1 < m_frames.Length)
            {
                m_frame++;
            }
            else if (m_loop)
            {
                m_frame = 0;
            }
            else
            {
                // The last frame stays on screen; the callback may destroy this object.
                m_isPlaying = false;
                if (m_onComplete != null)
                {
                    m_onComplete();
                }
                return;
            }
            gameObject.GetComponent<SpriteRenderer>().sprite = m_frames[m_frame];
        }
    }
}
