// What the Unity scene and the card prefab hold, built in code: the objects, their components and
// references, and the buttons' wiring. It runs the player loop, takes the typed commands and
// prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Built whole in the constructor, which ends by settling, so the first frames have run Awake and
/// Start on every active script before the first Screen.
/// </summary>
public class Scene {
    public readonly GameController table;
    public readonly UIControl ui;
    /// <summary>
    /// The names typed as commands for clicks: pack, work, hive and f0 to f5, each mapped to the
    /// Transform whose position the click lands on.
    /// </summary>
    readonly Dictionary<string, Transform> places = new Dictionary<string, Transform>();
    /// <summary>
    /// Every button in creation order. Command takes the first active one of a name, so the several
    /// close buttons resolve to the open window's.
    /// </summary>
    readonly List<Button> buttons = new List<Button>();
    /// <summary>What the screen shows: each view with its texts, images and buttons in order.</summary>
    readonly List<(GameObject view, List<Component> parts)> views = new List<(GameObject, List<Component>)>();

    public Scene() {
        // This must come first, because each new GameObject registers itself in
        // PlayerLoop.objects. The reset drops objects and coroutines left by an earlier Scene in
        // the same process.
        PlayerLoop.Reset();
        var tableObject = new GameObject("table");
        table = tableObject.AddComponent<GameController>();
        var audio = tableObject.AddComponent<AudioControl>();
        tableObject.AddComponent<AudioSource>();
        tableObject.AddComponent<AudioSource>();
        audio.cardSlide = Clip("cardSlide");
        audio.menu = Clip("menu");
        audio.gameOver = Clip("gameOver");
        audio.fullFlower = Clip("fullFlower");
        audio.levelUp = Clip("levelUp");
        table.anal = new GameObject("analytics").AddComponent<GoogleAnalyticsV4>();
        var services = new GameObject("services").AddComponent<GameServicesManager>();
        table.background = new GameObject("background");

        // The piles, more than a card apart, and the reset button on the pack
        var cardSize = new Vector2(1, 1.4f);
        table.packPosition = Place("pack", 0, 0);
        table.workingPilePosition = Place("work", 2, 0);
        table.beeHivePosition = Place("hive", 0, -2);
        // Two rows of three: f0 to f2 at x 4, 6 and 8 on y 0, and f3 to f5 on y -2. For i = 4, x
        // is 4 + 2 * 1 = 6 and y is -2 * 1 = -2.
        table.flowerPositions = Enumerable.Range(0, 6).Select(i => Place("f" + i, 4 + 2 * (i % 3), -2 * (i / 3))).ToArray();
        var reset = new GameObject("reset");
        // The reset box covers the pack's place. It is registered before any card clone, and
        // Raycast returns the first hit in registration order, so while its collider is enabled a
        // click on pack hits it.
        reset.transform.position = table.packPosition.position;
        table.resetPackRenderer = reset.AddComponent<SpriteRenderer>();
        table.resetPackCollider = reset.AddComponent<BoxCollider2D>();
        table.resetPackCollider.size = cardSize;

        // The card prefab: an asset, not a scene object
        var card = new GameObject("card");
        // Out of PlayerLoop.objects, the prefab gets no frames, no hits and no place in Positions.
        // Each clone Instantiate makes registers itself through the GameObject constructor.
        PlayerLoop.objects.Remove(card);
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<BoxCollider2D>().size = cardSize;
        card.AddComponent<ParticleSystem>();
        // SetTrigger("Flip") at once sends FaceUp to the card's scripts, and Disappear sends
        // Disappeared. Clones share this dictionary, since Instantiate copies components
        // shallowly.
        card.AddComponent<Animator>().events = new Dictionary<string, string> { ["Flip"] = "FaceUp", ["Disappear"] = "Disappeared" };
        card.AddComponent<CardInstanceControl>();
        table.cardPrefab = card;

        ui = new GameObject("ui").AddComponent<UIControl>();
        table.uicontrol = ui;
        ui.table = table;
        ui.sfx = audio;
        ui.services = services;
        var strings = new GameObject("translations").AddComponent<Translations>();
        strings.table = table;
        strings.en = Strings("en");
        strings.de = Strings("de");
        strings.es = Strings("es");
        strings.fr = Strings("fr");
        strings.it = Strings("it");
        strings.pt = Strings("pt");
        strings.ru = Strings("ru");

        // The order of the View calls is the order of the screen's lines. Screen puts the pile
        // lines after the first two active views.
        var menu = View("menu");
        var hud = View("hud");
        var tutor = View("tutor");
        var settings = View("settings", false);
        var stats = View("stats", false);
        var gameOver = ui.gameOverWindow = View("gameover", false);
        var levelUp = ui.levelUpWindow = View("levelup", false);
        var eu = View("eu", false);
        var promo = View("promo", false);
        // Only these six count for WindowIsOpen; menu, hud and tutor are left out.
        ui.windows = new[] { settings, stats, gameOver, levelUp, eu, promo };
        UnityAction Open(GameObject window) => () => { window.SetActive(true); audio.PlayClip("menu"); };

        strings.newGame1 = Btn(menu, "new", () => table.NewGameFromMenu(true));
        strings.howToPlay = Btn(menu, "howto", table.NewTutorGame);
        strings.settings1 = Btn(menu, "settings", Open(settings));
        // The combined delegate runs left to right, so the statistics texts are filled from
        // PlayerPrefs before the window shows.
        strings.statistics1 = Btn(menu, "stats", ui.ShowStats + Open(stats));
        strings.leaderboards = Btn(menu, "leaderboards", services.ShowLeaderboardUI);
        strings.achievements = Btn(menu, "achievements", services.ShowAchiUI);

        // Each Text given to Translations sits just before the value Text that UIControl writes,
        // so the hud line reads caption, then number.
        strings.score = Label(hud);
        ui.score = Label(hud);
        strings.moves = Label(hud);
        ui.moves = Label(hud);
        strings.resets = Label(hud);
        ui.deals = Label(hud);
        Label(hud, "✿");
        ui.flowers = Label(hud);
        Label(hud, "XP");
        ui.xp = Label(hud);
        ui.popup = Label(hud);

        // Twenty-one inactive talk images, named talk 0 to talk 20. UIControl activates only the
        // one matching the tutorial step, and with no sprite, Show prints that name.
        ui.tutorTalks = Enumerable.Range(0, 21).Select(i => Part<Image>(tutor, "talk " + i, false).gameObject).ToArray();
        strings.nextButtonText = Btn(tutor, "next", ui.TutorTalkNext);
        ui.tutorNextButton = strings.nextButtonText.GetComponent<Button>();
        ui.tutorNextButton.gameObject.SetActive(false);

        strings.settings2 = Label(settings);
        strings.settingsSfx = Label(settings);
        Btn(settings, "sfx-on", () => ui.SetSfx(true));
        Btn(settings, "sfx-off", () => ui.SetSfx(false));
        strings.settingsDraw = Label(settings);
        Btn(settings, "draw2", () => ui.SetDraw(2));
        Btn(settings, "draw3", () => ui.SetDraw(3));
        strings.settingsCardFront = Label(settings);
        Btn(settings, "front1", () => ui.SetCardFront(1));
        Btn(settings, "front2", () => ui.SetCardFront(2));
        strings.settingsCardBack = Label(settings);
        Btn(settings, "back1", () => ui.SetCardBack(1));
        Btn(settings, "back2", () => ui.SetCardBack(2));
        Btn(settings, "close", () => settings.SetActive(false));

        strings.statistics2 = Label(stats);
        strings.statsPlayed = Label(stats);
        ui.statsPlayed = Label(stats);
        strings.statsScore = Label(stats);
        ui.statsScore = Label(stats);
        strings.statsMoves = Label(stats);
        ui.statsMoves = Label(stats);
        strings.statsWon = Label(stats);
        ui.statsWon = Label(stats);
        strings.statsTime = Label(stats);
        ui.statsTime = Label(stats);
        strings.statsStreak = Label(stats);
        ui.statsStreak = Label(stats);
        Btn(stats, "close", () => stats.SetActive(false));

        strings.gameOverWon = Label(gameOver);
        // UIControl activates the won or the lost caption's own object, and Screen skips inactive
        // parts, so only one of them shows.
        ui.gameOverWon = strings.gameOverWon.gameObject;
        strings.gameOverLost = Label(gameOver);
        ui.gameOverLost = strings.gameOverLost.gameObject;
        strings.gameOverScore = Label(gameOver);
        ui.gameOverScore = Label(gameOver);
        strings.gameOverMoves = Label(gameOver);
        ui.gameOverMoves = Label(gameOver);
        strings.gameOverStreak = Label(gameOver);
        ui.gameOverStreak = Label(gameOver);
        strings.newGame2 = Btn(gameOver, "again", () => { table.NewGameFromMenu(false); gameOver.SetActive(false); });

        strings.levelUp = Label(levelUp);
        strings.levelText = Label(levelUp);
        ui.newLevel = Label(levelUp);
        Btn(levelUp, "close", () => levelUp.SetActive(false));

        var consent = new GameObject("euconsent").AddComponent<EuConsentControl>();
        consent.theMenu = eu;
        consent.table = table;
        strings.euNotice = Label(eu);
        strings.euText = Label(eu);
        strings.euDetails = Btn(eu, "eu-details", consent.Details);
        strings.euAccept = Btn(eu, "eu-accept", () => { consent.Accept(); eu.SetActive(false); });

        var cross = new GameObject("crosspromo").AddComponent<CrossPromoControl>();
        cross.promoPanel = promo;
        cross.table = table;
        strings.crossTitle = Label(promo);
        cross.icon = Part<Image>(promo, "icon");
        cross.nameText = Label(promo);
        strings.crossDownload = Btn(promo, "promo-go", () => { cross.Go(); promo.SetActive(false); });
        Btn(promo, "promo-no", () => { cross.DontShow(); promo.SetActive(false); });

        Settle();
    }

