/*
 * Wraps Google Play Games sign-in, leaderboard and achievement calls. Awake builds a default
 * configuration, then initializes and activates the platform before the other methods use
 * PlayGamesPlatform.Instance. When not signed in, the two Show methods attempt sign-in instead,
 * record the outcome in the "signin" preference and show nothing on that call. Score submission is
 * skipped without notice when not signed in.
 */
using UnityEngine;

public class GameServicesManager : MonoBehaviour {
	private GooglePlayGames.BasicApi.PlayGamesClientConfiguration config;
	
	void Awake () {
		config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			.Build();
		
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowLeaderboardUI() {
		if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
			Social.localUser.Authenticate((bool success) => {
					PlayerPrefs.SetInt("signin", success ? 1 : 0);
				});
		} else {
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID");
		}
	}
	
	public void SubmitHiscore(int score) {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            Debug.Log("Submitting score of " + score);
    		Social.ReportScore (score, "LEADERBOARD_ID", (bool success) => {
		     });
		}
	}
	
	public void AchiProcess(int gameswon) {
		// Only the highest threshold reached is reported on each call. For example, 120 wins
		// reports the 100-win achievement but not the 50 or 10; fewer than 10 wins reports
		// nothing.
		if (gameswon >= 1000) {
			Social.ReportProgress("ACHIEVEMENT_1000_WINS_ID", 100.0, (bool success) => {
				});
		} else if (gameswon >= 500) {
			Social.ReportProgress("ACHIEVEMENT_500_WINS_ID", 100.0, (bool success) => {
				});
		} else if (gameswon >= 100) {
			Social.ReportProgress("ACHIEVEMENT_100_WINS_ID", 100.0, (bool success) => {
				});
		} else if (gameswon >= 50) {
			Social.ReportProgress("ACHIEVEMENT_50_WINS_ID", 100.0, (bool success) => {
				});
		} else if (gameswon >= 10) {
			Social.ReportProgress("ACHIEVEMENT_10_WINS_ID", 100.0, (bool success) => {
				});
		}
	}
	
	public void ShowAchiUI() {
		if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
			Social.localUser.Authenticate((bool success) => {
					PlayerPrefs.SetInt("signin", success ? 1 : 0);
				});
		} else {
			Social.ShowAchievementsUI();
		}
	}
}
