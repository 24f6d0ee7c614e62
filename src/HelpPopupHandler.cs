/*
 * Shows a help sprite with one close button on the "Popups" layer. Pressing it destroys the button
 * and then calls the callback given to Init.
 */
using UnityEngine;

public class HelpPopupHandler : MonoBehaviour
{
    // local
    GameObject m_closeBtn;
    System.Action m_callBack;

    // local method
    void Awake()    {
        gameObject.transform.parent = GameObject.Find("GameHandler").transform;
    }

    public void Init(Sprite spr, Sprite closeBtnSpr, GameObject btnPrefab, System.Action cb, GameObject uiElementPrefab,
    Font fnt, Material fntMat) {
        gameObject.GetComponent<SpriteRenderer>().sprite = spr;
        m_callBack = cb;

        m_closeBtn = GameObject.Instantiate(btnPrefab, new Vector3(495.0f, 277.0f, 0),Quaternion.identity);
        m_closeBtn.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
        m_closeBtn.GetComponent<SpriteRenderer>().sortingOrder = 2;
        // Binding Kill directly means the button is gone before the caller's callback runs.
        m_closeBtn.GetComponent<ButtonHandler>().SetBtn(closeBtnSpr,false,Kill);
    }

    // local method
    void Kill() {
        GameObject.Destroy(m_closeBtn);
        m_closeBtn = null;

        // The callback is called unconditionally, so Init needs a non-null cb.
        m_callBack();
    }
}