    /// <summary>A click at a pile's place, or a press of the active button of that name; then the frames run.</summary>
    public void Command(string command) {
        // A place name wins over a button name. Input.Click keeps the mouse down for only the
        // first frame Settle runs, since Frame clears it at its end.
        if (places.TryGetValue(command, out var place)) {
            Input.Click(place.position);
        } else {
            var button = buttons.FirstOrDefault(b => b.gameObject.name == command && b.gameObject.activeInHierarchy);
            if (button == null) Console.WriteLine("no " + command + " here");
            else button.onClick.Invoke();
        }
        Settle();
    }

    /// <summary>Runs frames until nothing has moved for two frames and no download is pending.</summary>
    public void Settle() {
        var last = Positions();
        // still counts consecutive frames whose positions equal the frame before; a move or a new
        // object resets it to 0. The 10000-frame cap is 500 simulated seconds at a 0.05 step.
        for (int still = 0, frame = 0; (still < 2 || PlayerLoop.Waiting) && frame < 10000; frame++) {
            // Time is simulated and does not wait, so a short real sleep gives a pending download
            // time to complete before the next frame checks it.
            if (PlayerLoop.Waiting) Thread.Sleep(1);
            PlayerLoop.Frame();
            var now = Positions();
            still = now.SequenceEqual(last) ? still + 1 : 0;
            last = now;
        }
    }

