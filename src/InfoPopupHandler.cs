/*
 * Shows a text message with an OK button, plus a No button when noCB is non-null. The OK button
 * runs Close, which tears down the objects only if canClear was set and always calls the callback.
 * The No button always tears down first and then calls noCB. Disable and Enable desaturate and
 * restore whichever buttons exist, and Kill removes the created objects.
 */
using UnityEngine;

public class InfoPopupHandler : MonoBehaviour
{
    // local
    GameObject m_okBtn;
    GameObject m_noBtn;
    System.Action m_callback;
    System.Action m_noCB;
    /// <summary>
    /// The button sprites come from the inspector, not from Init.
    /// </summary>
    [SerializeField]
    Sprite m_okBtnSpr;
    [SerializeField]
    Sprite m_noBtnSpr;
    GameObject m_txt;
    /// <summary>
    /// When false, pressing OK runs the callback but leaves the buttons and text in place, so the
    /// caller must call Kill later.
    /// </summary>
    bool m_canClear;

    // local method
	void Awake()
    {
        gameObject.transform.parent = GameObject.Find("GameHandler").transform;
    }

    public void Init(GameObject uiElementPrefab, string txt, GameObject btnPrefab, System.Action callback, string btnTxt,
    Font fnt, Material fntMat, bool canClear, System.Action noCB)
    {
        m_canClear = canClear;

        //Btn
        m_okBtn = GameObject.Instantiate(btnPrefab, new Vector3(0, -155, 0), Quaternion.identity);
        m_okBtn.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
        m_okBtn.GetComponent<SpriteRenderer>().sortingOrder = 2;
        // The button shows btnTxt drawn over the serialized OK sprite.
        m_okBtn.GetComponent<ButtonHandler>().SetBtn(m_okBtnSpr,true, Close, null,0,1,btnTxt,fnt,fntMat,
        new Color(0.13f, 0.32f, 0, 1), 24, 8.0f);

        m_callback = callback;

        //Txt
        m_txt = GameObject.Instantiate(uiElementPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        m_txt.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
        m_txt.GetComponent<SpriteRenderer>().sortingOrder = 2;
        m_txt.GetComponent<UIElement>().SetUI(null,txt, new Vector3(0, 0, 0), fnt, fntMat, Color.white, 30, "center", 12);

        // With OK alone, it sits centred at x 0. Adding No places it at x -150 and shifts OK to x
        // 150, so the pair is symmetric around the centre.
        if(noCB != null) {
            m_noBtn = GameObject.Instantiate(btnPrefab, new Vector3(-150, -155, 0), Quaternion.identity);
            m_noBtn.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
            m_noBtn.GetComponent<SpriteRenderer>().sortingOrder = 2;
            m_noBtn.GetComponent<ButtonHandler>().SetBtn(m_noBtnSpr,true, CloseFromNo, null,0,1,MsgSettings.GetInstance.GetMsgById("5"),fnt,fntMat,
            new Color(0.13f, 0.32f, 0, 1), 24, 8.0f);

            m_okBtn.transform.localPosition = new Vector3(150,  -155, 0);
            m_noCB = noCB;
        }
    }

    public void Disable()
    {
        m_okBtn.GetComponent<ButtonHandler>().Desaturate();

        // m_noBtn stays null when Init got no noCB, so every use of it is guarded.
        if(m_noBtn != null) {
            m_noBtn.GetComponent<ButtonHandler>().Desaturate();
        }
    }

    public void Enable()
    {
        m_okBtn.GetComponent<ButtonHandler>().Saturate(false);

        if(m_noBtn != null) {
            m_noBtn.GetComponent<ButtonHandler>().Saturate(false);
        }
    }

    /// <summary>
    /// Only the created objects are destroyed; the popup's own GameObject is not.
    /// </summary>
    public void Kill()
    {
        GameObject.Destroy(m_okBtn);
        m_okBtn = null;

        GameObject.Destroy(m_txt);
        m_txt = null;

        if(m_noBtn != null)
        {
            GameObject.Destroy(m_noBtn);
            m_noBtn = null;
        }
    }

    void CloseFromNo()
    {
        Kill();
        // Kill runs before noCB, so the callback sees the buttons already removed.
        m_noCB();
    }

    void Close()
    {
        if(m_canClear) {
            Kill();
        }

        m_callback();
    }
}
