/*
 * Checks what the scene fetches from apps.example, which Play serves locally, and what it shows:
 * strings for each device culture, the EU consent menu driven by geo/iseu.php, and the
 * cross-promotion offer read from newapp.txt.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class WebTests : Play {
    [Fact]
    public void StringsFollowTheDeviceLanguageWithEnglishForOthers() {
        // Every key in en.xml must resolve in each culture. GetString returns ??? for an unknown
        // key, and ja-JP falls back to English.
        var keys = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Strings", "en.xml")).Descendants("string").Select(s => s.Attribute("name").Value).ToList();
        Translations strings = null;
        foreach (var (culture, newGame) in new[] { ("de-DE", "Neues Spiel"), ("es-ES", "Nueva partida"), ("fr-FR", "Nouvelle partie"),
                                                   ("it-IT", "Nuova partita"), ("pt-BR", "Novo jogo"), ("ru-RU", "Новая игра"), ("ja-JP", "New game") }) {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Assert.StartsWith("menu: " + newGame + " [new]", Start().Screen());
            strings = PlayerLoop.objects.Select(o => o.GetComponent<Translations>()).First(t => t != null);
            Assert.All(keys, key => Assert.NotEqual("???", strings.GetString(key)));
        }
        // strings still belongs to the ja-JP scene, so this English text shows the fallback.
        Assert.Contains("device's identifier", strings.GetString("eu_text"));
        Assert.Equal("???", strings.GetString("no_such_key"));
    }

    [Fact]
    public void EuReplyOneOpensTheConsentMenuUntilAccepted() {
        Serve("geo/iseu.php", "1\n");
        var scene = Start();
        Assert.Contains("eu: Your privacy", scene.Screen());
        // While the consent menu is open the pack does not draw; after accept, the same press
        // takes 2 cards.
        scene.Command("pack");
        Assert.Equal(36, scene.ui.state.pack.Count);

        scene.Command("eu-details");
        Assert.Contains("open http://apps.example/android_privacy.txt\n", screen.ToString());
        scene.Command("eu-accept");
        Assert.Equal(1, PlayerPrefs.GetInt("euaccept"));
        Assert.DoesNotContain("eu:", scene.Screen());
        scene.Command("pack");
        Assert.Equal(34, scene.ui.state.pack.Count);

        // The server still says 1, but an accepted start no longer asks.
        Assert.DoesNotContain("eu:", new Scene().Screen());
    }

    [Fact]
    public void CrossPromoOffersTheAppAndGoOpensItsStorePageOnce() {
        // Id 7 is offered; promo-go opens the store page once, and the offer does not return in a
        // new scene.
        ServeApp("7");
        var scene = Start();
        Assert.Contains("promo: Our new game http://apps.example/icon.png 16x16 Mahjong Garden Download [promo-go] [promo-no]", scene.Screen());

        scene.Command("promo-go");
        Assert.Contains("open https://play.google.com/store/apps/details?id=example.mahjong.garden\n", screen.ToString());
        Assert.DoesNotContain("promo:", scene.Screen());
        Assert.DoesNotContain("promo:", new Scene().Screen());
    }

    [Fact]
    public void CrossPromoNoIsRememberedAndIdFiveNeverOffered() {
        ServeApp("8");
        var scene = Start();
        scene.Command("promo-no");
        Assert.DoesNotContain("promo:", scene.Screen());
        Assert.DoesNotContain("open ", screen.ToString());
        Assert.DoesNotContain("promo:", new Scene().Screen());

        // Id 5 is not offered either, in the same data folder where 8 was declined.
        ServeApp("5");
        Assert.DoesNotContain("promo:", new Scene().Screen());
    }
}
