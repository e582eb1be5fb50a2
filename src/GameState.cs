using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO; //needed for FileStream
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Snapshot of one game, written whole to the file at saveName by BinaryFormatter; fields marked
/// NonSerialized are not saved and come back as defaults.
/// </summary>
[System.Serializable]
public class GameState
{
    public int score;
    public int moves;
    public bool tutorialMode;
    public int tutorialStep;
    public int tutorialTalkStep;
    public int streak;

    public char[] suits = { 'c', 'd', 'h', 's' };
    public List<Card> fullDeck = new List<Card>();

    public List<Card> pack = new List<Card>();
    public List<Card> beehive = new List<Card>();
    public List<Card> workingPile = new List<Card>();

    public List<Card>[] garden = new List<Card>[6];
    public List<Card> discarded = new List<Card>();

    public int deals = 2;
    public int drawCount = 2;
    private float startTime;

    [System.NonSerialized]
    public TutorialInfo tutorInfo = new TutorialInfo();

    public string saveName;

    [System.NonSerialized]
    private BinaryFormatter bf = new BinaryFormatter();
    // Use this for initialization
    public GameState()
    {
        // Builds the 52 cards once, 4 suits times values 0 to 12; every deal reuses these same
        // Card objects, so FindCard can match them by GameObject.
        foreach (char s in suits)
        {
            for (int i = 0; i <= 12; i++)
            {
                fullDeck.Add(new Card(s, i, false));
            }
        }
    }

    public void NewDeal(bool tutorDeal = false)
    {
        pack.Clear();
        beehive.Clear();
        workingPile.Clear();
        discarded.Clear();
        for (int i = 0; i < garden.Length; i++)
        {
            garden[i] = new List<Card>();
        }

        // create a full deck
        foreach (Card c in fullDeck)
        {
            pack.Add(c);
        }
        // Seed 1 makes the tutorial deal repeat exactly, so the scripted tutorial steps match the
        // cards; seed 0 leaves Unity's random state as it is.
        Shuffle(pack, tutorDeal ? 1 : 0);

        moves = 0;
        deals = 2;
        score = 0;

        // Saves before dealing as well as after, so a save file exists as soon as the pack is
        // shuffled.
        SaveStateImmediate();

        // deal a card
        for (int b = 0; b < 10; b++)
        {
            // Always takes from the front of the pack; the first 10 cards form the beehive, and
            // the next 6 start one flower each, leaving 36 in the pack.
            Card beeCard = pack[0];
            pack.Remove(beeCard);
            beehive.Add(beeCard);
        }

        // for each flower
        for (int f = 0; f < garden.Length; f++)
        {
            // deal a card
            Card flwrCard = pack[0];
            pack.Remove(flwrCard);
            garden[f].Add(flwrCard);
        }
        // Read after the deal so a draw setting changed in the menus applies from the next deal
        // on; 2 when it was never set.
        drawCount = PlayerPrefs.GetInt("draw", 2);

        SaveStateImmediate();
        // Counted when the game is dealt, so games left unfinished still add to games played.
        PlayerPrefs.SetInt("stats_games", PlayerPrefs.GetInt("stats_games", 0) + 1);
        startTime = Time.time;
    }

    public Card FindCard(GameObject go)
    {
        foreach (Card c in fullDeck)
        {
            if (c.gameObject == go) return c;
        }
        // not found
        return null;
    }

    // Given a card it returns a valid gar index to move it to or -1 meaning invalid move
    public int GetValidMoveFlower(Card c)
    {
        // not face up means no
        if (!c.faceUp) return -1;
        // if in working pile but not the top then no
        if (workingPile.Contains(c) && workingPile[workingPile.Count - 1] != c) return -1;
        // for each flower
        for (int f = 0; f < garden.Length; f++)
        {
            // first check if we're moving a card on top of the flower to the same flower
            if (garden[f].Contains(c))
            {
                // A flower holding more than this card cannot give it up; a lone card may still go
                // to a flower of the same value or to an empty one.
                if (garden[f].Count > 1) return -1; // no can't touch this, ha ha ha!
                continue; // but go onto next flower because we could move to another empty
            }

            // now check through all flowers, even if empty as if not we have a double move candidate  
            foreach (Card other in garden[f])
            {
                // Any card of equal value on the flower allows the move, not just the first; an
                // earlier flower wins over a later empty one.
                if (other.value == c.value) return f; // yes, move to this flower
            }
        }
        // now we go through them looking for an empty one
        for (int f = 0; f < garden.Length; f++)
        {
            if (garden[f].Count == 0) return f; // yes, move to this flower
        }
        return -1;
    }