    public string Screen() {
        // One line for each shown view: its name, then the shown text of each active part, with
        // empty ones left out.
        var lines = views.Where(v => v.view.activeInHierarchy)
            .Select(v => v.view.name + ": " + string.Join(" ", v.parts.Where(p => p.gameObject.activeInHierarchy).Select(Show).Where(s => !string.IsNullOrEmpty(s))))
            .ToList();
        var state = ui.state;
        // The pack, work and hive count every card but show only the top one, or nothing when its
        // renderer is off. The reset entry tells whether its collider is enabled.
        lines.Insert(2, Pile("pack", state.pack, true) + Pile("work", state.workingPile, true) + Pile("hive", state.beehive, true)
            + "reset " + (table.resetPackCollider.enabled ? "live" : "off"));
        lines.Insert(3, string.Concat(state.garden.Select((flower, i) => Pile("f" + i, flower, false))));
        // A view whose parts all show nothing leaves a line ending in ": ", which is dropped. Pile
        // lines end with two spaces, so they always stay.
        return string.Join("\n", lines.Where(l => !l.EndsWith(": "))) + "\n";
    }

    /// <summary>
    /// A Btn object holds both a Text and a Button, so a button shows as its label followed by its
    /// name in brackets, such as [new] for the new game button.
    /// </summary>
    static string Show(Component part) =>
        part is Text text ? text.text : part is Image image ? image.sprite?.name ?? image.gameObject.name : "[" + part.gameObject.name + "]";

    /// <summary>
    /// Sprite names have Textures/ taken out, and the count includes hidden cards.
    /// </summary>
    static string Pile(string name, List<GameState.Card> cards, bool topOnly) =>
        name + " " + cards.Count + ": " + string.Join(" ", (topOnly ? cards.TakeLast(1) : cards)
            .Where(c => c.cic.renderer.enabled).Select(c => c.cic.renderer.sprite.name.Replace("Textures/", ""))) + "  ";

    List<Vector3> Positions() => PlayerLoop.objects.Select(o => o.transform.position).ToList();

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Read from a Strings folder beside the program. A missing language file makes
    /// File.ReadAllText throw, which stops the constructor.
    /// </summary>
    static TextAsset Strings(string language) =>
        new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Strings", language + ".xml")));

    Transform Place(string name, float x, float y) {
        var place = new GameObject(name).transform;
        place.position = new Vector3(x, y);
        return places[name] = place;
    }

    GameObject View(string name, bool active = true) {
        var view = new GameObject(name);
        view.SetActive(active);
        views.Add((view, new List<Component>()));
        return view;
    }

    /// <summary>
    /// Parented to the view, so the part counts as inactive whenever the view is. A view not made
    /// by View makes First throw.
    /// </summary>
    T Part<T>(GameObject view, string name, bool active = true) where T : Component, new() {
        var go = new GameObject(name);
        go.transform.SetParent(view.transform);
        go.SetActive(active);
        var part = go.AddComponent<T>();
        views.First(v => v.view == view).parts.Add(part);
        return part;
    }

    Text Label(GameObject view, string text = "") {
        var label = Part<Text>(view, "text");
        label.text = text;
        return label;
    }

    /// <summary>A button of that name, showing its label; returns the label.</summary>
    Text Btn(GameObject view, string name, UnityAction click) {
        var label = Part<Text>(view, name);
        var button = label.gameObject.AddComponent<Button>();
        views.First(v => v.view == view).parts.Add(button);
        button.onClick.AddListener(click);
        buttons.Add(button);
        return label;
    }
}
