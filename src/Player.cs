/*
 * Runs one seat at a poker table. Init builds the seat's display objects: a glow, the name, a
 * picture, a turn timer, a status label, a bet chip animation with its amount label, and the chip
 * balance. Every other method uses these objects, so Init must run first. DealCards builds the
 * cards from the cards string, Reset clears them between deals, and Kill takes the whole seat
 * down. InitBet, Call and Raise move chips from chips into bet and play the GAF chip animation.
 * MoveChipsToPot, InitRwd and MoveChipsToProfile play later sequences, and OnBetChipsAnimStop
 * hides the chips afterwards. For the local player the same actions also change shared Global
 * counters such as chipBalance, xp, totalHands and bestBet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using GAF.Core;
using GAFInternal.Core;
using Facebook.Unity;

public class Player : MonoBehaviour {

    public int bigBlind;
    public int smallBlind;
    /// <summary>
    /// Chips this seat has put in. InitBet replaces it, Call and Raise add to it, and only Reset
    /// with Global.gameId &lt;= 0 clears it, so it is not cleared between betting rounds.
    /// </summary>
    public long bet;
    /// <summary>
    /// The seat's stack. UpdateChipBalance shows it in short form under the seat.
    /// </summary>
    public long chips;
    public string name = string.Empty;
    /// <summary>
    /// Init parses this as a long, so it must be numeric or long.Parse throws. Values &lt;= 0 get
    /// their picture from GameHandler.SetProfPic, and positive values are sent to the Facebook
    /// Graph API as a user id.
    /// </summary>
    public string id = "0";
    /// <summary>
    /// Chooses the bet label offset in Update and the card positions and rotation from Settings. It
    /// also names each card "Card" + seatNo so that Kill can find leftover cards by name.
    /// </summary>
    public int seatNo = -1;
    /// <summary>
    /// -1 means no action shown, and 0, 1, 2 and 3 match the CALL, CHECK, RAISE and FOLD texts set
    /// by Init and by the action methods.
    /// </summary>
    public int status = -1;
    /// <summary>
    /// Comma-separated entries of the form "x-n". The text before the dash goes to Card.SetCard,
    /// and n (0 to 11) picks the suit sprite by n mod 4, so "x-6" becomes a spade.
    /// </summary>
    public string cards = string.Empty;

    private bool m_isMe;
    private GameObject m_name;
    private GameObject m_profPic;
    private System.Collections.Generic.List<GameObject> m_cards;
    private GameObject m_betChips;
    private GameObject m_betChipsTxt;
    private GameObject m_chipBalance;
    private GameObject m_timer;
    private GameObject m_status;
    private Vector3 m_potPos;
    /// <summary>
    /// The amount that the latest Call or Raise moved from chips to bet, after capping at the
    /// stack. UpdatedChips exposes it, and MoveChipsToPot and Reset set it back to 0.
    /// </summary>
    private long m_updatedChips;
    [SerializeField]
    AudioClip m_betChipsSnd;
    [SerializeField]
    AudioClip m_rwdChipsSnd;
    private GameObject m_bg;
    /// <summary>
    /// Counts deals on this seat that have not been cleaned yet. DealCards increments it, and Reset
    /// decrements it but never below 0.
    /// </summary>
    private int m_gameId;
    /// <summary>
    /// Set by DealCards so that its own Reset call cleans up even while Global.gameId &gt; 0. Reset
    /// clears it again.
    /// </summary>
    private bool m_forceClean;

    /// <summary>
    /// Reads name, id, seatNo and status, so the caller must set those fields before calling Init.
    /// Every child object is made from uiElementPrefab and configured through UIElement.SetUI.
    /// </summary>
    public void Init(Sprite spr, GameObject uiElementPrefab, Font fnt, Material fntMat, bool isMe, Sprite timerSpr, GameObject betChipsAnim, Sprite bgSpr) {
        // Depends on a scene object named exactly "GameHandler". If it is missing, Find returns
        // null and this line throws.
        this.gameObject.transform.parent = GameObject.Find("GameHandler").transform;
        this.gameObject.GetComponent<SpriteRenderer>().sprite = spr;
        this.m_isMe = isMe;

        //Set Shadow or Glow
        this.m_bg = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_bg.transform.parent = this.gameObject.transform;
        this.m_bg.transform.localPosition = new Vector3(0, 0, 0);
        this.m_bg.GetComponent<UIElement>().SetUI(bgSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        // The glow starts fully transparent and inactive. StartTimer fades it in and EndTimer
        // fades it out.
        this.m_bg.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0);
        this.m_bg.SetActive(false);

        //Set Player Name
        this.m_name = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_name.transform.parent = this.gameObject.transform;
        // The omaha layout and the local player's larger panel each use their own offsets. The
        // same pattern repeats for the picture, the status label and the balance label below.
        if (Global.gameType == "omaha") {
            this.m_name.transform.localPosition = new Vector3(m_isMe ? -56 : -40, m_isMe ? 77 : 55, 0);
        } else {
            this.m_name.transform.localPosition = new Vector3(m_isMe ? -78 : -40, m_isMe ? 53 : 50, 0);
        }
        this.m_name.GetComponent<UIElement>().SetUI(null, name, new Vector3(0, 0, -1), fnt, fntMat, new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f), m_isMe ? 20 : 16, "left", 10);

        //Set Player Profile Picture
        this.m_profPic = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_profPic.transform.parent = this.gameObject.transform;
        this.m_profPic.transform.localScale = new Vector3(0.35f, 0.35f, 1);
        if (m_isMe) {
            this.m_profPic.GetComponent<UIElement>().SetUI(Global.profPic, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        } else if (long.Parse(id) <= 0) {
            GameObject.Find("GameHandler").GetComponent<GameHandler>().SetProfPic(m_profPic, id, name);
        } else {
            // With redirect=false, the Graph picture endpoint returns JSON holding data.url
            // instead of the image itself. GetUserProfPic then downloads that url.
            FB.API("/" + this.id + "/picture?redirect=false&type=square&width=200&height=200", HttpMethod.GET, GetUserProfPic);
        }
        if (m_isMe) {
            // Records the local player's seat globally. This happens only for the local seat.
            Global.mySeatNo = seatNo;
            if (Global.gameType == "omaha") {
                this.m_profPic.transform.localPosition = new Vector3(-56, 14, -1);
            } else {
                this.m_profPic.transform.localPosition = new Vector3(-54, -10, -1);
            }
        } else {
            if (Global.gameType == "omaha") {
                this.m_profPic.transform.localPosition = new Vector3(0, -1, -1);
            } else {
                this.m_profPic.transform.localPosition = new Vector3(-2, -9, -1);
            }
        }

        //Set Timer
        this.m_timer = GameObject.Instantiate(uiElementPrefab, new Vector3(base.gameObject.transform.localPosition.x - (base.gameObject.GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2) - 15, base.gameObject.transform.localPosition.y - (base.gameObject.GetComponent<SpriteRenderer>().sprite.bounds.size.y / 2) + 10, 0), Quaternion.identity);
        this.m_timer.GetComponent<UIElement>().SetUI(timerSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        this.m_timer.SetActive(false);

        //Set Status
        this.m_status = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_status.transform.parent = this.gameObject.transform;
        if (Global.gameType == "omaha") {
            this.m_status.transform.localPosition = new Vector3(m_isMe ? -53 : 0, m_isMe ? -61 : -82, 0);
        } else {
            this.m_status.transform.localPosition = new Vector3(0, m_isMe ? -85 : -80, 0);
        }
        // The text starts as a single space, then is replaced from status. Any status outside 0 to
        // 3 leaves it blank.
        this.m_status.GetComponent<UIElement>().SetUI(null, " ", new Vector3(0, 0, -1), fnt, fntMat, new Color(255 / 255, 255 / 255, 255 / 255, 255 / 255), 20, "center", 10);
        if (status == 0) {
            this.m_status.GetComponent<UIElement>().UpdateTxt("CALL");
        } else if (status == 1) {
            this.m_status.GetComponent<UIElement>().UpdateTxt("CHECK");
        } else if (status == 2) {
            this.m_status.GetComponent<UIElement>().UpdateTxt("RAISE");
        } else if (status == 3) {
            this.m_status.GetComponent<UIElement>().UpdateTxt("FOLD");
        }

        //Set BetChips
        this.m_betChips = betChipsAnim;
        this.m_betChips.AddComponent<AudioSource>().playOnAwake = false;
        this.m_betChips.SetActive(false);
        // Kill removes this handler again.
        this.m_betChips.GetComponent<GAFMovieClip>().on_stop_play += OnBetChipsAnimStop;

        //Set BetChips Text
        this.m_betChipsTxt = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_betChipsTxt.GetComponent<UIElement>().SetUI(null, "0", new Vector3(0, 0, -1), fnt, fntMat, new Color(255 / 255, 255 / 255, 255 / 255, 255 / 255), 20, "center", 10);
        this.m_betChipsTxt.SetActive(false);

        //Set Chips Balance
        this.m_chipBalance = GameObject.Instantiate(uiElementPrefab, Vector3.zero, Quaternion.identity);
        this.m_chipBalance.transform.parent = this.gameObject.transform;
        if (Global.gameType == "omaha") {
            this.m_chipBalance.transform.localPosition = new Vector3(m_isMe ? -53 : 0, m_isMe ? -34 : -51, 0);
        } else {
            this.m_chipBalance.transform.localPosition = new Vector3(0, m_isMe ? -57 : -56, 0);
        }
        this.m_chipBalance.GetComponent<UIElement>().SetUI(null, " ", new Vector3(0, 0, -1), fnt, fntMat, new Color(255 / 255, 255 / 255, 255 / 255, 255 / 255), 20, "center", 10);
        UpdateChipBalance();
    }

    /// <summary>
    /// When the chip animation stops on a sequence other than indices 0, 1 or 3, the chips are
    /// hidden and the label is reset to "0". Stopping on those three indices leaves the chips on
    /// show.
    /// </summary>
    void OnBetChipsAnimStop(IGAFMovieClip gaf) {
        if ((gaf.getCurrentSequenceIndex() != 0) && (gaf.getCurrentSequenceIndex() != 1) && (gaf.getCurrentSequenceIndex() != 3)) {
            this.m_betChips.SetActive(false);
            UpdateBetChips(0, string.Empty);
        }
    }

    /// <summary>
    /// Each frame, while the chips or their label are visible, this keeps the label beside the
    /// animation's first child. The offset is +25 in x for seats 0 and 3 to 6, -30 for seats 1 and
    /// 2, and always +10 in y. Any other seatNo leaves the label where it is.
    /// </summary>
    void Update() {
        if ((this.m_betChips != null) && (this.m_betChipsTxt != null)) {
            if ((this.m_betChips.activeSelf) || (this.m_betChipsTxt.activeSelf)) {
                if (this.seatNo == 0) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x + 25f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 1) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x - 30f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 2) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x - 30f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 3) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x + 25f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 4) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x + 25f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 5) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x + 25f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                } else if (this.seatNo == 6) {
                    this.m_betChipsTxt.transform.localPosition = new Vector3(((this.m_betChips.transform.GetChild(0)).transform.localPosition.x + 25f), ((this.m_betChips.transform.GetChild(0)).transform.localPosition.y + 10f), -1);
                }
                (this.m_betChipsTxt.transform.GetChild(0)).GetComponent<TextMesh>().color = new Color(1, 1, 1, (this.m_betChips.transform.GetChild(0)).GetComponent<MeshFilter>().mesh.colors[0].a);
                // Makes the label follow the chips' active state. Turning the label on waits about
                // 0.1 s so the chips appear first, while turning it off happens at once.
                if (this.m_betChipsTxt.activeSelf != this.m_betChips.activeSelf) {
                    if (!this.m_betChipsTxt.activeSelf) {
                        // A 0.1 s tween of the seat to its own local z, used only for its
                        // OnComplete callback.
                        this.gameObject.transform.DOMoveZ(this.gameObject.transform.localPosition.z, 0.1f).OnComplete(() => {
                            this.m_betChipsTxt.SetActive(this.m_betChips.activeSelf);
                        });
                    } else {
                        this.m_betChipsTxt.SetActive(this.m_betChips.activeSelf);
                    }
                }
            }
        }
    }

    void GetUserProfPic(IGraphResult res) {
        // Continues only when the Graph result came with a texture. It then takes data.url from
        // the result and downloads it.
        if (res.Texture != null) {
            var dict = res.ResultDictionary["data"] as IDictionary;
            string url = dict["url"] as string;
            StartCoroutine(GetProfilePic(url));
        }
    }

    /// <summary>
    /// Downloads the image with WWW and turns it into a sprite with a centre pivot and 1 pixel per
    /// unit. A 200x200 image, scaled by the 0.35 set in Init, covers 70x70 units.
    /// </summary>
    IEnumerator GetProfilePic(string url) {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        this.m_profPic.GetComponent<UIElement>().SetUI(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1), string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        this.StopCoroutine("GetProfilePic");
        www.Dispose();
    }

    /// <summary>
    /// Posts an opening bet. It sets bet to the amount instead of adding to it, takes the amount
    /// out of chips, and plays seq1 from frame 1 with the bet sound. For the local player it also
    /// counts a hand and may raise Global.bestBet.
    /// </summary>
    public void InitBet(long betChips) {
        this.bet = betChips;
        this.chips -= this.bet;
        if (m_isMe) {
            Global.chipBalance -= this.bet;
        }
        UpdateBetChips(betChips);
        this.m_betChips.SetActive(true);
        this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq1", true);
        this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
        UpdateChipBalance();
        this.m_betChips.GetComponent<AudioSource>().clip = this.m_betChipsSnd;
        if (Global.sfxMute == 0) {
            this.m_betChips.GetComponent<AudioSource>().Play();
        }
        if (m_isMe) {
            Global.totalHands++;
            if (Global.bestBet < this.bet) {
                Global.bestBet = this.bet;
            }
        }
    }

    /// <summary>
    /// Builds one card per entry in cards. Card i waits (delay / 2) * (i + 1) before moving, so
    /// with delay 0.5 the waits are 0.25, 0.5 and 0.75. A delay of 0 is treated as 0.5. A delay of
    /// -50 places the cards at once without any tweens.
    /// </summary>
    public void DealCards(GameObject cardPrefab, Sprite heart, Sprite diamond, Sprite spade, Sprite club, Sprite back, float delay) {
        // If an earlier deal is still counted, that deal is cleaned first. m_forceClean makes
        // Reset run even during a game.
        if (this.m_gameId > 0) {
            this.m_forceClean = true;
            Reset();
        }
        this.m_gameId++;
        this.m_cards = new System.Collections.Generic.List<GameObject>();
        // Used as the sprite when a suit number is outside 0 to 11. In that case the card gets
        // this empty sprite, or the previous card's suit.
        Sprite img = new Sprite();
        string[] card;
        string[] myCards = this.cards.Split(char.Parse(","));
        if (delay == 0) {
            delay = 0.5f;
        }
        for (int i = 0; i < myCards.Length; i++) {
            card = myCards[i].Split(char.Parse("-"));
            if ((card[1] == "0") || (card[1] == "4") || (card[1] == "8")) {
                img = heart;
            } else if ((card[1] == "1") || (card[1] == "5") || (card[1] == "9")) {
                img = diamond;
            } else if ((card[1] == "2") || (card[1] == "6") || (card[1] == "10")) {
                img = spade;
            } else if ((card[1] == "3") || (card[1] == "7") || (card[1] == "11")) {
                img = club;
            }

            this.m_cards.Add(GameObject.Instantiate(cardPrefab, new Vector3(), Quaternion.identity));
            // Each card sorts one above the one before it, starting at the seat's own order, so
            // later cards draw on top.
            this.m_cards[i].GetComponent<SpriteRenderer>().sortingOrder = this.gameObject.GetComponent<SpriteRenderer>().sortingOrder + i;
            // The local player's cards are children of the seat and are shown face up. Other
            // seats' cards stay unparented, get the back sprite, and pass the real suit sprite on
            // for a later FlipCard.
            if (m_isMe) {
                this.m_cards[i].transform.parent = this.gameObject.transform;
                this.m_cards[i].GetComponent<Card>().SetCard(img, card[0], null, int.Parse(card[1]), 1.0f, 1, (delay / 2) * (i + 1), true, "Card" + seatNo);
            } else {
                this.m_cards[i].GetComponent<Card>().SetCard(back, card[0], img, int.Parse(card[1]), 1.0f, 1, (delay / 2) * (i + 1), true, "Card" + seatNo);
            }
            // Start point. The local player's cards use x = -seat x and y = |seat y| + 70, except
            // that a seat y above 140 gives y = -100. For example, a seat at (-50, -200) gives
            // local (50, 270). Cards for other seats start at (0, 140).
            this.m_cards[i].transform.localPosition = new Vector3(m_isMe ? base.gameObject.transform.localPosition.x * -1 : 0f, m_isMe ? (base.gameObject.transform.localPosition.y < 0 ? base.gameObject.transform.localPosition.y * -1 : (base.gameObject.transform.localPosition.y > 140 ? -170 : base.gameObject.transform.localPosition.y)) + 70 : 140, 0f);
            this.m_cards[i].transform.localScale = new Vector3(0.2f, 0.2f, 1);
            if (m_isMe) {
                if (delay == -50) {
                    // Instant layout for the local player. In omaha, cards 0 and 1 go to x 15 and
                    // 65 at y 20, and cards 2 and 3 reuse those x values (from i % 2) in a row at
                    // y -43. In hold'em the cards sit in a row at y -10, with x = 15 + 50i.
                    this.m_cards[i].transform.localScale = new Vector3(1, 1, 1);
                    if (Global.gameType == "omaha") {
                        if ((i == 0) || (i == 1)) {
                            this.m_cards[i].transform.localPosition = new Vector3(15 + (i * 50), 20, 0);
                        } else {
                            this.m_cards[i].transform.localPosition = new Vector3(15 + ((i % 2) * 50), -43, 0);
                        }
                    } else {
                        this.m_cards[i].transform.localPosition = new Vector3(15 + (i * 50), -10, 0);
                    }
                } else {
                    // Animated version of the same offsets. The targets come from the seat's
                    // localPosition, but DOMove moves in world space.
                    this.m_cards[i].transform.DOScale(1, delay).SetDelay(((delay / 2) * (i + 1)));
                    if (Global.gameType == "omaha") {
                        if ((i == 0) || (i == 1)) {
                            this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 15 + (i * 50), base.gameObject.transform.localPosition.y + 20, 0), delay).SetDelay(((delay / 2) * (i + 1)));
                        } else {
                            this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 15 + ((i % 2) * 50), base.gameObject.transform.localPosition.y - 43, 0), delay).SetDelay(((delay / 2) * (i + 1)));
                        }
                    } else {
                        this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 15 + (i * 50), base.gameObject.transform.localPosition.y - 10, 0), delay).SetDelay(((delay / 2) * (i + 1)));
                    }
                }
            } else {
                if (delay == -50) {
                    this.m_cards[i].transform.localScale = new Vector3(0.6f, 0.6f, 1);
                    // Settings supplies a list of positions for the seat, indexed by card, and one
                    // rotation for the seat. The list must hold at least as many positions as the
                    // seat has cards.
                    this.m_cards[i].transform.localPosition = Settings.GetInstance.GetCardPos(this.seatNo)[i];
                    this.m_cards[i].transform.Rotate(new Vector3(0, 0, Settings.GetInstance.GetCardRotation(this.seatNo)));
                } else {
                    this.m_cards[i].transform.DOScale(0.6f, delay).SetDelay(((delay / 2) * (i + 1)));
                    this.m_cards[i].transform.DOMove(Settings.GetInstance.GetCardPos(this.seatNo)[i], delay).SetDelay(((delay / 2) * (i + 1)));
                    this.m_cards[i].transform.DORotate(new Vector3(0, 0, Settings.GetInstance.GetCardRotation(this.seatNo)), delay).SetDelay(((delay / 2) * (i + 1)));
                }
            }
        }
    }

    /// <summary>
    /// Highlights the seat by scaling it to 1.1 and fading the glow in over 0.3 s, then shows the
    /// timer. The timer shrinks vertically to zero over 11.7 s after a 0.3 s wait, so the bar
    /// empties 12 s after the call. The local player's seat also plays its own AudioSource, which
    /// must exist on the seat.
    /// </summary>
    public void StartTimer() {
        this.gameObject.transform.DOScale(1.1f, 0.3f).SetEase(Ease.OutBack);
        this.m_bg.SetActive(true);
        this.m_bg.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f).OnComplete(() => {
            this.m_timer.SetActive(true);
        });
        this.m_timer.transform.DOScaleY(0, 11.7f).SetDelay(0.3f);
        if ((this.m_isMe) && (Global.sfxMute == 0)) {
            this.gameObject.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Kills the running tweens on the timer, the seat and the glow without completing them, so an
    /// unfinished StartTimer cannot reopen the glow later. Passing canAnimate false snaps
    /// everything back at once, which Kill uses. The timer is set back to full scale so the next
    /// StartTimer starts from a full bar.
    /// </summary>
    public void EndTimer(bool canAnimate = true) {
        this.m_timer.transform.DOKill(false);
        this.gameObject.transform.DOKill(false);
        DOTween.Kill(this.m_bg.GetComponent<SpriteRenderer>(), false);
        if (canAnimate) {
            this.gameObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            this.m_bg.GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).OnComplete(() => {
                this.m_bg.SetActive(false);
            });
        } else {
            this.gameObject.transform.localScale = new Vector3(1, 1, 1);
            this.m_bg.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            this.m_bg.SetActive(false);
        }
        this.m_timer.transform.localScale = new Vector3(1, 1, 1);
        this.m_timer.SetActive(false);
        if (this.m_isMe) {
            this.gameObject.GetComponent<AudioSource>().Stop();
        }
    }

    public void Call() {
        EndTimer();
        // For the local player, the first chips put in during a hand (bet still 0) count as a hand
        // played.
        if ((this.m_isMe) && (this.bet <= 0)) {
            Global.totalHands++;
        }
        this.m_status.GetComponent<UIElement>().UpdateTxt("CALL");
        this.status = 0;
        // Puts in what is needed to reach Global.roundRaise, capped at the stack. For example,
        // roundRaise 200, bet 50 and chips 100 need 150, which is capped to 100, leaving bet 150
        // and chips 0.
        this.m_updatedChips = Global.roundRaise - this.bet;
        if (this.m_updatedChips > this.chips) {
            this.m_updatedChips = this.chips;
        }
        this.bet += this.m_updatedChips;
        this.chips -= this.m_updatedChips;
        if (m_isMe) {
            Global.chipBalance -= this.m_updatedChips;
        }
        UpdateChipBalance();
        // Before the flop the label shows the whole bet. In later rounds it shows the label's
        // current value plus the chips just added, because bet keeps the totals from earlier
        // rounds.
        long chps = (Global.isPreFlopBettingRound ? this.bet : this.m_betChipsTxt.GetComponent<UIElement>().GetTxtValue() + this.m_updatedChips);
        UpdateBetChips(chps);
        // If no chips are on show yet, seq1 is played. If chips are already out, seq2 is played
        // instead.
        if (!this.m_betChips.activeSelf) {
            this.m_betChips.SetActive(true);
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq1", true);
        } else {
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq2", true);
        }
        this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
        this.m_betChips.GetComponent<AudioSource>().clip = this.m_betChipsSnd;
        if (Global.sfxMute == 0) {
            this.m_betChips.GetComponent<AudioSource>().Play();
        }
        if (this.m_isMe) {
            Global.xp += GameSettings.GetInstance.GetCallXPForRoom(Global.currentRoomIndx);
            if (Global.bestBet < this.bet) {
                Global.bestBet = this.bet;
            }
        }
    }

    public void Check() {
        EndTimer();
        this.m_status.GetComponent<UIElement>().UpdateTxt("CHECK");
        this.status = 1;
        if (this.m_isMe) {
            Global.xp += GameSettings.GetInstance.GetCheckXPForRoom(Global.currentRoomIndx);
        }
    }

    /// <summary>
    /// Works out its amount exactly as Call does, from Global.roundRaise minus bet and capped at
    /// chips. Global.roundRaise must therefore already hold the new level before this is called.
    /// </summary>
    public void Raise(long betChips) {
        EndTimer();
        if ((this.m_isMe) && (this.bet <= 0)) {
            Global.totalHands++;
        }
        this.m_status.GetComponent<UIElement>().UpdateTxt("RAISE");
        this.status = 2;
        this.m_updatedChips = Global.roundRaise - this.bet;
        if (this.m_updatedChips > this.chips) {
            this.m_updatedChips = this.chips;
        }
        this.bet += this.m_updatedChips;
        this.chips -= this.m_updatedChips;
        if (m_isMe) {
            Global.chipBalance -= this.m_updatedChips;
        }
        UpdateChipBalance();
        long chps = (Global.isPreFlopBettingRound ? this.bet : this.m_betChipsTxt.GetComponent<UIElement>().GetTxtValue() + this.m_updatedChips);
        UpdateBetChips(chps);
        if (!this.m_betChips.activeSelf) {
            this.m_betChips.SetActive(true);
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq1", true);
        } else {
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq2", true);
        }
        this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
        this.m_betChips.GetComponent<AudioSource>().clip = this.m_betChipsSnd;
        if (Global.sfxMute == 0) {
            this.m_betChips.GetComponent<AudioSource>().Play();
        }
        if (this.m_isMe) {
            Global.xp += GameSettings.GetInstance.GetRaiseXPForRoom(Global.currentRoomIndx);
            if (Global.bestBet < this.bet) {
                Global.bestBet = this.bet;
            }
        }
    }

    public void Fold() {
        EndTimer();
        this.m_status.GetComponent<UIElement>().UpdateTxt("FOLD");
        this.status = 3;
        // Fold XP is granted only when Global.foldClicked is set. The flag is then cleared, so
        // each click earns XP once.
        if ((this.m_isMe) && (Global.foldClicked)) {
            Global.xp += GameSettings.GetInstance.GetFoldXPForRoom(Global.currentRoomIndx);
            Global.foldClicked = false;
        }
    }

    public void UpdateStatusToNone() {
        // Clears any status below 3, including -1, but leaves FOLD showing until Reset.
        if (this.status < 3) {
            this.m_status.GetComponent<UIElement>().UpdateTxt(" ");
            this.status = -1;
        }
    }

    /// <summary>
    /// Sends the shown chips to the pot with seq3 and clears m_updatedChips. The seat's bet and
    /// chips do not change.
    /// </summary>
    public void MoveChipsToPot(Vector3 pos) {
        this.m_potPos = pos;
        this.m_updatedChips = 0;
        if (this.m_betChips.activeSelf) {
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq3", true);
            this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
        }
    }

    /// <summary>
    /// A non-empty prefix is put in front of the amount on the label, and the label is raised by 10.
    /// Reset moves it back.
    /// </summary>
    public void InitRwd(long rwd, string prefix) {
        // Adds the reward to the stack, and for the local player to Global.chipBalance, then shows
        // it on the label and plays seq4.
        if (prefix != string.Empty) {
            this.m_betChipsTxt.transform.GetChild(0).localPosition = new Vector3(0, 10, -1);
        }
        this.chips += rwd;
        if (m_isMe) {
            Global.chipBalance += rwd;
        }
        UpdateChipBalance();
        UpdateBetChips(rwd, prefix);
        if (!this.m_betChips.activeSelf) {
            this.m_betChips.SetActive(true);
        }
        this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq4", true);
        this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
    }

    /// <summary>
    /// Plays seq5 with the reward sound, but only if the chips are currently on show.
    /// </summary>
    public void MoveChipsToProfile() {
        if (this.m_betChips.activeSelf) {
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq5", true);
            this.m_betChips.GetComponent<GAFMovieClip>().gotoAndPlay(1);
            this.m_betChips.GetComponent<AudioSource>().clip = this.m_rwdChipsSnd;
            if (Global.sfxMute == 0) {
                this.m_betChips.GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Does nothing while Global.gameId &gt; 0. Otherwise it lays the cards flat beside the seat at
    /// z -2, with card 0 at x - 26 and every other card at x + 26, and flips each one.
    /// </summary>
    public void FlipCards() {
        if (Global.gameId > 0) {
            return;
        }
        if (this.m_cards != null) {
            for (int i = 0; i < this.m_cards.Count; i++) {
                this.m_cards[i].transform.DOMove(new Vector3((i == 0 ? this.gameObject.transform.localPosition.x - 26 : this.gameObject.transform.localPosition.x + 26), this.gameObject.transform.localPosition.y, -2), 0.2f);
                this.m_cards[i].transform.DORotate(new Vector3(0, 0, 0), 0.2f);
                this.m_cards[i].GetComponent<Card>().FlipCard();
            }
        }
    }

    /// <summary>
    /// The parameter id is an index into m_cards and hides the field of the same name. It must be
    /// valid, with cards already dealt. The local player's card moves to the seat's y, others move
    /// to y + 10, and the card turns white.
    /// </summary>
    public void HighLightCard(int id) {
        if (Global.gameId > 0) {
            return;
        }
        if (m_isMe) {
            this.m_cards[id].transform.DOMoveY(base.gameObject.transform.localPosition.y, 0.2f);
        } else {
            this.m_cards[id].transform.DOMoveY(base.gameObject.transform.localPosition.y + 10, 0.2f);
        }
        this.m_cards[id].GetComponent<SpriteRenderer>().DOColor(Color.white, 0.2f);
    }

    /// <summary>
    /// The opposite of HighLightCard. The card moves down, by 20 for the local player and 10 for
    /// others, and turns gray. It is skipped while Global.gameId &gt; 0.
    /// </summary>
    public void DisableCard(int id) {
        if (Global.gameId > 0) {
            return;
        }
        if (m_isMe) {
            this.m_cards[id].transform.DOMoveY(base.gameObject.transform.localPosition.y - 20, 0.2f);
        } else {
            this.m_cards[id].transform.DOMoveY(base.gameObject.transform.localPosition.y - 10, 0.2f);
        }
        this.m_cards[id].GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.2f);
    }

    /// <summary>
    /// Needs exactly four dealt cards. The two chosen cards form the top row at y + 20, and for
    /// other seats they are flipped face up. The other two shrink to 0.7, turn gray and fill a row
    /// 38 below, 40 apart. For the local player with ids 1 and 3, card 0 lands at x + 20 and card 2
    /// at x + 60.
    /// </summary>
    public void FlipAndHighLightCardsOmaha(int cardId1, int cardId2) {
        if (Global.gameId > 0) {
            return;
        }
        if (m_isMe) {
            int ctr = 0;
            for (int i = 0; i < 4; i++) {
                if (cardId1 == i) {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 15, base.gameObject.transform.localPosition.y + 20, this.m_cards[i].transform.localPosition.z), 0.2f);
                } else if (cardId2 == i) {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 65, base.gameObject.transform.localPosition.y + 20, this.m_cards[i].transform.localPosition.z), 0.2f);
                } else {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + (20 + (ctr * 40)), base.gameObject.transform.localPosition.y - 38, this.m_cards[i].transform.localPosition.z), 0.2f);
                    this.m_cards[i].transform.DOScale(new Vector3(0.7f, 0.7f, 1), 0.2f);
                    this.m_cards[i].GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.2f);
                    ctr++;
                }
            }
        } else {
            int ctr = 0;
            for (int i = 0; i < 4; i++) {
                this.m_cards[i].transform.DORotate(new Vector3(0, 0, 0), 0.2f);
                if (cardId1 == i) {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x - 25, base.gameObject.transform.localPosition.y + 20, -5), 0.2f);
                    this.m_cards[i].GetComponent<Card>().FlipCard();
                } else if (cardId2 == i) {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + 25, base.gameObject.transform.localPosition.y + 20, -5), 0.2f);
                    this.m_cards[i].GetComponent<Card>().FlipCard();
                } else {
                    this.m_cards[i].transform.DOMove(new Vector3(base.gameObject.transform.localPosition.x + ((ctr * 40) - 20), base.gameObject.transform.localPosition.y - 38, -5), 0.2f);
                    this.m_cards[i].GetComponent<Card>().FlipCard(null, 0.7f);
                    this.m_cards[i].GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.2f);
                    ctr++;
                }
            }
        }
    }

    /// <summary>
    /// Only the seat's stack changes. Unlike InitRwd, Global.chipBalance is left untouched even for
    /// the local player.
    /// </summary>
    public void AddChips(long chps) {
        this.chips += chps;
        UpdateChipBalance();
    }

    public void Reset() {
        // Runs only when DealCards forces it or when no game is active (Global.gameId <= 0). In
        // any other case the call does nothing.
        if ((this.m_forceClean) || (Global.gameId <= 0)) {
            if (this.m_gameId > 0) {
                this.m_gameId--;
            }
            this.m_forceClean = false;
            EndTimer();
            if (this.m_cards != null) {
                for (int i = 0; i < this.m_cards.Count; i++) {
                    GameObject.Destroy(this.m_cards[i]);
                    this.m_cards[i] = null;
                }
            }
            this.m_cards = null;
            // Cards, bet and status are cleared only outside a game. A forced reset inside
            // DealCards keeps the new cards string it is about to deal.
            if (Global.gameId <= 0) {
                this.cards = string.Empty;
                this.bet = 0;
                this.status = -1;
            }
            this.m_updatedChips = 0;
            this.m_status.GetComponent<UIElement>().UpdateTxt(" ");
            this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq1", false);
            this.m_betChips.GetComponent<GAFMovieClip>().gotoAndStop(1);
            this.m_betChips.SetActive(false);
            this.m_betChipsTxt.SetActive(false);
            // Undoes the 10-unit lift that InitRwd applies for a prefixed label.
            this.m_betChipsTxt.transform.GetChild(0).localPosition = new Vector3(0, 0, -1);
        }
    }

    public long UpdatedChips {
        get {
            return (this.m_updatedChips);
        }
    }

    /// <summary>
    /// Numbers below 10000 are shown exactly. Larger ones are floored to one decimal with K, or to
    /// three decimals with M, B or T. For example, 12345 becomes floor(123.45) / 10 = "12.3K", and
    /// 2500000 becomes "2.5M". The math is done in float.
    /// </summary>
    void UpdateChipBalance() {
        float chp = chips;
        string chipsStr = string.Empty;
        if (chp < 10000f) {
            chipsStr = chp.ToString();
        } else if (chp < 1000000f) {
            chipsStr = Mathf.Floor(chp / 1000f * 10f) / 10f + "K";
        } else if (chp < 1000000000f) {
            chipsStr = Mathf.Floor(chp / 1000000f * 1000f) / 1000f + "M";
        } else if (chp < 1000000000000f) {
            chipsStr = Mathf.Floor(chp / 1000000000f * 1000f) / 1000f + "B";
        } else {
            chipsStr = Mathf.Floor(chp / 1000000000000f * 1000f) / 1000f + "T";
        }
        if (this.m_chipBalance != null) {
            this.m_chipBalance.GetComponent<UIElement>().UpdateTxt(chipsStr);
        }
    }
    /// <summary>
    /// Uses the same short form as the chip balance, with prefix in front.
    /// </summary>
    void UpdateBetChips(long chps, string prefix = "") {
        float chp = chps;
        string chipsStr = string.Empty;
        if (chp < 10000f) {
            chipsStr = chp.ToString();
        } else if (chp < 1000000f) {
            chipsStr = Mathf.Floor(chp / 1000f * 10f) / 10f + "K";
        } else if (chp < 1000000000f) {
            chipsStr = Mathf.Floor(chp / 1000000f * 1000f) / 1000f + "M";
        } else if (chp < 1000000000000f) {
            chipsStr = Mathf.Floor(chp / 1000000000f * 1000f) / 1000f + "B";
        } else {
            chipsStr = Mathf.Floor(chp / 1000000000000f * 1000f) / 1000f + "T";
        }
        if (this.m_betChipsTxt != null) {
            this.m_betChipsTxt.GetComponent<UIElement>().UpdateTxt(prefix + chipsStr);
        }
    }

    /// <summary>
    /// Reads the amount back from the label text. After Kill, which clears the label, it returns 0.
    /// </summary>
    public long CurrentRoundBet {
        get {
            if (this.m_betChipsTxt != null) {
                return (this.m_betChipsTxt.GetComponent<UIElement>().GetTxtValue());
            } else {
                return 0;
            }
        }
    }

    /// <summary>
    /// Takes down everything Init and DealCards created. The supplied chip animation is kept: it is
    /// stopped on seq1, hidden and unsubscribed. The timer is ended without animation first, so no
    /// tween keeps running on the objects being destroyed.
    /// </summary>
    public void Kill() {
        EndTimer(false);
        Destroy(this.m_name);
        this.m_name = null;
        Destroy(this.m_profPic);
        this.m_profPic = null;
        if (this.m_cards != null) {
            for (int i = 0; i < this.m_cards.Count; i++) {
                GameObject.Destroy(this.m_cards[i]);
                this.m_cards[i] = null;
            }
        }
        this.m_cards = null;
        if (this.m_isMe) {
            // Catches cards still named "Card" + seatNo: under the seat for the local player, and
            // under GameHandler for others. Unity's Destroy takes effect at the end of the frame,
            // so childCount and the indices stay stable during the loop.
            for (int i = 0; i < this.gameObject.transform.childCount; i++) {
                if ((gameObject.transform.GetChild(i).GetComponent<Card>() != null) && (gameObject.transform.GetChild(i).gameObject.name == "Card" + this.seatNo)) {
                    GameObject.Destroy(gameObject.transform.GetChild(i).gameObject);
                }
            }
        } else {
            GameObject gameHandler = GameObject.Find("GameHandler");
            for (int i = 0; i < gameHandler.transform.childCount; i++) {
                if ((gameHandler.transform.GetChild(i).GetComponent<Card>() != null) && (gameHandler.transform.GetChild(i).gameObject.name == "Card" + this.seatNo)) {
                    GameObject.Destroy(gameHandler.transform.GetChild(i).gameObject);
                }
            }
        }
        Destroy(this.m_timer);
        this.m_timer = null;
        Destroy(this.m_status);
        this.m_status = null;
        Destroy(this.m_betChipsTxt);
        this.m_betChipsTxt = null;
        Destroy(this.m_chipBalance);
        this.m_chipBalance = null;
        this.m_betChips.GetComponent<GAFMovieClip>().setSequence("seq1", false);
        this.m_betChips.GetComponent<GAFMovieClip>().gotoAndStop(1);
        this.m_betChips.SetActive(false);
        this.m_betChips.GetComponent<GAFMovieClip>().on_stop_play -= OnBetChipsAnimStop;
    }
}
