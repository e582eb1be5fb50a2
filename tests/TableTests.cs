/*
 * Checks the table rules by moving cards with the Play helpers and pressing piles by command. It
 * covers the first deal and its tutorial, restoring or replacing the save, scores for cards to
 * flowers, draws, bad moves and pack resets, full flowers, and the tutorial's step gating. Scores
 * and XP are read straight from the game state and prefs after each settled move.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableTests : Play {
    [Fact]
    public void FirstStartDealsTheTutorialAndTheNextANewGame() {
        Assert.True(Start(firstRun: true).ui.state.tutorialMode);

        // Built without Start, so FirstRun stays as the first scene left it; tutorial mode off
        // shows that the first start recorded its run.
        var state = new Scene().ui.state;
        Assert.False(state.tutorialMode);
        Assert.Equal(10, state.beehive.Count);
        Assert.All(state.garden, flower => Assert.Single(flower));
        Assert.Equal(36, state.pack.Count);
    }

    [Fact]
    public void StartRestoresTheUnfinishedGame() {
        var scene = Start();
        // The default draw takes 2 cards, so the restored scene has 34 in the pack and the same
        // face-up top card.
        scene.Command("pack");
        var top = scene.ui.state.workingPile.Last();

        var state = new Scene().ui.state;
        Assert.Equal(34, state.pack.Count);
        Assert.True(state.workingPile.Last().SameAs(top));
        Assert.True(state.workingPile.Last().faceUp);
    }

    [Fact]
    public void StartOverAnUnreadableSaveDealsAGameThatIsSaved() {
        // The unreadable save is replaced: the deal that follows is written, so the next scene
        // sees the 34 cards left after one draw.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.dat"), "garbage");
        Start().Command("pack");

        Assert.Equal(34, new Scene().ui.state.pack.Count);
    }

    [Fact]
    public void CardToFlowerScoresByDrawAndStreakAndGivesXP() {
        var scene = Start();
        var state = scene.ui.state;
        // Streak 1 doubles the flower score: 1000 per card times draw 2 is 2000, shown as +2000
        // x2, and doubling gives 4000. Each card to a flower also gives 1 XP.
        state.streak = 1;
        Move(scene, Mate(state), state.beehive);

        scene.Command("hive");
        Assert.Equal(2, state.garden[0].Count);
        Assert.Equal(1000 * 2 * 2, state.score);
        Assert.Equal(1, PlayerPrefs.GetInt("xp"));
        Assert.Contains("+2000 x2", scene.Screen());
    }

    [Fact]
    public void MoveBetweenFlowersScoresNothing() {
        var scene = Start();
        var state = scene.ui.state;
        // Flower 1 is emptied and given the mate, so pressing f1 moves it onto flower 0; this
        // shows that moves between flowers earn neither score nor XP.
        Move(scene, state.garden[1][0], state.pack);
        Move(scene, Mate(state), state.garden[1]);

        scene.Command("f1");
        Assert.Equal(2, state.garden[0].Count);
        Assert.Equal(0, state.score);
        Assert.Equal(0, PlayerPrefs.GetInt("xp"));
    }

    [Fact]
    public void WorkingPileTopGoesToAnEmptyBeehive() {
        var scene = Start();
        var state = scene.ui.state;
        // Loner has no flower of its value. Pressing the working pile fails with BadMove while the
        // hive is full, and the card goes to the hive only after every hive card is moved away.
        var card = Loner(state);
        Move(scene, card, state.workingPile);
        scene.Command("work");
        Assert.Contains("animation BadMove", log.ToString());

        foreach (var hiveCard in state.beehive.ToList()) Move(scene, hiveCard, state.pack);
        scene.Command("work");
        Assert.Equal(new[] { card }, state.beehive);
        Assert.Empty(state.workingPile);
    }

    [Fact]
    public void DrawTurnsTheCardsUpOnTheWorkingPileAndCosts() {
        // Draw 3 costs 100 per card, so one press gives -300 and counts a single move.
        PlayerPrefs.SetInt("draw", 3);
        var scene = Start();
        var state = scene.ui.state;

        scene.Command("pack");
        Assert.Equal(33, state.pack.Count);
        Assert.Equal(3, state.workingPile.Count);
        Assert.All(state.workingPile, card => Assert.True(card.faceUp));
        Assert.Equal(-300, state.score);
        Assert.Equal(1, state.moves);
    }

    [Fact]
    public void BadMoveCostsTenAndShakesTheCard() {
        var scene = Start();
        var state = scene.ui.state;
        // The -10 penalty ignores streak 3 and counts no move.
        state.streak = 3;
        Move(scene, Loner(state), state.beehive);

        scene.Command("hive");
        Assert.Equal(-10, state.score);
        Assert.Equal(0, state.moves);
        Assert.Contains("animation BadMove", log.ToString());
        Assert.Contains("hud: Score -10 Moves 0 Deals 2 ✿ 0/13 XP 0/100 -10\n", scene.Screen());
    }

    [Fact]
    public void ResetPackOnlyWhenEmptyAndDealsRemain() {
        var scene = Start();
        var state = scene.ui.state;
        Assert.Contains("reset off", scene.Screen());

        // A reset is allowed only when the pack is empty and deals remain. Each one refills 36
        // face-down cards and costs 1000, so two resets give -2000; after that, deals 0 turns
        // reset off and the press does nothing.
        for (int deals = 2; deals > 0; deals--) {
            state.workingPile.AddRange(state.pack);
            state.pack.Clear();
            scene.Settle();
            Assert.Contains("reset live", scene.Screen());
            scene.Command("pack");
            Assert.Equal(36, state.pack.Count);
            Assert.All(state.pack, card => Assert.False(card.faceUp));
            Assert.Equal(deals - 1, state.deals);
        }
        Assert.Equal(-2000, state.score);

        state.workingPile.AddRange(state.pack);
        state.pack.Clear();
        scene.Settle();
        Assert.Contains("reset off", scene.Screen());
        scene.Command("pack");
        Assert.Empty(state.pack);
    }

    [Fact]
    public void FullFlowerVanishesWithXPParticlesAndRisingPitch() {
        var scene = Start();
        var state = scene.ui.state;
        var value = state.garden[0][0].value;
        // These are the three other cards of flower 0's value: two are laid on it, and the third
        // is pressed from the hive to fill it to four.
        var others = state.fullDeck.Where(c => c.value == value && c != state.garden[0][0]).ToList();
        Move(scene, others[0], state.garden[0]);
        Move(scene, others[1], state.garden[0]);
        Move(scene, others[2], state.beehive);

        scene.Command("hive");
        Assert.Empty(state.garden[0]);
        Assert.Equal(4, state.discarded.Count);
        Assert.All(state.discarded, card => Assert.False(card.cic.renderer.enabled));
        // 1 XP for the card moved and 8 for the full flower; the first full flower plays at pitch
        // 1.1.
        Assert.Equal(1 + 8, PlayerPrefs.GetInt("xp"));
        Assert.Contains("particles\nsound fullFlower pitch 1.1\n", screen.ToString());
        Assert.Contains("✿ 1/13", scene.Screen());
    }

    [Fact]
    public void NewGameFromMenuResetsTheStreak() {
        var scene = Start();
        var state = scene.ui.state;
        scene.Command("pack");
        // The streak is set after a draw, so new must both clear it and redeal.
        state.streak = 2;

        scene.Command("new");
        Assert.Equal(0, state.streak);
        Assert.Equal(36, state.pack.Count);
        Assert.Equal(0, state.score);
    }

    [Fact]
    public void TutorialGatesClicksByStepAndNextButton() {
        var scene = Start(firstRun: true);
        var state = scene.ui.state;
        Assert.Contains("tutor: talk 0 Next [next]", scene.Screen());

        // While the tutor talks, the pack is ignored; five nexts reach talk 5, where clicks are
        // gated by step.
        scene.Command("pack");
        Assert.Equal(36, state.pack.Count);
        for (int i = 0; i < 5; i++) scene.Command("next");
        Assert.Contains("tutor: talk 5\n", scene.Screen());

        // Step 0 wants flower 2: the pack is refused, the flower is taken.
        scene.Command("pack");
        Assert.Equal(36, state.pack.Count);
        scene.Command("f2");
        Assert.Equal(1, state.tutorialStep);
        Assert.Contains("tutor: talk 6\n", scene.Screen());
        // Tutorial moves give no XP and write no save file.
        Assert.Equal(0, PlayerPrefs.GetInt("xp"));
        Assert.False(File.Exists(state.saveName));
    }
}
