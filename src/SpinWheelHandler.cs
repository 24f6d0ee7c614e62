/*
 * Runs a daily spin-wheel popup. Init builds the wheel, buttons, a countdown timer, seven day
 * markers and a spin counter from Global values, and Update rewrites the countdown every frame. A
 * spin draws one of ten amounts, decrements Global.spinRem and reports the amount to
 * GameHandler.UpdateSpinWheelBonus at once. The wheel is then animated in three steps: SpinWheel
 * speeds it up, StopWheel slows it down, and ShowRwd snaps it to the result and calls
 * CollectSpinWheelBonus. Each phase drives the rotation from the OnUpdate of a DOTween move of
 * this object toward its own localPosition.x. UpdatePopup redraws the markers and counter, and
 * ClosePopup destroys the children.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SpinWheelHandler : MonoBehaviour {
	private Sprite m_spinBtnSpr;
	private Sprite m_wheelSpr;
	private Sprite m_dayIndicatorDoneSpr;
	private Sprite m_dayIndicatorSpr;
	private Sprite m_wheelPinSpr;
	private Sprite m_spinCounterSpr;
	private Sprite[] m_rwdTxts;

	private GameObject m_closeBtn;
	private GameObject m_spinBtn;
	private GameObject m_wheel;
	private GameObject m_timer;
	/// <summary>
	/// Seven markers, one per day. Their x positions come from m_dayIndicatorPos by matching index.
	/// </summary>
	private GameObject[] m_dayIndicator = new GameObject[7];
	private GameObject m_wheelPin;
	private GameObject m_spinCounter;
	private GameObject m_rwdTxt;

	/// <summary>
	/// m_rwdIndx picks both the resting angle (index * 36) and the sprite m_rwdTxts[index], so
	/// m_rwdTxts needs an entry for each of the ten indices.
	/// </summary>
	private int m_rwd;
	private int m_rwdIndx;
	private TimeSpan m_remTime;
	private float m_rotationAngle;
	/// <summary>
	/// Step counter for the spin animation. It rises from 25 to 75 while speeding up and falls from
	/// 75 to 0 while slowing down.
	/// </summary>
	private int m_frameCnt;
	private Action m_closeCb;

	/// <summary>
	/// Ten amounts at 36 degrees each fill a full turn, and the amount at index i rests at i * 36
	/// degrees.
	/// </summary>
	private readonly int[] m_rwds = new int[]{2000, 3500, 1500, 3000, 4500, 500, 2500, 4000, 5000, 1000};
	/// <summary>
	/// The first four markers sit on the row at y = 170 and the last three on the row at y = 0, as
	/// chosen in Init.
	/// </summary>
	private readonly float[] m_dayIndicatorPos = new float[]{-450f, -320f, -190f, -60f, -385f, -255f, -125f};

	[SerializeField]
	private Material m_desatBtnMat;
	private Font m_fnt;
	private Material m_fntMat;

	[SerializeField]
	private AudioClip m_rwdSnd;

	/// <summary>
	/// Stays true from SpinWheel until the reward text finishes rising, so UpdatePopup does not
	/// re-enable the spin button mid-animation.
	/// </summary>
	private bool m_isWheelSpinning;

	/// <summary>
	/// Parenting in Awake puts the popup under GameHandler before Init runs.
	/// </summary>
	private void Awake() {
		this.gameObject.transform.parent = GameObject.Find("GameHandler").transform;
	}

	public void Init(
		Sprite spr,
		GameObject uiElementPrefab,
		GameObject btnPrefab,
		Action closeCb,
		Font fnt,
		Material fntMat,
		Sprite closeBtnSpr,
		Sprite wheelSpr,
		Sprite dayIndSpr,
		Sprite dayIndDoneSpr,
		Sprite spinBtnSpr,
		Sprite[] rwdTxts,
		Sprite wheelPinSpr,
		Sprite spinCounterSpr
	) {
		this.gameObject.GetComponent<SpriteRenderer>().sprite = spr;
		
		m_wheelSpr = wheelSpr;
		m_dayIndicatorSpr = dayIndSpr;
		m_dayIndicatorDoneSpr = dayIndDoneSpr;
		m_spinBtnSpr = spinBtnSpr;
		m_rwdTxts = rwdTxts;
		m_wheelPinSpr = wheelPinSpr;
		m_spinCounterSpr = spinCounterSpr;
		m_closeCb = closeCb;
		m_fnt = fnt;
		m_fntMat = fntMat;

		m_closeBtn = Instantiate(btnPrefab, new Vector3(450f, 287f, 0f), Quaternion.identity);
		m_closeBtn.GetComponent<ButtonHandler>().SetBtn(closeBtnSpr, false, ClosePopup, null, 0, 1f);
		m_closeBtn.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_closeBtn.GetComponent<SpriteRenderer>().sortingOrder = 32;

		m_spinBtn = Instantiate(btnPrefab, new Vector3(263f, -225f, 0f), Quaternion.identity);
		m_spinBtn.GetComponent<ButtonHandler>().SetBtn(m_spinBtnSpr, true, SpinWheel);
		m_spinBtn.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_spinBtn.GetComponent<SpriteRenderer>().sortingOrder = 32;

		m_wheel = Instantiate(uiElementPrefab, new Vector3(259f, 32f, 0f), Quaternion.identity);
		m_wheel.GetComponent<SpriteRenderer>().sprite = m_wheelSpr;
		m_wheel.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_wheel.GetComponent<SpriteRenderer>().sortingOrder = 32;

		m_timer = Instantiate(uiElementPrefab, new Vector3(160f, -265f, 0f), Quaternion.identity);
		m_timer.GetComponent<UIElement>().SetUI(null, " ", new Vector3(), fnt, fntMat, Color.white, 30, "center", 10);
		m_timer.transform.GetChild(0).GetComponent<TextMesh>().anchor = TextAnchor.UpperLeft;
		m_timer.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_timer.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 32;
		m_timer.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_timer.GetComponent<SpriteRenderer>().sortingOrder = 32;

		for(int i = 0; i < m_dayIndicator.Length; i++) {
			m_dayIndicator[i] = Instantiate(uiElementPrefab, new Vector3(m_dayIndicatorPos[i], i < 4 ? 170f : 0f, 0f), Quaternion.identity);
			// Days from spinCollectedDays onward show the pending sprite with the desaturating
			// material. Earlier days show the done sprite. With spinCollectedDays = 3, days 1 and
			// 2 are done and days 3 to 7 are pending. Only day 1 reads "Spin" without the plural
			// s.
			if(Global.spinCollectedDays <= i+1) {
				m_dayIndicator[i].GetComponent<UIElement>().SetUI(m_dayIndicatorSpr, (i+1) + " Free\nSpin" + (i > 0 ? "s" : string.Empty) + "\n\nDay " + (i+1), new Vector3(0f, -30f, -1f), fnt, fntMat, new Color(1f, 1f, 1f, 1f), 26, "center", 10);
				m_dayIndicator[i].GetComponent<SpriteRenderer>().material = m_desatBtnMat;
			}
			else {
				m_dayIndicator[i].GetComponent<UIElement>().SetUI(m_dayIndicatorDoneSpr, "\n\n\nDay " + (i+1), new Vector3(0f, -30f, -1f), fnt, fntMat, new Color(1f, 1f, 1f, 1f), 26, "center", 10);
			}
			m_dayIndicator[i].transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 32;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<TextMesh>().alignment = TextAlignment.Center;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
			m_dayIndicator[i].GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
			m_dayIndicator[i].GetComponent<SpriteRenderer>().sortingOrder = 32;
		}
		float saturation = 0f;
		// Index spinCollectedDays - 1 must lie in 0 to 6. The x tween only serves as a ticker:
		// each update adds 0.25, so _Sat is set to 0.25, 0.5 and 0.75 and is left alone from 1.0
		// on. Reading .material gives this renderer its own material instance, so only this marker
		// changes.
		m_dayIndicator[Global.spinCollectedDays-1].transform.DOMoveX(m_dayIndicator[Global.spinCollectedDays-1].transform.localPosition.x, 0.3f).OnUpdate(() => {
			saturation += 0.25f;
			if(saturation < 1f)
				m_dayIndicator[Global.spinCollectedDays-1].GetComponent<SpriteRenderer>().material.SetFloat("_Sat", saturation);
		});
		// Pulses the current day's marker to 1.1 scale and back over 0.4 seconds.
		m_dayIndicator[Global.spinCollectedDays-1].transform.DOScale(1.1f, 0.2f).OnComplete(() => {
			m_dayIndicator[Global.spinCollectedDays-1].transform.DOScale(1f, 0.2f);
		});

		m_wheelPin = Instantiate(uiElementPrefab, new Vector3(455f, 97f, -1f), Quaternion.identity);
		m_wheelPin.GetComponent<SpriteRenderer>().sprite = m_wheelPinSpr;
		m_wheelPin.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_wheelPin.GetComponent<SpriteRenderer>().sortingOrder = 32;

		m_rwdTxt = Instantiate(uiElementPrefab, new Vector3(100f, -265f, 0f), Quaternion.identity);
		m_rwdTxt.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_rwdTxt.GetComponent<SpriteRenderer>().sortingOrder = 32;
		// Hidden until ShowRwd. The sound source is added here with playOnAwake off, so it plays
		// only when ShowRwd calls Play.
		m_rwdTxt.SetActive(false);
		m_rwdTxt.AddComponent<AudioSource>().clip = m_rwdSnd;
		m_rwdTxt.GetComponent<AudioSource>().playOnAwake = false;

		m_spinCounter = Instantiate(uiElementPrefab, new Vector3(151f, -230f, 0f), Quaternion.identity);
		// Pads the count to two digits, so 7 shows as "07" and 12 as "12".
		m_spinCounter.GetComponent<UIElement>().SetUI(m_spinCounterSpr, Global.spinRem < 10 ? ("0"+Global.spinRem.ToString()) : Global.spinRem.ToString(), new Vector3(-50f, 50f, -1f), fnt, fntMat, new Color(0.4f, 0.6f, 0f, 1f), 30, "center", 10);
		m_spinCounter.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_spinCounter.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 32;
		m_spinCounter.GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
		m_spinCounter.GetComponent<SpriteRenderer>().sortingOrder = 32;
		m_spinCounter.transform.GetChild(0).GetComponent<TextMesh>().anchor = TextAnchor.UpperLeft;

		// With spins left, the counter pops in from zero scale to 1.1 and settles at 1. With none,
		// the counter is hidden and the spin button desaturated.
		if(Global.spinRem > 0) {
			m_spinCounter.transform.localScale = new Vector3(0f, 0f, 1f);
			m_spinCounter.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.3f).OnComplete(() => {
				m_spinCounter.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			});
		}
		else {
			m_spinCounter.SetActive(false);
			m_spinBtn.GetComponent<ButtonHandler>().Desaturate();
		}
	}

	private void Update() {
		if(m_timer != null) {
			// Only the Hours, Minutes and Seconds parts are shown, so any whole days are dropped.
			// For example, 1 day 2 h 5 min 9 s displays as "02:05:09".
			m_remTime = Global.remainingTimeForSpinBonus - Global.serverTime;
			string hrs = "" + m_remTime.Hours;
			string mins = "" + m_remTime.Minutes;
			string secs = "" + m_remTime.Seconds;
			if(m_remTime.Hours < 10)
				hrs = "0" + m_remTime.Hours;
			if(m_remTime.Minutes < 10)
				mins = "0" + m_remTime.Minutes;
			if(m_remTime.Seconds < 10)
				secs = "0" + m_remTime.Seconds;
			m_timer.GetComponent<UIElement>().UpdateTxt("Timer : " + hrs + ":" + mins + ":" + secs);
		}
	}

	/// <summary>
	/// Rebuilds the day markers as Init does, using the font stored there. With spins left, it
	/// updates the counter text and pops the counter back in if hidden. It re-saturates the spin
	/// button only when that button is disabled and no spin is running. With no spins, it hides the
	/// counter and desaturates the button.
	/// </summary>
	public void UpdatePopup() {
		for(int i = 0; i < m_dayIndicator.Length; i++) {
			if(Global.spinCollectedDays <= i+1) {
				m_dayIndicator[i].GetComponent<UIElement>().SetUI(m_dayIndicatorSpr, (i+1) + " Free\nSpin" + (i > 0 ? "s" : string.Empty) + "\n\nDay " + (i+1), new Vector3(0f, -30f, -1f), m_fnt, m_fntMat, new Color(1f, 1f, 1f, 1f), 26, "center", 10);
				m_dayIndicator[i].GetComponent<SpriteRenderer>().material = m_desatBtnMat;
			}
			else {
				m_dayIndicator[i].GetComponent<UIElement>().SetUI(m_dayIndicatorDoneSpr, "\n\n\nDay " + (i+1), new Vector3(0f, -30f, -1f), m_fnt, m_fntMat, new Color(1f, 1f, 1f, 1f), 26, "center", 10);
			}
			m_dayIndicator[i].transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 32;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<TextMesh>().alignment = TextAlignment.Center;
			m_dayIndicator[i].transform.GetChild(0).GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
			m_dayIndicator[i].GetComponent<SpriteRenderer>().sortingLayerName = this.gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
			m_dayIndicator[i].GetComponent<SpriteRenderer>().sortingOrder = 32;
		}
		float saturation = 0f;
		m_dayIndicator[Global.spinCollectedDays-1].transform.DOMoveX(m_dayIndicator[Global.spinCollectedDays-1].transform.localPosition.x, 0.3f).OnUpdate(() => {
			saturation += 0.25f;
			if(saturation < 1f)
				m_dayIndicator[Global.spinCollectedDays-1].GetComponent<SpriteRenderer>().material.SetFloat("_Sat", saturation);
		});
		m_dayIndicator[Global.spinCollectedDays-1].transform.DOScale(1.1f, 0.2f).OnComplete(() => {
			m_dayIndicator[Global.spinCollectedDays-1].transform.DOScale(1f, 0.2f);
		});
		
		if(Global.spinRem > 0) {
			m_spinCounter.GetComponent<UIElement>().UpdateTxt(Global.spinRem < 10 ? ("0"+Global.spinRem.ToString()) : Global.spinRem.ToString());
			if(m_spinCounter.activeSelf == false) {
				m_spinCounter.SetActive(true);
				m_spinCounter.transform.localScale = new Vector3(0f, 0f, 1f);
				m_spinCounter.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.3f).OnComplete(() => {
					m_spinCounter.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
				});
			}
			if(m_spinBtn.GetComponent<ButtonHandler>().IsDisabled == true && m_isWheelSpinning == false)
				m_spinBtn.GetComponent<ButtonHandler>().Saturate();
		}
		else {
			m_spinCounter.SetActive(false);
			if(m_spinBtn.GetComponent<ButtonHandler>().IsDisabled == false)
				m_spinBtn.GetComponent<ButtonHandler>().Desaturate();
		}
	}

	/// <summary>
	/// The guard stops a press when no spins remain. The close button is disabled until ShowRwd's
	/// animation ends, so the popup cannot be closed mid-spin.
	/// </summary>
	private void SpinWheel() {
		if(Global.spinRem <= 0)
			return;
		
		Global.spinRem--;
		m_spinCounter.GetComponent<UIElement>().UpdateTxt(Global.spinRem < 10 ? ("0"+Global.spinRem.ToString()) : Global.spinRem.ToString());
		if(Global.spinRem <= 0) {
			m_spinCounter.SetActive(false);
		}
		m_spinBtn.GetComponent<ButtonHandler>().Desaturate();
		m_closeBtn.GetComponent<ButtonHandler>().DisableBtn();
		m_rwdIndx = UnityEngine.Random.Range(0, m_rwds.Length);
		m_rwd = m_rwds[m_rwdIndx];
		// Speed-up trace: each update adds one step and subtracts 0.01 * step from the angle. The
		// first update turns the wheel by -3.51 degrees. After 50 updates the step is 75 and the
		// angle is -3.25 - 0.01 * (26 + ... + 75) = -28.5, the value StopWheel starts from.
		m_frameCnt = 25;
		m_rotationAngle = -3.25f;
		m_isWheelSpinning = true;
		this.gameObject.transform.DOMoveX(
			this.gameObject.transform.localPosition.x,
			10f
		).OnUpdate(() => {
			if(m_frameCnt < 75){
				m_frameCnt++;
				m_rotationAngle = m_rotationAngle - (0.01f * m_frameCnt);
			}
			m_wheel.transform.Rotate(0f, 0f, m_rotationAngle);
			// Killing without completing skips OnComplete, so StopWheel runs once. If the
			// 10-second tween ends before step 75 is reached, OnComplete calls StopWheel instead.
			if(m_frameCnt == 75) {
				DOTween.Kill(this.gameObject.transform, false);
				StopWheel();
			}
		}).OnComplete(StopWheel);
		this.gameObject.GetComponent<AudioSource>().Play();
		// The amount is reported before the animation starts; collection happens later in ShowRwd.
		GameObject.Find("GameHandler").GetComponent<GameHandler>().UpdateSpinWheelBonus(m_rwd);
	}
	
	private void StopWheel() {
		m_frameCnt = 75;
		m_rotationAngle = -28.5f;
		Quaternion wheelRot = m_wheel.transform.rotation;
		Vector3 eulerAngles = wheelRot.eulerAngles;
		// The 11.5-degree offset cancels the slow-down. The 75 steps with angles -28.5 + 0.01 *
		// (74 + ... + k) add up to -731.5 degrees, which is two full turns minus 11.5, so the
		// wheel ends at rwdIndx * 36.
		eulerAngles.z = m_rwdIndx * 36 + 11.5f;
		wheelRot.eulerAngles = eulerAngles;
		m_wheel.transform.rotation = wheelRot;
		this.gameObject.transform.DOMoveX(
			this.gameObject.transform.localPosition.x,
			10f
		).OnUpdate(() => {
			if(m_frameCnt > 0){
				m_frameCnt--;
				m_rotationAngle = m_rotationAngle + (0.01f * m_frameCnt);
				m_wheel.transform.Rotate(0f, 0f, m_rotationAngle);
				// When the step count reaches 0, the kill skips OnComplete so ShowRwd runs once.
				// If the tween times out first, OnComplete calls ShowRwd.
				if(m_frameCnt == 0) {
					DOTween.Kill(this.gameObject.transform, false);
					ShowRwd();
				}
			}
		}).OnComplete(ShowRwd);
	}
	
	private void ShowRwd() {
		m_frameCnt = 0;
		m_rotationAngle = 0f;
		Quaternion wheelRot = m_wheel.transform.rotation;
		Vector3 eulerAngles = wheelRot.eulerAngles;
		// Snaps the wheel exactly to the result, removing any drift that builds up from the
		// per-frame rotations.
		eulerAngles.z = m_rwdIndx * 36;
		wheelRot.eulerAngles = eulerAngles;
		m_wheel.transform.rotation = wheelRot;
		m_rwdTxt.GetComponent<SpriteRenderer>().sprite = m_rwdTxts[m_rwdIndx];
		m_rwdTxt.transform.localPosition = m_wheel.transform.localPosition;
		m_rwdTxt.SetActive(true);
		// Alpha is reset because the previous spin's fade left the sprite fully transparent.
		m_rwdTxt.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		// The text rises 75 units over one second while fading out in the second half. When the
		// rise ends, the text is hidden, the spin button is re-saturated if spins remain, the
		// close button is enabled and the spinning flag is cleared.
		m_rwdTxt.transform.DOMoveY(m_wheel.transform.localPosition.y + 75f, 1f).SetEase(Ease.InOutQuad).OnComplete(() => {
			m_rwdTxt.SetActive(false);
			if(Global.spinRem > 0)
				m_spinBtn.GetComponent<ButtonHandler>().Saturate();
			m_closeBtn.GetComponent<ButtonHandler>().EnableBtn();
			m_isWheelSpinning = false;
		});
		m_rwdTxt.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.5f);
		m_rwdTxt.GetComponent<AudioSource>().Play();
		GameObject.Find("GameHandler").GetComponent<GameHandler>().CollectSpinWheelBonus(m_rwd);
	}

	/// <summary>
	/// Nulling m_timer makes Update stop writing countdown text before the close callback runs.
	/// </summary>
	private void ClosePopup() {
		Destroy(m_closeBtn);
		m_closeBtn = null;
		Destroy(m_spinBtn);
		m_spinBtn = null;
		Destroy(m_wheel);
		m_wheel = null;
		Destroy(m_timer);
		m_timer = null;
		for(int i = 0; i < m_dayIndicator.Length; i++) {
			Destroy(m_dayIndicator[i]);
			m_dayIndicator[i] = null;
		}
		Destroy(m_wheelPin);
		m_wheelPin = null;
		Destroy(m_spinCounter);
		m_spinCounter = null;
		Destroy(m_rwdTxt);
		m_rwdTxt = null;
		m_closeCb();
	}
}
