/*
 * Runs the card game's scene. It owns the GameState, turns touch or mouse clicks into moves, and
 * animates card objects toward the positions their piles call for. Each frame, Update handles
 * input only while no UI window is open. It then restacks draw orders and colliders, queues cards
 * that are out of place, advances the queued moves and, once nothing is moving, clears flowers
 * holding four cards. Card objects are created once in NewGame and reused across games.
 * CardClicked applies scoring, PlayerPrefs XP and tutorial steps before it changes the state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

    // Prefabs
    public Transform[] flowerPositions;
    public Transform beeHivePosition, workingPilePosition, packPosition;
    public GameObject cardPrefab;
    public GameObject background;
    public UIControl uicontrol;

    public SpriteRenderer resetPackRenderer;
    public BoxCollider2D resetPackCollider;

    public GoogleAnalyticsV4 anal;

    /// <summary>
    /// Handed to uicontrol in Awake, so both work on the same instance; new games deal into this
    /// object instead of replacing it.
    /// </summary>
    private GameState state = new GameState();

    /// <summary>
    /// Cards whose move animation is running. Clicks are ignored while this list is non-empty, and
    /// flower clearing waits until it empties.
    /// </summary>
    private List<GameState.Card> currentlyMoving = new List<GameState.Card>();
    /// <summary>
    /// Seconds a move lasts. Cards queued in the same frame share moveStartTime, so they travel in
    /// lockstep.
    /// </summary>
    private float moveDelta = 0.25f;
    private float moveStartTime;

    /// <summary>
    /// Keyed by the suit character followed by a value from 0 to 12, as built in LoadCardFaces.
    /// </summary>
    private Dictionary<string, Sprite> cardFronts = new Dictionary<string, Sprite>();
    private Sprite cardBack;

    /// <summary>
    /// Scratch list, so DoMoving removes finished cards after it has iterated currentlyMoving
    /// rather than during the loop.
    /// </summary>
    private List<GameState.Card> toRemove = new List<GameState.Card>();

    /// <summary>
    /// Set after a fresh deal so that CheckIfCardNeedsMoving queues cards one at a time and they
    /// are dealt out in sequence; cleared once nothing is left to move.
    /// </summary>
    private bool dealMode;

    private AudioControl sfx;

    void Awake() {
        // Done in Awake so uicontrol holds the state before any Start runs.
        uicontrol.state = state;
        sfx = GetComponent<AudioControl>();
    }

    void Start() {
        // The save path must be set before NewGame(true, ...) calls RestoreState.
        state.saveName = Application.persistentDataPath + "/save.dat";
        // Faces must load before NewGame, which looks up every card's sprite in cardFronts.
        LoadCardFaces(PlayerPrefs.GetInt("card_back", 1), PlayerPrefs.GetInt("card_front", 1));
        NewGame(true, false);

        // Logging failures, including a missing anal, are ignored.
        try { 
            anal.LogScreen("BeehiveScreen");
        } catch {

        }
    }

    void Update() {
	    // While a window is open, clicks are dropped, but stacking and animation below still run.
	    if (!uicontrol.WindowIsOpen()) {
    		// Check for click on card
    		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
               // A ray with zero direction returns the collider under the point.
               var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero);

               if (hit) {
                   var card = state.FindCard(hit.transform.gameObject);
                   if (card!=null) {
                      CardClicked(hit.transform.gameObject);
                   } else if (hit.transform.gameObject == resetPackCollider.gameObject) {
                      ResetIfGood();
                   }
               }
    		} else if (Input.touchCount == 0 && Input.GetMouseButtonDown(0)) {
               var mousePos2D = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
               var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos2D), Vector2.zero);

               if (hit) {
                  var card = state.FindCard(hit.transform.gameObject);
                  if (card!=null) {
                    
                     CardClicked(hit.transform.gameObject);
                  } else if (hit.transform.gameObject == resetPackCollider.gameObject) {
                      ResetIfGood();
                  }
               }
           }
	    }    

       // Step order matters: restack, queue moves, animate, then check flowers. The flower check
       // waits for motion to end, so a flower's fourth card has landed before the flower
       // disappears.
       SetDrawOrders();

       CheckIfCardNeedsMoving();

       DoMoving();

       if (currentlyMoving.Count == 0) {
          FullFlowerCheck();
       }

       // The reset button is live only while the pack is empty and deals remain; the else branch
       // greys it again as soon as either condition stops holding.
       if (state.pack.Count == 0 && resetPackCollider.enabled == false && state.deals > 0) {
          resetPackCollider.enabled = true;
          resetPackRenderer.color = Color.white;
       } else if (resetPackCollider.enabled) {
           if (state.deals == 0 || state.pack.Count > 0) {
              resetPackCollider.enabled = false;
              resetPackRenderer.color = Color.gray;
           }
       }
    }

    // Button functions
    public void NewGame(bool load = false, bool tutor = false) {

        // With load true, a successful RestoreState skips dealing and keeps the saved layout.
        // Otherwise a fresh deal is made, and the very first run forces the tutorial.
        if (!load || !state.RestoreState()) {

            if (PlayerPrefs.GetInt("FirstRun", 1) == 1) {
                tutor = true;
                PlayerPrefs.SetInt("FirstRun", 0);
            }

            state.tutorialMode = tutor;

            if (tutor) {
                state.tutorialStep = 0;
                state.tutorialTalkStep = 0;
            }

            state.NewDeal(tutor);

            GameAnalEvent("new", tutor ? "tutor" : "normal");

            // Only fresh deals use dealMode, so a restored game moves all its cards out at once.
            dealMode = true;
        }

        uicontrol.MaybeShowAd(); 

        // Each card object is instantiated once, then rebound to its card and reset to the pack on
        // every new game.
        foreach (var card in state.fullDeck) {
            
            // Sort out objects
            if (card.gameObject == null) {
                var go = Instantiate(cardPrefab);
                go.transform.SetParent(background.transform);
                card.gameObject = go;
                card.anim = go.GetComponentInChildren<Animator>();
                card.transform = go.GetComponentInChildren<Transform>();
            }

            card.cic = card.gameObject.GetComponentInChildren<CardInstanceControl>();
            card.cic.collider = card.gameObject.GetComponentInChildren<BoxCollider2D>();
            card.cic.particles = card.gameObject.GetComponentInChildren<ParticleSystem>();
            // Pack cards start face down; all other cards start face up.
            card.faceUp = !state.pack.Contains(card);
            card.cic.renderer.enabled = true;
            // All colliders start off; SetDrawOrders at the end turns on only the cards that
            // should be clickable.
            card.cic.collider.enabled = false;
            card.cic.face = cardFronts[card.suit.ToString() + card.value.ToString()];
            card.cic.detail = card;
            card.cic.back = cardBack;

            if (card.faceUp) {
                card.cic.renderer.sprite = card.cic.face;
            } else {
                card.cic.renderer.sprite = card.cic.back;
            }

            // Discarded cards stay hidden, since a restored state may already contain some.
            card.cic.renderer.enabled = !state.discarded.Contains(card);

            // Move to position
            card.transform.position = packPosition.position;
            card.transform.localScale = packPosition.localScale;
        }

        SetDrawOrders();
    }

    /// <summary>
    /// The streak is kept unless resetStreak is set; the game is always freshly dealt, never
    /// loaded.
    /// </summary>
    public void NewGameFromMenu(bool resetStreak) {
        if (resetStreak)
            state.streak = 0;
          
        NewGame(false, false);
    }

    public void NewTutorGame() {
        NewGame(false, true);
    }

    public void CardClicked(GameObject cardGameObject) {
        // Clicks are ignored while any card is still moving.
        if (currentlyMoving.Count > 0)
            return;

        var card = state.FindCard(cardGameObject);

        // Face-down cards outside the pack cannot be played; a face-down pack card is handled as a
        // draw below.
        if (!card.faceUp && !state.pack.Contains(card)) {
            return;
        }

        if (BadTutorialMove(card)) {
            return;
        }

        // The cases are tried in order: a valid flower move, the top working-pile card into an
        // empty beehive, a draw from the pack, and otherwise a penalty.
        int flower = state.GetValidMoveFlower(card);
        if (flower >= 0) {

            // Scoring
            if (state.FindFlower(card) < 0) {
                AddScore(1000 * state.drawCount);
                UpXP(1);
            }

            MoveToFlower(card, flower);
            state.moves++;
            GameAnalEvent("move", "flower");
        } else if (state.beehive.Count == 0
                   && state.workingPile.Contains(card)
                   && state.workingPile[state.workingPile.Count - 1] == card) {
            state.MoveCardToBeehive(card);
            GameAnalEvent("move", "beehive");
        } else if (!card.faceUp) {
            state.moves++;
            state.Draw();
            // Drawing costs 100 per drawCount, for example -300 with drawCount 3; AddScore does
            // not multiply negative scores by the streak.
            AddScore(-100 * state.drawCount);
            GameAnalEvent("move", "draw");
        } else {
            card.anim.SetTrigger("BadMove");
            AddScore(-10);
            GameAnalEvent("move", "bad");
        }

    }

    /// <summary>
    /// Refreshes sprites in place after the card style preferences change, without moving any card;
    /// it relies on NewGame having bound every card's cic.
    /// </summary>
    public void ReloadFaces() {
        LoadCardFaces(PlayerPrefs.GetInt("card_back", 1), PlayerPrefs.GetInt("card_front", 1));

        foreach (var card in state.fullDeck) {
            card.cic.face = cardFronts[card.suit.ToString() + card.value.ToString()];
            card.cic.back = cardBack;

            if (card.faceUp) {
                card.cic.renderer.sprite = card.cic.face;
            } else {
                card.cic.renderer.sprite = card.cic.back;
            }

        }
    }

    // Game logic
    void ResetIfGood() {
        // In tutorial mode, a reset counts only while steps remain and the current step is Deck.
        // The step advances whether or not the reset counts, and once the steps run out, resets
        // are refused.
        bool goodReset = true;
        if (state.tutorialMode) {
            goodReset = false;
            if (state.tutorialStep < state.tutorInfo.tutorSteps.Length) {
                goodReset = state.tutorInfo.tutorSteps[state.tutorialStep] == TutorialInfo.ClickPosition.Deck;
                AdvanceTutorial();
                Debug.Log("tutorReset");
            }
        }

        if (goodReset) {
            Debug.Log("Reset pack");
            state.ResetPack();
            GameAnalEvent("move", "reset");
        }
    }

    // Card faces
    void LoadCardFaces(int back, int front) {
        cardBack = Resources.Load<Sprite>("Textures/cardback" + back);
        foreach (char suit in state.suits) {
            for (int value = 0; value < 13; value++) {
                string key = suit.ToString() + value.ToString();
                // Remove comes before Add so that a reload replaces existing keys; Dictionary.Add
                // would throw on a duplicate key.
                cardFronts.Remove(key);
                cardFronts.Add(key, Resources.Load<Sprite>("Textures/cards" + front + "/" + key));                
            }
        }
    }

    // Animations
    void CheckIfCardNeedsMoving() {

       // Moves are only planned when nothing is moving, so each batch finishes before the next one
       // is queued.
       if (currentlyMoving.Count == 0) {
            for (int i = 0; i < state.garden.Length; i++) {
                 Vector3 pileExtends = Vector3.zero;
                 foreach (var card in state.garden[i]) {
                    // Each flower card shifts right by one eighth of its collider width, adding up
                    // along the pile. The offset is added before the first card is placed, so even
                    // the first card is shifted.
                    pileExtends.x += card.cic.collider.size.x / 8f;
                    if (InitTransformIfNotCorrect(card, flowerPositions[i], pileExtends)) {
                       card.anim.SetTrigger("Roll");

                       // In deal mode the first card found out of place ends the scan, so one card
                       // is dealt per move.
                       if (dealMode)
                           break;
                    }
                }
                if (currentlyMoving.Count > 0 && dealMode)
                    break;
            }

           // The later piles are scanned only when deal mode has queued nothing so far, and always
           // outside deal mode.
           if (currentlyMoving.Count == 0 || !dealMode) {
               foreach (var card in state.beehive) {
                   if (InitTransformIfNotCorrect(card, beeHivePosition, Vector3.zero) && dealMode) {
                       break;
                   }
               }
           }

           if (currentlyMoving.Count == 0 || !dealMode) {
                for (int i = 0; i < state.workingPile.Count; i++) {
                    var card = state.workingPile[i];
                    if (InitTransformIfNotCorrect(card, workingPilePosition, Vector3.zero)) {
                        card.cic.renderer.sortingOrder = i;
                        card.cic.collider.enabled = i == state.workingPile.Count - 1;
                    }
                }

                // If exactly two cards are queued at this point, the second is dropped; it stays
                // out of place and is queued again on a later pass.
                if (currentlyMoving.Count == 2) {
                    currentlyMoving.RemoveAt(1);
                }
            }

           if (currentlyMoving.Count == 0 || !dealMode) {
               foreach (var card in state.pack) {
                   InitTransformIfNotCorrect(card, packPosition, Vector3.zero);
               }
           }


           // One slide sound plays per batch, not per card.
           if (currentlyMoving.Count > 0) {
               sfx.PlayClip("cardSlide");
           }
	   }

       // Deal mode ends on the first frame with nothing left to move.
       if (currentlyMoving.Count == 0)
          dealMode = false;
    }

    void DoMoving() {
        foreach (var card in currentlyMoving) {
            // The Lerp factor is the time since the batch started divided by moveDelta.
            // Vector3.Lerp clamps it at 1, so after 0.25 s the card sits exactly on its end point.
            card.transform.position = Vector3.Lerp(card.startPosition, card.endPosition,
                                                   (Time.fixedTime - moveStartTime) / moveDelta);

            if (Mathf.Abs(Vector3.Distance(card.transform.position, card.endPosition)) < Mathf.Epsilon) {
                // On arrival, a card flips when its face state does not suit its spot: face down
                // landing away from the pack, or face up landing on the pack.
                if ((!card.faceUp && Vector3.Distance(card.endPosition, packPosition.position) > Mathf.Epsilon) ||
		    (card.faceUp && Vector3.Distance(card.endPosition, packPosition.position) < Mathf.Epsilon)) {
                    card.anim.SetTrigger("Flip");
                }
                toRemove.Add(card);
            }
        }

        // Removal happens here because a foreach cannot change the list it is iterating.
        while (toRemove.Count > 0) {
            currentlyMoving.Remove(toRemove[0]);
            toRemove.RemoveAt(0);
        }
    }

    /// <summary>
    /// Queues the card toward targetPos plus offs and returns true when it is farther than
    /// Mathf.Epsilon from that point; cards without a transform are never queued. Every queuing
    /// call resets moveStartTime for the whole batch.
    /// </summary>
    bool InitTransformIfNotCorrect(GameState.Card card, Transform targetPos, Vector3 offs) {
        if (card.transform == null) {
            return false;
        }

        if (Mathf.Abs(Vector3.Distance(card.transform.position, targetPos.position + offs)) > Mathf.Epsilon) {
            currentlyMoving.Add(card);
            card.startPosition = card.transform.position;
            card.endPosition = targetPos.transform.position + offs;
            moveStartTime = Time.fixedTime;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sorting orders count up across the pack, the working pile, the beehive, then the flowers
    /// from last to first, so later groups draw on top. In each of the first three groups only the
    /// last card gets a collider; a flower card is clickable only when it is alone in its flower.
    /// </summary>
    void SetDrawOrders() {
        int i = 0;
        for (int j = 0; j < state.pack.Count; j++) {
           state.pack[j].cic.renderer.sortingOrder = i++;
           state.pack[j].cic.collider.enabled = j == state.pack.Count - 1;
        }

        for (int j = 0; j < state.workingPile.Count; j++) {
           state.workingPile[j].cic.renderer.sortingOrder = i++;
           state.workingPile[j].cic.collider.enabled = j == state.workingPile.Count - 1;
        }

        for (int j = 0; j < state.beehive.Count; j++) {
           state.beehive[j].cic.renderer.sortingOrder = i++;
           state.beehive[j].cic.collider.enabled = j == state.beehive.Count - 1;
        }

        for (int j = state.garden.Length - 1; j >= 0; j--) {
            for (int k = 0; k < state.garden[j].Count; k++) {
                state.garden[j][k].cic.renderer.sortingOrder = i++;
                state.garden[j][k].cic.collider.enabled = state.garden[j].Count == 1;
            }
        }
    }

    void FullFlowerCheck() {
        for (int i = 0; i < state.garden.Length; i++) {
            // Four cards complete a flower. Each card gives 2 XP, 8 per flower, and then the
            // flower is discarded.
            if (state.garden[i].Count == 4) {
                foreach (var card in state.garden[i]) {
                    UpXP(2);
                    card.anim.SetTrigger("Disappear");
                }

                // The particle card is read at index 3 before DiscardFlower runs.
                state.garden[i][3].cic.particles.Play();

                state.DiscardFlower(i);
                // Pitch rises with the discard count, read after this discard; for example, 8
                // discarded cards give 1 + 0.1 * 2 = 1.2.
                sfx.PlayClip("fullFlower", 1f + 0.1f * (state.discarded.Count / 4f));
            }
        }
        uicontrol.UpdateFlowerCounts();
    }

    void MoveToFlower(GameState.Card card, int flower) {
        if (state.garden[flower].Count > 0) {
            // Draws the card just above the flower's current top for the move; SetDrawOrders later
            // restacks everything.
            card.cic.renderer.sortingOrder = state.garden[flower][state.garden[flower].Count - 1].cic.renderer.sortingOrder + 1;
        }

        state.MoveCardToFlower(card, flower);
    }

    // XP, score
    void UpXP(int val) {
        // XP lives in PlayerPrefs rather than the game state and does not change during the
        // tutorial.
        if (!state.tutorialMode)
    	    PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp", 0) + val);
    }

    void AddScore(int sc) {
       state.score += sc;

       // Only gains are multiplied: a gain sc earns sc * (streak + 1), so 1000 at streak 2 adds
       // 3000. Losses apply as they are, and the popup then gets multiplier 0.
       if (sc > 0) {
          state.score += sc * state.streak;
       }

       uicontrol.ScorePopup(sc, sc > 0 ? state.streak + 1 : 0);
    }

    // Tutor code
    bool BadTutorialMove(GameState.Card card) {
        // While the tutorial next button is showing, every click is blocked, in or out of tutorial
        // mode.
        if (uicontrol.tutorNextButton.gameObject.activeInHierarchy) {
            return true;
        }
        // During the tutorial only a card in the area named by the current step is accepted. Step
        // values with no case here accept any card, and an accepted click advances the step before
        // the move is made.
        if (state.tutorialMode && state.tutorialStep < state.tutorInfo.tutorSteps.Length) {
            switch (state.tutorInfo.tutorSteps[state.tutorialStep]) {
                case TutorialInfo.ClickPosition.Flower2:
                    if (!state.garden[2].Contains(card)) {
                        return true;
                    }
                    break;
                case TutorialInfo.ClickPosition.Beehive:
                    if (!state.beehive.Contains(card)) {
                        return true;
                    }
                    break;
                case TutorialInfo.ClickPosition.WorkingPile:
                    if (!state.workingPile.Contains(card)) {
                        return true;
                    }
                    break;
                case TutorialInfo.ClickPosition.Deck:
                    if (!state.pack.Contains(card)) {
                        return true;
                    }
                    break;
            }

            AdvanceTutorial();
        }

        return false;
    }

    void AdvanceTutorial() {
        state.tutorialStep++;
        // Steps listed in tutorMoveAdvanceTalkToo also advance the tutorial dialogue.
        if (state.tutorInfo.tutorMoveAdvanceTalkToo.Contains(state.tutorialStep)) {
            uicontrol.TutorTalkNext();
        }

        Debug.Log("Tutorial step: " + state.tutorialStep);
    }

    void GameAnalEvent(string name, string label = "") {
        // Any exception from logging is swallowed, so a missing anal never interrupts play.
        try {
            anal.LogEvent("game", name, label, 0);
        } catch {

        }
    }
}
