using UnityEngine;
using System;
/// <summary>
/// A clickable sprite on the button prefab (SpriteRenderer, BoxCollider2D, child 0 "Text" with a
/// TextMesh label). A click calls the button's action, or its id action with the id, unless the
/// button is disabled.
/// </summary>
public class ButtonHandler : MonoBehaviour {

    private const float PRESS_SCALE = 0.9f;
    private const float FADE_TIME = 0.2f;
    private static readonly Color DESATURATED = new Color(0.5f, 0.5f, 0.5f, 1f);

    private Action m_onClick;
    private Action<int> m_onClickWithId;
    private int m_id;
    private bool m_pressEffect;
    private bool m_isDisabled;
    private bool m_isPressed;
    private Vector3 m_scaleBeforePress;
    private float m_fadeLeft;

    /// <summary>
    /// Every parameter after the second is optional. An empty txt leaves the label empty.
    /// pressEffect: the button shrinks while it is held down. The label sits at
    /// (txtOffsetX, txtOffsetY) from the button's centre, scaled by txtScale.
    /// unused14/15/16 are always null/0 in the game.
    /// </summary>
    public void SetBtn(Sprite spr, bool pressEffect, Action onClick = null, Action<int> onClickWithId = null, int id = 0,
        float scale = 1f, string txt = "", Font fnt = null, Material fntMat = null, Color txtColor = default(Color),
        int fontSize = 20, float txtOffsetY = 0f, float txtScale = 1f, object unused14 = null, float unused15 = 0f,
        float unused16 = 0f, float txtOffsetX = 0f)
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = spr;
        gameObject.transform.localScale = new Vector3(scale, scale, 1f);
        m_pressEffect = pressEffect;
        m_onClick = onClick;
        m_onClickWithId = onClickWithId;
        m_id = id;

        Transform label = gameObject.transform.GetChild(0);
        TextMesh textMesh = label.GetComponent<TextMesh>();
        textMesh.text = txt;
        if (txt != string.Empty)
        {
            textMesh.font = fnt;
            textMesh.fontSize = fontSize;
            textMesh.color = txtColor;
            textMesh.anchor = TextAnchor.MiddleCenter;
            textMesh.alignment = TextAlignment.Center;
            MeshRenderer meshRenderer = label.GetComponent<MeshRenderer>();
            meshRenderer.material = fntMat;
            // The label draws just above the button sprite.
            meshRenderer.sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
            meshRenderer.sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder + 1;
            label.localPosition = new Vector3(txtOffsetX, txtOffsetY, -0.1f);
            label.localScale = new Vector3(txtScale, txtScale, 1f);
        }
    }

    public void UpdateTxt(string txt)
    {
        gameObject.transform.GetChild(0).GetComponent<TextMesh>().text = txt;
    }

    public bool IsDisabled
    {
        get
        {
            return m_isDisabled;
        }
    }

    public void DisableBtn()
    {
        m_isDisabled = true;
    }

    public void EnableBtn()
    {
        m_isDisabled = false;
    }

    /// <summary>
    /// Greys the button out and stops its clicks. The alpha is kept, so a running fade goes on.
    /// </summary>
    public void Desaturate()
    {
        m_isDisabled = true;
        m_fadeLeft = 0f;
        SetTint(DESATURATED);
    }

    /// <summary>
    /// Restores the colour and allows clicks again. fade: the grey returns to full colour over
    /// FADE_TIME; callers that swap in the enabled sprite at the same moment pass false for an
    /// instant switch.
    /// </summary>
    public void Saturate(bool fade = true)
    {
        m_isDisabled = false;
        m_fadeLeft = 0f;
        if (fade)
        {
            m_fadeLeft = FADE_TIME;
        }
        else
        {
            SetTint(Color.white);
        }
    }

    private void SetTint(Color tint)
    {
        SpriteRenderer sprRenderer = gameObject.GetComponent<SpriteRenderer>();
        sprRenderer.color = new Color(tint.r, tint.g, tint.b, sprRenderer.color.a);
    }

    void Update()
    {
        if (m_fadeLeft > 0f)
        {
            // Moves each colour channel the remaining way to white in step with the time left.
            Color c = gameObject.GetComponent<SpriteRenderer>().color;
            float k = Mathf.Min(1f, Time.deltaTime / m_fadeLeft);
            SetTint(new Color(c.r + (1f - c.r) * k, c.g + (1f - c.g) * k, c.b + (1f - c.b) * k, 1f));
            m_fadeLeft -= Time.deltaTime;
            if (m_fadeLeft <= 0f)
            {
                SetTint(Color.white);
            }
        }
    }

    void OnMouseDown()
    {
        if (m_pressEffect && !m_isDisabled && !m_isPressed)
        {
            m_isPressed = true;
            m_scaleBeforePress = gameObject.transform.localScale;
            gameObject.transform.localScale = m_scaleBeforePress * PRESS_SCALE;
        }
    }

    void OnMouseUp()
    {
        if (m_isPressed)
        {
            m_isPressed = false;
            gameObject.transform.localScale = m_scaleBeforePress;
        }
    }

    void OnMouseUpAsButton()
    {
        if (m_isDisabled)
        {
            return;
        }
        if (m_onClick != null)
        {
            m_onClick();
        }
        if (m_onClickWithId != null)
        {
            m_onClickWithId(m_id);
        }
    }
}
