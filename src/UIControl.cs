using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// The table's texts, score popup and tutor talk, and the windows: settings, statistics, game over,
/// level up, EU consent and cross promotion.
/// </summary>
public class UIControl : MonoBehaviour {

    public GameState state;
    public GameController table;
    public AudioControl sfx;
    public GameServicesManager services;

    public Text score, moves, deals, flowers, xp, popup;

    /// <summary>
    /// Settings, statistics, game over, level up, EU consent and cross promotion. While any is open
    /// the table takes no clicks.
    /// </summary>
    public GameObject[] windows;

    public GameObject gameOverWindow, gameOverWon, gameOverLost;
    public Text gameOverScore, gameOverMoves, gameOverStreak;

    public GameObject levelUpWindow;
    public Text newLevel;

    public Text statsPlayed, statsScore, statsMoves, statsWon, statsTime, statsStreak;

    /// <summary>
    /// One talk panel a tutorial talk step.
    /// </summary>
    public GameObject[] tutorTalks;
    public Button tutorNextButton;

    private int level = -1;

    public bool WindowIsOpen() {
        foreach (var window in windows) {
            if (window.activeSelf)
                return true;
        }
        return false;
    }

    public void MaybeShowAd() {
        if (Advertisement.IsReady()) {
            Advertisement.Show();
        }
    }

    /// <summary>
    /// Called each frame that no card moves: refreshes the texts and the tutor, and opens the level
    /// up and game over windows.
    /// </summary>
    public void UpdateFlowerCounts() {
        int curLevel = state.CurrentLevel();

        score.text = state.score.ToString();
        moves.text = state.moves.ToString();
        deals.text = state.deals.ToString();
        flowers.text = state.discarded.Count / 4 + "/13";
        xp.text = PlayerPrefs.GetInt("xp", 0) + "/" + state.LevelXPLimit(curLevel + 1);

        for (int i = 0; i < tutorTalks.Length; i++) {
            tutorTalks[i].SetActive(state.tutorialMode && state.tutorialTalkStep == i);
        }
        tutorNextButton.gameObject.SetActive(state.tutorialMode && state.tutorInfo.tutorTalkNextButtonFor.Contains(state.tutorialTalkStep));

        // The level shown at start is not a level up.
        if (level >= 0 && curLevel > level) {
            newLevel.text = curLevel.ToString();
            levelUpWindow.SetActive(true);
            sfx.PlayClip("levelUp");
        }
        level = curLevel;

        // Opens once a game: the window stays open until a new game.
        if (!gameOverWindow.activeSelf && (state.GameWon() || !state.CanMove())) {
            bool won = state.GameWon();
            state.SaveStats();

            gameOverWon.SetActive(won);
            gameOverLost.SetActive(!won);
            gameOverScore.text = state.score.ToString();
            gameOverMoves.text = state.moves.ToString();
            gameOverStreak.text = state.streak.ToString();
            gameOverWindow.SetActive(true);
            sfx.PlayClip("gameOver");

            if (won) {
                services.SubmitHiscore(state.score);
                services.AchiProcess(PlayerPrefs.GetInt("stats_won", 0));
            }
        }
    }

    /// <summary>
    /// Shows e.g. "+1000 x3"; a penalty comes with multiplier 0 and shows alone, e.g. "-10".
    /// </summary>
    public void ScorePopup(int points, int multiplier) {
        popup.text = (points > 0 ? "+" : "") + points + (multiplier > 0 ? " x" + multiplier : "");
    }

    public void TutorTalkNext() {
        state.tutorialTalkStep++;
    }

    public void ShowStats() {
        statsPlayed.text = PlayerPrefs.GetInt("stats_games", 0).ToString();
        statsScore.text = PlayerPrefs.GetInt("stats_score", 0).ToString();
        statsMoves.text = PlayerPrefs.GetInt("stats_moves", 0).ToString();
        statsWon.text = PlayerPrefs.GetInt("stats_won", 0).ToString();
        statsTime.text = System.TimeSpan.FromSeconds(PlayerPrefs.GetFloat("stats_time", 0)).ToString(@"h\:mm\:ss");
        statsStreak.text = PlayerPrefs.GetInt("stats_streak", 0).ToString();
    }

    // Settings
    public void SetSfx(bool on) {
        PlayerPrefs.SetInt("sfx", on ? 1 : 0);
    }

    public void SetDraw(int count) {
        PlayerPrefs.SetInt("draw", count);
    }

    public void SetCardFront(int front) {
        PlayerPrefs.SetInt("card_front", front);
        table.ReloadFaces();
    }

    public void SetCardBack(int back) {
        PlayerPrefs.SetInt("card_back", back);
        table.ReloadFaces();
    }
}
