/*
 * Swaps the sprite on this object's renderer between backgrounds. Start adds a child object
 * showing the preloader sprite. ChangePreLoaderBGToLobbyBG sets and stores the lobby sprite, fades
 * that child to zero alpha over half a second with DOTween, then destroys it. ChangeBGToLobbyBG
 * restores the stored lobby sprite after ChangeToGameBG has replaced it.
 */
using UnityEngine;
using DG.Tweening;

public class BGHandler : MonoBehaviour 
{
    SpriteRenderer m_sprRenderer = null;

    [SerializeField]
    Sprite m_preloaderBGSpr;

    GameObject m_preloaderBG = null;
    Sprite m_lobbyBG;

    void Start()
    {
        m_sprRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        m_preloaderBG = new GameObject("PreLoaderBG");
        m_preloaderBG.transform.parent = this.gameObject.transform;
        m_preloaderBG.layer = this.gameObject.layer;
        m_preloaderBG.AddComponent<SpriteRenderer>().sprite = m_preloaderBGSpr;
    }

    public void ChangePreLoaderBGToLobbyBG(Sprite lobbyBG)
    {
        m_lobbyBG = lobbyBG;
        m_sprRenderer.sprite = m_lobbyBG;
        // RemovePreLoader runs from the tween's completion callback, so the child is destroyed
        // only after the fade ends.
        m_preloaderBG.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(RemovePreLoader);
    }

    void RemovePreLoader()
    {
        Destroy(m_preloaderBG);
        m_preloaderBG = null;
    }

    /// <summary>
    /// Uses the sprite stored by ChangePreLoaderBGToLobbyBG; before that call m_lobbyBG is null and
    /// the renderer is given no sprite.
    /// </summary>
    public void ChangeBGToLobbyBG()
    {
        m_sprRenderer.sprite = m_lobbyBG;
    }

    public void ChangeToGameBG(Sprite spr)
    {
        m_sprRenderer.sprite = spr;
    }

}
