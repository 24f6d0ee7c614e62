/*
 * Builds the store popup: Init sets its sprite and spawns a close button, a column of five buy
 * buttons and a watch-ad button, all on the "Popups" layer. Buying shows GameHandler's loading
 * popup, records the chosen index on it as m_storeBtnId and starts a consumable purchase. Watching
 * an ad defers to GameHandler.WatchAds. Every path ends in Kill, which destroys the spawned
 * buttons and invokes the close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StorePopupHandler : MonoBehaviour {

	private GameObject m_closeBtn;
	private GameObject[] m_buyBtns = new GameObject[5];
	private GameObject m_watchBtn;

	private Action m_closeCallBack;

	private void Awake(){
		gameObject.transform.parent = GameObject.Find ("GameHandler").transform;
	}

	public void Init(Sprite spr,Sprite closeBtnSpr, GameObject uiElementPrefab, GameObject btnPrefab, Action closeCB, Sprite buyBtnSpr, Font fnt, Material fntMat){
		gameObject.GetComponent<SpriteRenderer> ().sprite = spr;

		m_closeCallBack = closeCB;

		//close btn
		m_closeBtn = Instantiate(btnPrefab,new Vector3(530, 342, 0),Quaternion.identity);
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_closeBtn.GetComponent<ButtonHandler> ().SetBtn (closeBtnSpr, false, Kill, null, 0,1f,string.Empty,null,null,new Color(), 20, 0);

		//set grid
		for (int i = 0; i < m_buyBtns.Length; i++) {
			// Rows step down 82 units from y=183: 183, 101, 19, -63, -145; the watch button at
			// -227 continues that spacing.
			m_buyBtns [i] = Instantiate (btnPrefab, new Vector3 (396, i * -82 + 183, 0), Quaternion.identity);
			m_buyBtns [i].GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
			m_buyBtns [i].GetComponent<SpriteRenderer> ().sortingOrder = 2;
			// Each buy button is given its index i together with Purchase, which forwards the id
			// it receives to BuyConsumable.
			m_buyBtns [i].GetComponent<ButtonHandler> ().SetBtn (buyBtnSpr, true, null, Purchase, i,1f,MsgSettings.GetInstance.GetMsgById("58"),fnt,fntMat,new Color(0,0.32f,0.11f,1), 20, 5, 1f, null, 0, 0, 5);
		}

		//watch ads
		m_watchBtn = Instantiate(btnPrefab,new Vector3(396, -227, 0),Quaternion.identity);
		m_watchBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_watchBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_watchBtn.GetComponent<ButtonHandler> ().SetBtn (buyBtnSpr, true, WatchAd, null,0,1f,MsgSettings.GetInstance.GetMsgById("59"),fnt,fntMat,new Color(0,0.32f,0.11f,1), 20, 5, 1f, null, 0, 0, 5);
	}

	private void Purchase(int id){
		GameObject.Find ("GameHandler").GetComponent<GameHandler> ().ShowLoadingPopup ();
		GameObject.Find ("GameHandler").GetComponent<GameHandler> ().m_storeBtnId = id;
		PurchaseHandler.GetInstance.BuyConsumable (id);
		Kill ();
	}

	private void WatchAd(){
		GameObject.Find ("GameHandler").GetComponent<GameHandler> ().WatchAds ();
		Kill ();
	}

	private void Kill(){
		Destroy (m_closeBtn);
		m_closeBtn = null;

		for (int i = 0; i < m_buyBtns.Length; i++) {
			Destroy(m_buyBtns[i]);
			m_buyBtns[i] = null;
		}
		m_buyBtns = null;

		Destroy (m_watchBtn);
		m_watchBtn = null;

		m_closeCallBack ();
	}
}
