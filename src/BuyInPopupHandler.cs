/*
 * Builds a buy-in popup by putting the background sprite on this object and creating four buttons
 * and three text labels from prefabs at fixed positions. Each created object is drawn one sorting
 * order above the popup, on the popup's own sorting layer. Init must run first, because
 * UpdateBuyInChips, GetBuyInValue and Kill all use the fields it fills. The plus and minus
 * callbacks change the amount, and the caller pushes the new amount back through UpdateBuyInChips.
 * GetBuyInValue then reads it back from the chip label.
 */
using UnityEngine;

public class BuyInPopupHandler : MonoBehaviour
{
    // local
    GameObject m_closeBtn;
    GameObject m_plusBtn;
    GameObject m_minusBtn;
    GameObject m_playBtn;
    GameObject m_buyInChips;
    GameObject m_minBetTxt;
    GameObject m_buyInTxt;

    // local method
    void Awake()
    {
        // Needs an active object named "GameHandler" in the scene; otherwise GameObject.Find
        // returns null and the .transform access throws.
        gameObject.transform.parent = GameObject.Find("GameHandler").transform;
    }

    /// <summary>
    /// The four callbacks go straight to ButtonHandler.SetBtn, so the caller owns all button
    /// behaviour. minBuyIn is only the chip label's starting text.
    /// </summary>
    public void Init(System.Action playCB, System.Action closeCB, System.Action plusCB, System.Action minusCB,
    GameObject uiElement, GameObject btnPrefab, Sprite bg, Sprite closeBtnSpr, Sprite plusBtnSpr,
    Sprite minusBtnSpr, Sprite playBtnSpr, string minBuyIn, Font fnt, Material fntMat)
    {
        // bg
        gameObject.GetComponent<SpriteRenderer>().sprite = bg;

        //  close btn
        m_closeBtn = GameObject.Instantiate(btnPrefab, new Vector3(450.0f, 225, 0),Quaternion.identity);
        m_closeBtn.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        // One order above the background on the same layer keeps the button in front of it. For
        // example, a popup at order 5 puts its buttons at 6.
        m_closeBtn.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        m_closeBtn.GetComponent<ButtonHandler>().SetBtn(closeBtnSpr,false,closeCB);

        //  plus btn
        m_plusBtn = GameObject.Instantiate(btnPrefab, new Vector3(380.0f, 70.0f, 0.0f),Quaternion.identity);
        m_plusBtn.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_plusBtn.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        m_plusBtn.GetComponent<ButtonHandler>().SetBtn(plusBtnSpr,true,plusCB);

        //  minus btn
        m_minusBtn = GameObject.Instantiate(btnPrefab, new Vector3(-380.0f, 70.0f, 0.0f),Quaternion.identity);
        m_minusBtn.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_minusBtn.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        m_minusBtn.GetComponent<ButtonHandler>().SetBtn(minusBtnSpr,true,minusCB);

        //  play btn
        m_playBtn = GameObject.Instantiate(btnPrefab, new Vector3(0.0f, -190.0f, 0.0f),Quaternion.identity);
        m_playBtn.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_playBtn.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        m_playBtn.GetComponent<ButtonHandler>().SetBtn(playBtnSpr,true,playCB);

        // buy in chips
        m_buyInChips = GameObject.Instantiate(uiElement, new Vector3(0.0f, 170.0f, 0.0f),Quaternion.identity);
        m_buyInChips.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_buyInChips.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        // The chip label shows the amount with a "$" prefix, so "500" becomes "$500".
        // UpdateBuyInChips adds the same prefix, keeping the format consistent.
        m_buyInChips.GetComponent<UIElement>().SetUI(null, "$" + minBuyIn,new Vector3(0, 0, -1),fnt, fntMat,
        new Color(0.98f, 0.98f, 0, 1), 30, "center", 20);

        //  buy in txt
        m_buyInTxt = GameObject.Instantiate(uiElement, new Vector3(0.0f, -15.0f, 0.0f),Quaternion.identity);
        m_buyInTxt.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_buyInTxt.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        // Message 12 is followed by the room's range, so min 100 and max 1000 produce "$100 /
        // $1000". The room comes from Global.currentRoomIndx when Init runs and is not refreshed
        // afterwards.
        m_buyInTxt.GetComponent<UIElement>().SetUI(null, MsgSettings.GetInstance.GetMsgById("12") + "$" + GameSettings.GetInstance.GetMinBuyInForRoom(Global.currentRoomIndx) + " / $" + GameSettings.GetInstance.GetMaxBuyInForRoom(Global.currentRoomIndx),new Vector3(0, 0, -1),fnt, fntMat,
        new Color(0.239f, 0.592f, 0.835f, 1), 24, "center", 15);

        //  min bet txt
        m_minBetTxt = GameObject.Instantiate(uiElement, new Vector3(0.0f, -75.0f, 0.0f),Quaternion.identity);
        m_minBetTxt.GetComponent<SpriteRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        m_minBetTxt.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
        // Unlike the other labels, the minimum bet is appended without a "$" prefix.
        m_minBetTxt.GetComponent<UIElement>().SetUI(null, MsgSettings.GetInstance.GetMsgById("11") + GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx), new Vector3(0, 0, -1), fnt, fntMat,
        new Color(0.239f, 0.592f, 0.835f, 1), 24, "center", 15);
    }

    /// <summary>
    /// Callers pass the bare number and the prefix is added here. This throws if Init has not run
    /// or Kill has already cleared the field.
    /// </summary>
    public void UpdateBuyInChips(string txt)    {
        m_buyInChips.GetComponent<UIElement>().UpdateTxt("$" + txt);
    }

    public long GetBuyInValue()
    {
        // The value comes from whatever text UpdateBuyInChips last set, or from minBuyIn if it was
        // never called.
        return m_buyInChips.GetComponent<UIElement>().GetTxtValue();
    }

    /// <summary>
    /// Destroys the seven objects Init created and clears their fields; the popup's own GameObject
    /// is left for the caller to remove.
    /// </summary>
    public void Kill()
    {
        GameObject.Destroy(m_closeBtn);
        m_closeBtn = null;

        GameObject.Destroy(m_plusBtn);
        m_plusBtn = null;

        GameObject.Destroy(m_minusBtn);
        m_minusBtn = null;

        GameObject.Destroy(m_playBtn);
        m_playBtn = null;

        GameObject.Destroy(m_buyInChips);
        m_buyInChips = null;

        GameObject.Destroy(m_buyInTxt);
        m_buyInTxt = null;

        GameObject.Destroy(m_minBetTxt);
        m_minBetTxt = null;
    }
}
