/*
 * Builds and runs a popup for picking a profile picture. Init parents it under the GameHandler
 * object and creates a close button, one button per supplied picture sprite, and a border marker
 * placed over the current picture. Picking a picture moves the border and calls
 * GameHandler.UpdateProfPic with false. Closing destroys the spawned objects and calls
 * UpdateProfPic with true only when the pick differs from the one at opening, then runs the close
 * callback.
 */
using System;
using UnityEngine;

public class AvatarPopupHandler : MonoBehaviour{

	private GameObject m_closeBtn;
	private GameObject[] m_profPics;
	private GameObject m_border;
	private Action m_closeCB;
	/// <summary>
	/// Id selected when the popup opened; Kill compares it with m_profPicId to decide whether a
	/// final update is sent.
	/// </summary>
	private int m_oriProfPicId;
	private int m_profPicId;

	public void Init(
		Sprite spr,
		Sprite closeBtnSpr,
		Sprite[] profPics,
		Sprite borderSpr,
		GameObject btnPrefab,
		GameObject uiElementPrefab,
		Action closeCB,
		int currentPicId
	) {
		this.gameObject.transform.parent = GameObject.Find("GameHandler").transform;
		m_closeCB = closeCB;
		this.gameObject.GetComponent<SpriteRenderer>().sprite = spr;
	
		m_closeBtn = Instantiate(btnPrefab, new Vector3(530f, 300f, 0f), Quaternion.identity);
		m_closeBtn.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
		m_closeBtn.GetComponent<SpriteRenderer>().sortingOrder = 5;
		m_closeBtn.GetComponent<ButtonHandler>().SetBtn(closeBtnSpr, false, Kill, null, 0, 1f);

		m_profPics = new GameObject[profPics.Length];
		for(int i = 0; i < m_profPics.Length; i++) {
			m_profPics[i] = Instantiate(btnPrefab, GameSettings.GetInstance.GetAvatarPos(i), Quaternion.identity);
			m_profPics[i].GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
			m_profPics[i].GetComponent<SpriteRenderer>().sortingOrder = 5;
			// Each picture button is handed UpdateProfPic together with its own index i, so the id
			// that comes back matches the GetAvatarPos slot the button was placed at.
			m_profPics[i].GetComponent<ButtonHandler>().SetBtn(profPics[i], false, null, UpdateProfPic, i, 1f);
			m_profPics[i].transform.localScale = GameSettings.GetInstance.GetAvatarScale(i);
		}

		m_oriProfPicId = currentPicId;
		m_profPicId = currentPicId;

		// The border spawns at the same position as the button of index currentPicId, so it frames
		// the picture that is already selected.
		m_border = Instantiate(uiElementPrefab, GameSettings.GetInstance.GetAvatarPos(currentPicId), Quaternion.identity);
		m_border.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
		m_border.GetComponent<SpriteRenderer>().sortingOrder = 5;
		m_border.GetComponent<UIElement>().SetUI(borderSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
	}

	private void UpdateProfPic(int id) {
		m_profPicId = id;
		m_border.transform.localPosition = GameSettings.GetInstance.GetAvatarPos(id);
		GameObject.Find("GameHandler").GetComponent<GameHandler>().UpdateProfPic(id, false);
	}

	private void Kill() {
		Destroy(m_closeBtn);
		m_closeBtn = null;

		if(m_profPics != null) {
			for(int i = 0; i < m_profPics.Length; i++) {
				Destroy(m_profPics[i]);
				m_profPics[i] = null;
			}
			m_profPics = null;
		}

		Destroy(m_border);
		m_border = null;

		// Only a changed pick is reported again. For example, opening on 2 and picking 5 sends a
		// final update with 5, but picking 5 and then 2 again sends none.
		if(m_profPicId != m_oriProfPicId)
			GameObject.Find("GameHandler").GetComponent<GameHandler>().UpdateProfPic(m_profPicId, true);
		
		m_closeCB();
	}
}
