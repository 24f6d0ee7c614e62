/*
 * Builds a two-button quit confirmation from prefabs: Init spawns a prompt text and yes/no buttons
 * on the "Popups" sorting layer. The yes button ends the application, and the no button runs Kill,
 * which tears down the spawned objects and returns control through the callback given to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuitPopupHandler : MonoBehaviour {
	[SerializeField]
	private Sprite m_yesBtnSpr;
	[SerializeField]
	private Sprite m_noBtnSpr;

	private GameObject m_yesBtn;
	private GameObject m_noBtn;
	private GameObject m_txt;

	private Action m_callBack;

	private void Awake(){
		// Reparents under the object named "GameHandler"; if none exists, Find returns null and
		// this line throws.
		gameObject.transform.parent = GameObject.Find ("GameHandler").transform;
	}

	public void Init(Action callback, GameObject uiElementPrefab, GameObject btnPrefab, Font fnt, Material fntMat){
		m_callBack = callback;

		//btns
		m_yesBtn = Instantiate(btnPrefab,new Vector3(150, -155, 0),Quaternion.identity);
		m_yesBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_yesBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_yesBtn.GetComponent<ButtonHandler> ().SetBtn (m_yesBtnSpr, true, Quit, null, 0, 1, MsgSettings.GetInstance.GetMsgById ("4"), fnt, fntMat, Color.white, 24, 8);

		m_noBtn = Instantiate(btnPrefab,new Vector3(-150, -155, 0),Quaternion.identity);
		m_noBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_noBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_noBtn.GetComponent<ButtonHandler> ().SetBtn (m_noBtnSpr, true, Kill, null, 0, 1, MsgSettings.GetInstance.GetMsgById ("5"), fnt, fntMat, Color.white, 24, 8);

		//popup text
		m_txt = Instantiate(uiElementPrefab,Vector3.zero,Quaternion.identity);
		m_txt.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_txt.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_txt.GetComponent<UIElement> ().SetUI (null, MsgSettings.GetInstance.GetMsgById ("3"), Vector3.zero, fnt, fntMat, Color.white, 30);
	}

	private void Quit(){
		Application.Quit ();
	}

	/// <summary>
	/// Init must have run first, otherwise m_callBack is null and the final call throws.
	/// </summary>
	public void Kill(){
		Destroy (m_yesBtn);
		m_yesBtn = null;

		Destroy (m_noBtn);
		m_noBtn = null;

		Destroy (m_txt);
		m_txt = null;

		m_callBack ();
	}
}