    public int FindFlower(Card card)
    {
        for (int f = 0; f < garden.Length; f++)
        {
            if (garden[f].Contains(card)) return f;
        }
        return -1;
    }

    /// <summary>
    /// Removes the card from whichever pile holds it, so it ends on exactly one flower even when
    /// moved between flowers.
    /// </summary>
    public void MoveCardToFlower(Card card, int flowerIndex)
    {
        // find it on any flower or the beehive
        foreach (List<Card> flwr in garden)
        {
            if (flwr.Contains(card)) flwr.Remove(card);
        }
        if (beehive.Contains(card)) beehive.Remove(card);
        if (workingPile.Contains(card)) workingPile.Remove(card);
        //move it to the right flower
        garden[flowerIndex].Add(card);
        SaveStateImmediate();
    }

    public void MoveCardToBeehive(Card card)
    {
        workingPile.Remove(card);
        beehive.Add(card);
        SaveStateImmediate();
    }


    public void Draw()
    {
        // take the draw count (2 or 3) and move them from the pack to the working pile
        for (int d = 0; d < drawCount; d++)
        {
            // If no more cards in pack then you can't move 3
            if (pack.Count == 0)
            {
                break;
            }
            Card next = pack[0];
            pack.Remove(next);
            workingPile.Add(next);
        }
        SaveStateImmediate();
    }

    public void ResetPack()
    {
        // The working pile becomes the new pack in its current order with no reshuffle, and each
        // reset costs 500 points per card drawn, e.g. 1000 with a draw count of 2.
        pack = workingPile;
        workingPile = new List<Card>();
        deals--;
        score -= 500 * drawCount;

        // go through each card as it's going to be face down
        foreach (Card c in pack)
        {
            c.faceUp = false;
            // Shows the back at once; the face is shown again only when the card is drawn and
            // turned by other code.
            c.cic.renderer.sprite = c.cic.back;
        }
        SaveStateImmediate();
    }

    public void DiscardFlower(int ind)
    {
        // Moves the cards one by one into discarded; the game is won once all 52 are there.
        foreach (Card c in garden[ind])
        {
            discarded.Add(c);
        }
        garden[ind].Clear();
        SaveStateImmediate();
    }

    public bool RestoreState()
    {
        if (File.Exists(saveName))
        {
            try
            {
                // Swaps in the loaded lists rather than the objects of this instance, so any Card
                // references held elsewhere point to cards that are no longer in play.
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Open(saveName, FileMode.Open);
                GameState loadedGS = (GameState)bf.Deserialize(file);
                file.Close();

                fullDeck = loadedGS.fullDeck;
                pack = loadedGS.pack;
                garden = loadedGS.garden;
                workingPile = loadedGS.workingPile;
                beehive = loadedGS.beehive;
                discarded = loadedGS.discarded;
                score = loadedGS.score;
                moves = loadedGS.moves;
                deals = loadedGS.deals;
                streak = loadedGS.streak;
                drawCount = loadedGS.drawCount;
                tutorialMode = loadedGS.tutorialMode;
                tutorialStep = loadedGS.tutorialStep;

                // Only a full, unfinished game that can still move counts as restored; startTime
                // and tutorialTalkStep are not copied.
                return (fullDeck.Count == 52 && discarded.Count < 52 && CanMove());
            }
            catch (System.Exception e)
            {
                // A save file that cannot be read is logged and treated as no saved game.
                Debug.Log(e.Message);
            }
        }

        return false;
    }

