using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;
using Card = GameState.Card;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the scene that example/ builds, on a fresh data folder, and reads what it printed.</summary>
public abstract class Play {
    protected readonly StringWriter screen = new StringWriter(), log = new StringWriter();
    /// <summary>This test's own apps.example server on loopback: empty until the test lays files in it.</summary>
    readonly string web = Directory.CreateTempSubdirectory().FullName;

    protected Play() {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + AppsExampleServer.Start(web));
        System.Console.SetOut(screen);
        System.Console.SetError(log);
    }

    protected void Serve(string file, string text) {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(web, file)));
        File.WriteAllText(Path.Combine(web, file), text);
    }

    /// <summary>Serves stubs/apps.example's offer and icon, under this id.</summary>
    protected void ServeApp(string id) {
        var stub = Path.Combine(System.AppContext.BaseDirectory, "apps.example");
        File.Copy(Path.Combine(stub, "icon.png"), Path.Combine(web, "icon.png"), true);
        Serve("newapp.txt", string.Join("\n", File.ReadAllLines(Path.Combine(stub, "newapp.txt")).Skip(1).Prepend(id)));
    }

    /// <summary>A start after the first run's tutorial, unless the first run is asked for.</summary>
    protected static Scene Start(bool firstRun = false) {
        if (!firstRun) PlayerPrefs.SetInt("FirstRun", 0);
        return new Scene();
    }

    /// <summary>Lays the card on top of a pile; the game slides it there.</summary>
    protected static void Move(Scene scene, Card card, List<Card> to) {
        var state = scene.ui.state;
        new[] { state.pack, state.workingPile, state.beehive }.Concat(state.garden).First(p => p.Contains(card)).Remove(card);
        to.Add(card);
        scene.Settle();
    }

    /// <summary>Lays out every card anew, each on the pile that place gives it.</summary>
    protected static void Arrange(Scene scene, System.Func<Card, List<Card>> place) {
        var state = scene.ui.state;
        foreach (var pile in new[] { state.pack, state.workingPile, state.beehive, state.discarded }.Concat(state.garden)) pile.Clear();
        foreach (var card in state.fullDeck) place(card).Add(card);
        scene.Settle();
    }

    /// <summary>A pack card whose value no flower holds, so that it has no flower to go to.</summary>
    protected static Card Loner(GameState state) =>
        state.pack.First(c => state.garden.All(f => f.All(g => g.value != c.value)));

    /// <summary>A card of flower 0's value, not flower 0's own; wherever the deal put it.</summary>
    protected static Card Mate(GameState state) =>
        state.fullDeck.First(c => c.value == state.garden[0][0].value && c != state.garden[0][0]);
}
