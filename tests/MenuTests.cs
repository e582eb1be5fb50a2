/*
 * Drives the menus of a started scene by text commands and checks what they print: settings that
 * change sound, draw count and card art, the game-over and level-up panels, statistics read from
 * prefs, and Play Games sign-in. Screen output builds up over a whole test, so checks either count
 * exact lines or slice from a length saved earlier.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Play {
    /// <summary>
    /// Counts lines of the whole captured output that equal the given text exactly. Regex.Escape
    /// keeps brackets and dots literal, and Multiline anchors ^ and $ at each line, so "sound menu"
    /// matches that line alone and not a longer line that starts with it.
    /// </summary>
    int Count(string line) => Regex.Matches(screen.ToString(), "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;

    [Fact]
    public void SettingsSoundDrawAndCardsTakeEffect() {
        var scene = Start();
        scene.Command("settings");
        Assert.Equal(1, Count("sound menu"));
        Assert.Contains("settings: Settings Sound [sfx-on] [sfx-off]", scene.Screen());

        scene.Command("sfx-off");
        // The new draw count waits for the next deal: this game still draws 2 at the pack press
        // below, and only after new does a press draw 3.
        scene.Command("draw3");
        // Card faces and backs switch at once, on the hive and the pack, without a new game.
        scene.Command("front2");
        Assert.Contains("hive 10: cards2/", scene.Screen());
        scene.Command("back2");
        Assert.Contains("pack 36: cardback2", scene.Screen());
        scene.Command("close");
        // Output length taken before the draw, so the slice below checks only what that one
        // command printed.
        int silent = screen.ToString().Length;
        scene.Command("pack");
        Assert.Equal(2, scene.ui.state.workingPile.Count);
        Assert.DoesNotContain("sound", screen.ToString()[silent..]);

        scene.Command("settings");
        scene.Command("sfx-on");
        scene.Command("close");
        scene.Command("new");
        int loud = screen.ToString().Length;
        scene.Command("pack");
        Assert.Equal(3, scene.ui.state.workingPile.Count);
        // With effects back on, the same draw plays cardSlide.
        Assert.Contains("sound cardSlide", screen.ToString()[loud..]);
    }

    [Fact]
    public void WinOpensGameOverOnceSubmitsAndAgainKeepsTheStreak() {
        // 119 stored wins make this win the 120th; the checks then expect the 100-wins achievement
        // at 100% and nothing about ACHIEVEMENT_50.
        PlayerPrefs.SetInt("stats_won", 119);
        var scene = Start();
        var state = scene.ui.state;
        // The first leaderboards command only signs in, as the last test shows, and it does so
        // before the game ends.
        scene.Command("leaderboards");
        scene.Command("pack");
        // One draw of 2 cards at -100 each gives the -200 score and 1 move. Discarding every card
        // then empties all flowers, which the game takes as a win.
        Arrange(scene, c => state.discarded);
        scene.Settle();

        Assert.Equal(1, Count("sound gameOver"));
        Assert.Contains("gameover: You won! Score -200 Moves 1 Streak 1 New game [again]", scene.Screen());
        Assert.Equal(120, PlayerPrefs.GetInt("stats_won"));
        Assert.Equal(1, PlayerPrefs.GetInt("stats_streak"));
        Assert.Equal(1, Count("play games: score -200 to LEADERBOARD_ID"));
        Assert.Equal(1, Count("play games: ACHIEVEMENT_100_WINS_ID 100%"));
        Assert.DoesNotContain("ACHIEVEMENT_50", screen.ToString());

        scene.Command("hive");
        // again deals 36 anew but keeps streak 1, whereas new from the menu resets the streak to
        // 0.
        scene.Command("again");
        Assert.Equal(1, state.streak);
        Assert.Equal(36, state.pack.Count);
        Assert.DoesNotContain("gameover:", scene.Screen());
    }

    [Fact]
    public void NoMoveLeftLosesAndBreaksTheStreak() {
        var scene = Start();
        var state = scene.ui.state;
        state.streak = 2;
        state.deals = 0;
        // Every non-club and every club above 6 is discarded, clubs below 6 sit alone on the
        // flower of their value, and club 6 lies alone in the hive; with an empty pack and deals
        // 0, no move remains.
        Arrange(scene, c => c.suit != 'c' || c.value > 6 ? state.discarded : c.value < 6 ? state.garden[c.value] : state.beehive);

        Assert.Contains("gameover: No more moves Score 0 Moves 0 Streak 0 New game [again]", scene.Screen());
        Assert.Equal(0, PlayerPrefs.GetInt("stats_won"));
        Assert.DoesNotContain("play games", screen.ToString());
    }

    [Fact]
    public void XPReachingTheNextLevelOpensLevelUp() {
        // 99 XP plus the 1 XP that a card to a flower earns reaches 100, which is level 1, and the
        // bar then shows the next goal of 400.
        PlayerPrefs.SetInt("xp", 99);
        var scene = Start();
        var state = scene.ui.state;
        Assert.DoesNotContain("levelup:", scene.Screen());
        Move(scene, Mate(state), state.beehive);

        scene.Command("hive");
        Assert.Contains("levelup: Level up! You have reached level 1 [close]", scene.Screen());
        Assert.Contains("XP 100/400", scene.Screen());
        Assert.Equal(1, Count("sound levelUp"));
    }

    [Fact]
    public void StatisticsShowWhatThePrefsHold() {
        PlayerPrefs.SetInt("stats_score", 12000);
        PlayerPrefs.SetInt("stats_moves", 40);
        PlayerPrefs.SetInt("stats_won", 3);
        // 3725 seconds is 1 h 2 min 5 s, printed as 1:02:05.
        PlayerPrefs.SetFloat("stats_time", 3725);
        PlayerPrefs.SetInt("stats_streak", 2);
        var scene = Start();

        scene.Command("stats");
        Assert.Contains("stats: Statistics Games played 1 Best score 12000 Fewest moves 40 Games won 3 Time played 1:02:05 Longest streak 2 [close]", scene.Screen());
    }

    [Fact]
    public void LeaderboardsAndAchievementsSignInFirstThenOpen() {
        var scene = Start();
        // The first press only signs in and stores signin; the second opens achievements, and the
        // later leaderboards press does not print sign-in again.
        scene.Command("achievements");
        Assert.Equal(1, PlayerPrefs.GetInt("signin"));
        Assert.DoesNotContain("play games: achievements", screen.ToString());

        scene.Command("achievements");
        scene.Command("leaderboards");
        Assert.Equal(1, Count("play games: signed in"));
        Assert.Equal(1, Count("play games: achievements"));
        Assert.Equal(1, Count("play games: leaderboard LEADERBOARD_ID"));
    }
}
