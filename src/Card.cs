/*
 * Sets up a sprite card with a face image, a text child and an optional back image, and plays its
 * placement sound. FlipCard squashes the X scale to zero, then ChangeImage shows the back sprite
 * and text and scales the card back up to m_flipScale. ChangeImage reads the back sprite, text and
 * scale stored by SetCard, so SetCard must run before FlipCard.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Card : MonoBehaviour
{
	Sprite m_cardBack=null;
	string m_cardText=null;
	Action m_callBack;
	float m_flipScale;
	[SerializeField] AudioClip m_tableCardSnd=null;

	void Awake()
	{
		// Every card is reparented under the object named GameHandler as soon as it is created.
		gameObject.transform.parent = GameObject.Find("GameHandler").transform;
	}

	public void SetCard(Sprite cardTexture, string cardText, Sprite cardBack, int id, float flipScale=1f, int sndId=1, float sndDelay=0, bool playSnd=true, string cardName="GameCard")
	{
		gameObject.name = cardName;
		m_flipScale = flipScale;
		m_cardText = cardText;
		gameObject.GetComponent<SpriteRenderer>().sprite = cardTexture;
		if(cardBack!=null)
		{
			m_cardBack = cardBack;
		}
		else
		{
			// With no back sprite the text is shown at once; otherwise it stays hidden until the
			// flip.
			gameObject.transform.GetChild(0).GetComponent<TextMesh>().text = m_cardText;
		}
		// Cards with these ids get their text tinted red; other ids keep the prefab's text colour.
		if(id==0 || id==1 ||id==4 || id==5 || id==8 || id==9)
		{
			gameObject.transform.GetChild(0).GetComponent<TextMesh>().color = new Color(0.827f, 0.207f, 0.094f, 1.0f);
		}

		if(sndId==2)
		{
			gameObject.GetComponent<AudioSource>().clip = m_tableCardSnd;
		}

		if(playSnd && Global.sfxMute==0)
		{
			if(sndDelay>0)
			{
				// Scaling Z to its current value changes nothing and only serves as a
				// sndDelay-second timer for the sound.
				gameObject.transform.DOScaleZ(gameObject.transform.localScale.z, sndDelay).OnComplete(()=>{gameObject.GetComponent<AudioSource>().Play();});
			}
			else
			{
				gameObject.GetComponent<AudioSource>().Play();
			}
		}
		// The text is drawn one sorting step above the sprite and moved to z -0.1 so it shows in
		// front of the card face.
		gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder+1;
		Vector3 pos = gameObject.transform.GetChild(0).transform.localPosition;
		pos.z = -0.1f;
		gameObject.transform.GetChild(0).transform.localPosition = pos;
	}

	public void FlipCard(Action cb = null, float newFlipScale=-1)
	{
		// The default of -1 means the scale stored by SetCard is kept.
		if(newFlipScale!=-1)
		{
			m_flipScale = newFlipScale;
		}
		m_callBack = cb;
		gameObject.transform.DOScaleX(0, 0.2f).OnComplete(ChangeImage);
	}

	void ChangeImage()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = m_cardBack;
		gameObject.transform.GetChild(0).GetComponent<TextMesh>().text = m_cardText;
		if(m_callBack!=null)
		{
			gameObject.transform.DOScale(m_flipScale, 0.2f );
			// This tween only times the callback, which runs 0.7 seconds after the card starts to
			// regrow.
			gameObject.transform.DOMoveX(gameObject.transform.localPosition.x, 0.5f).SetDelay(0.2f).OnComplete(CallBack);
		}
		else
		{
			gameObject.transform.DOScale(m_flipScale, 0.2f );
		}
	}

	void CallBack()
	{
		m_callBack();
		// Cleared after the call so that a later flip without a callback does not run it again.
		m_callBack=null;
	}

	public string CardText
	{
		get{ return m_cardText; }
	}
}
