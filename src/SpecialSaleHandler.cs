/*
 * Shows a sale popup: SetPopup sets the popup sprite and spawns a close button plus one buy button
 * per sprite, each buy button passing its index to PurchaseProduct. Both the close path and the
 * purchase path end in Kill, which destroys the buttons and reports through closeCB whether an ad
 * may still be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SpecialSaleHandler : MonoBehaviour {

	private GameObject m_closeBtn;
	private GameObject[] m_buyBtns;
	private Action<bool> m_closeCB;
	private bool m_canShowAd;

	/// <summary>
	/// buyBtnPos needs at least as many entries as buyBtnsSpr, or the loop throws on the missing
	/// position.
	/// </summary>
	public void SetPopup(Sprite spr, GameObject btnPrefab, Action<bool> closeCB, Sprite closeBtnSpr, Sprite[] buyBtnsSpr, Vector3 closeBtnPos, Vector3[] buyBtnPos, bool canShowAd){
		gameObject.GetComponent<SpriteRenderer> ().sprite = spr;

		m_closeBtn = Instantiate(btnPrefab,closeBtnPos,Quaternion.identity);
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_closeBtn.GetComponent<ButtonHandler> ().SetBtn (closeBtnSpr, false, Kill, null,0,1f,string.Empty,null,null,new Color(), 20, 0);

		m_buyBtns = new GameObject[buyBtnsSpr.Length];

		//set grid
		for (int i = 0; i < buyBtnsSpr.Length; i++) {
			m_buyBtns [i] = Instantiate (btnPrefab, buyBtnPos[i], Quaternion.identity);
			m_buyBtns [i].GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
			m_buyBtns [i].GetComponent<SpriteRenderer> ().sortingOrder = 2;
			m_buyBtns [i].GetComponent<ButtonHandler> ().SetBtn (buyBtnsSpr[i], false, null, PurchaseProduct, i,1f,string.Empty,null,null,new Color(), 20, 0);
		}

		m_closeCB = closeCB;
		m_canShowAd = canShowAd;
	}

	private void PurchaseProduct(int id){
		GameObject.Find ("GameHandler").GetComponent<GameHandler> ().ShowLoadingPopup ();
		GameObject.Find ("GameHandler").GetComponent<GameHandler> ().m_specialSaleBtnId = id;
		PurchaseHandler.GetInstance.BuySpecialConsumable (id);
		// Clearing the flag makes Kill report false: with canShowAd true, closing gives
		// closeCB(true) but buying gives closeCB(false).
		m_canShowAd = false;
		Kill ();
	}

	public void Kill(){
		Destroy (m_closeBtn);
		m_closeBtn = null;

		for (int i = 0; i < m_buyBtns.Length; i++) {
			Destroy(m_buyBtns[i]);
			m_buyBtns[i] = null;
		}
		m_buyBtns = null;

		m_closeCB (m_canShowAd);
	}
}