    public bool CanMove()
    {
        // There are moves if there are more deals to go or cards to move
        if (deals > 0 || pack.Count > 0) return true;
        // go through each garden, and each card in it
        foreach (List<Card> gar in garden)
        {
            // If any gardens are empty we can move in anything
            if (gar.Count == 0) return true;
            // If the beehive top card matches the top card of this flower
            if (beehive.Count > 0 && beehive[beehive.Count - 1].value == gar[0].value) return true;
            // If the working pile top card matches the top card of this flower
            if (workingPile.Count > 0 && workingPile[workingPile.Count - 1].value == gar[0].value) return true;

            // now check each garden pile against each other making sure they aren't the same
            foreach (List<Card> gar2 in garden)
            {
                if (gar2 == gar) continue;
                // Flowers are compared by their first card only; two flowers starting with equal
                // values can still be joined.
                if (gar2.Count > 0 && gar[0].value == gar2[0].value) return true;
            }
        }

        // there are no possible moves!
        Debug.Log("No more moves!");
        return false;
    }

    public bool GameWon()
    {
        if (discarded.Count == 52) return true;
        return false;
    }

    public void SaveStats()
    {
        // Time since NewDeal; playtime from before a restore is lost as startTime is not saved.
        PlayerPrefs.SetFloat("stats_time", PlayerPrefs.GetFloat("stats_time", 0) + Time.time - startTime);
        if (GameWon())
        {
            streak++;
            // Highest score
            int highestS = PlayerPrefs.GetInt("stats_score", 0);
            if (score > highestS)
            {
                PlayerPrefs.SetInt("stats_score", score);
            }

            // Lowest moves
            int lowestM = PlayerPrefs.GetInt("stats_moves", 999);
            if (moves < lowestM)
            {
                PlayerPrefs.SetInt("stats_moves", moves);
            }

            // Longest streak
            int longestSk = PlayerPrefs.GetInt("stats_streak", 0);
            if (streak > longestSk)
            {
                PlayerPrefs.SetInt("stats_streak", streak);
            }

            PlayerPrefs.SetInt("stats_won", PlayerPrefs.GetInt("stats_won", 0) + 1);
        }
        else
        {
            // Any game ending without a win breaks the streak.
            streak = 0;
        }
        SaveStateImmediate();
    }

    public int CurrentLevel()
    {
        // Level grows with the square root of XP: 100 XP gives level 1, 400 gives 2, 2500 gives 5.
        return (int)Mathf.Floor(0.1f * Mathf.Sqrt(PlayerPrefs.GetInt("xp", 0)));
    }

    public int LevelXPLimit(int curLevel)
    {
        // Inverse of CurrentLevel: the XP at which a level starts, e.g. level 3 needs 900.
        return 100 * curLevel * curLevel;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place: each position from the end swaps with a random earlier one or
    /// itself.
    /// </summary>
    void Shuffle<T>(IList<T> list, int seed = 0)
    {
        int n = list.Count;
        if (seed != 0)
        {
            Random.seed = seed;
        }
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    void SaveStateImmediate()
    {
        // Tutorial games are never written, so a tutorial cannot overwrite the player's saved
        // game.
        if (!tutorialMode)
        {
            FileStream file = File.Create(saveName);
            bf.Serialize(file, this);
            file.Close();
        }
    }


    [System.Serializable]
    public class Card
    {
        public char suit;
        public int value;
        public bool faceUp;

        [System.NonSerialized]
        public Vector3 startPosition;
        [System.NonSerialized]
        public Vector3 endPosition;

        [System.NonSerialized]
        public GameObject gameObject;
        [System.NonSerialized]
        public Transform transform;
        [System.NonSerialized]
        public Animator anim;
        [System.NonSerialized]
        public CardInstanceControl cic;

        public Card(char s, int v, bool fu)
        {
            suit = s;
            value = v;
            faceUp = fu;
        }

        public override string ToString()
        {
            return suit + " " + value + " " + faceUp;
        }

        /// <summary>
        /// Compares suit and value only, ignoring facing and scene objects, so a restored card can
        /// be matched to the card object on the table.
        /// </summary>
        public bool SameAs(Card other)
        {
            return suit == other.suit && value == other.value;
        }
    }
}
