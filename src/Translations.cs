/*
 * Loads one XML string table chosen by the device's system language, builds a name-to-text
 * dictionary from it, and writes the looked-up text into each assigned UI label. Awake does all
 * the work in a fixed order: it picks the TextAsset, parses it, fills allStrings, and then calls
 * SetAllControls, which sends each label through SetText and GetString. GetString is public, so
 * other code can fetch strings by name once Awake has filled the dictionary; before that, every
 * lookup returns the "???" placeholder.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

public class Translations : MonoBehaviour
{
    /// <summary>
    /// One XML string table per supported language; only the asset that matches the system language
    /// is parsed, and en is used for any language not listed in Awake.
    /// </summary>
    public TextAsset en;
    public TextAsset de;
    public TextAsset es;
    public TextAsset fr;
    public TextAsset it;
    public TextAsset pt;
    public TextAsset ru;


    /// <summary>
    /// Used only to reach its anal member to log which table was picked; if either is unset, the
    /// NullReferenceException is caught and logged, so loading goes on.
    /// </summary>
    public GameController table;

    /// <summary>
    /// These labels are filled once at start, and any left unassigned are skipped by SetText. Some
    /// pairs, such as newGame1 and newGame2, are given the same string name.
    /// </summary>
    public Text newGame1;
    public Text newGame2;
    public Text settings1;
    public Text settings2;
    public Text statistics1;
    public Text statistics2;
    public Text leaderboards;
    public Text achievements;
    public Text howToPlay;

    public Text score;
    public Text moves;
    public Text resets;

    public Text statsPlayed;
    public Text statsScore;
    public Text statsMoves;
    public Text statsWon;
    public Text statsTime;
    public Text statsStreak;

    public Text levelUp;
    public Text levelText;
    public Text settingsSfx;
    public Text settingsCardFront;
    public Text settingsCardBack;
    public Text settingsDraw;
    public Text settingsLocked1;
    public Text settingsLocked2;
    public Text naggerQuestion;
    public Text naggerTitle;
    public Text naggerYes;
    public Text naggerNever;
    public Text naggerLater;

    public Text gameOverWon;
    public Text gameOverLost;
    public Text gameOverScore;
    public Text gameOverMoves;
    public Text gameOverStreak;
    public Text shareButton;

    public Text euNotice;
    public Text euText;
    public Text euDetails;
    public Text euAccept;

    public Text crossTitle;
    public Text crossDownload;

    public Text nextButtonText;

    /// <summary>
    /// Keyed by each string element's name attribute; the values keep their raw text, and
    /// backslashes are removed only when a string is looked up.
    /// </summary>
    private Dictionary<string, string> allStrings = new Dictionary<string, string>();
    private XmlDocument doc;
    void Awake()
    {
        Debug.Log(Application.systemLanguage);

        doc = new XmlDocument();
        // With no resolver, the parser does not fetch any external resource the XML refers to, so
        // only the TextAsset's own text is read.
        doc.XmlResolver = null;

        // Matches on the name of the SystemLanguage enum value; for example, "German" selects the
        // de table.
        if (Application.systemLanguage.ToString() == "German")
        {
            doc.LoadXml(de.text);
            try
            {
                table.anal.LogEvent("translation", "de", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
        }
        else if (Application.systemLanguage.ToString() == "Spanish")
        {
            try
            {
                table.anal.LogEvent("translation", "es", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
            doc.LoadXml(es.text);
        }
        else if (Application.systemLanguage.ToString() == "French")
        {
            doc.LoadXml(fr.text);
            try
            {
                table.anal.LogEvent("translation", "fr", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
        }
        else if (Application.systemLanguage.ToString() == "Italian")
        {
            doc.LoadXml(it.text);
            try
            {
                table.anal.LogEvent("translation", "it", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
        }
        else if (Application.systemLanguage.ToString() == "Portuguese")
        {
            try
            {
                table.anal.LogEvent("translation", "pt", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
            doc.LoadXml(pt.text);
        }
        else if (Application.systemLanguage.ToString() == "Russian")
        {
            try
            {
                table.anal.LogEvent("translation", "ru", string.Empty);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
            doc.LoadXml(ru.text);
        }
        else // also English for other languages
        {
            try
            {
                // The fallback branch also records the actual system language name, so languages
                // without their own table still show up in the logged event.
                table.anal.LogEvent("translation", "en", Application.systemLanguage.ToString());
            }
            catch (System.NullReferenceException ex)
            {
                Debug.Log(ex.Message);
            }
            doc.LoadXml(en.text);
        }

        // Every element named string anywhere in the document counts, and elements without a name
        // attribute add nothing.
        XmlNodeList list = doc.GetElementsByTagName("string");
        foreach (XmlNode nodey in list)
        {
            foreach (XmlAttribute atty in nodey.Attributes)
            {
                if (atty.Name == "name")
                {
                    Debug.Log(atty.Value);
                    // Dictionary.Add throws on a repeated key, so a table with two entries of the
                    // same name stops Awake here and SetAllControls never runs.
                    allStrings.Add(atty.Value, nodey.InnerText);
                }
            }
        }
        Debug.Log("Strings loaded");
        // Runs only after the dictionary is complete, so each label gets its translated text
        // instead of the placeholder.
        SetAllControls();
    }

    public string GetString(string name)
    {
        if (allStrings.ContainsKey(name))
        {
            // Backslashes in the stored text are dropped; for example, a stored value Don\'t is
            // returned as Don't.
            return allStrings[name].Replace("\\", string.Empty);
        }
        else
        {
            Debug.Log("Can't find string: " + name);
            // A missing name is logged and returned as three question marks, so gaps show up on
            // screen instead of raising an exception.
            return "???";
        }
    }

    void SetAllControls()
    {
        // Main Menu
        SetText(newGame1, "menu_new_game");
        SetText(newGame2, "menu_new_game");
        SetText(settings1, "menu_options");
        SetText(settings2, "menu_options");
        SetText(statistics1, "menu_stats");
        SetText(statistics2, "menu_stats");
        SetText(leaderboards, "menu_leaderboards");
        SetText(achievements, "menu_achis");
        SetText(howToPlay, "menu_howto");

        // Game play
        SetText(score, "ingame_score");
        SetText(moves, "ingame_moves");
        SetText(resets, "ingame_resets");

        // Statistics 
        SetText(statsPlayed, "stats_played");
        SetText(statsScore, "stats_score");
        SetText(statsWon, "stats_won");
        SetText(statsMoves, "stats_moves");
        SetText(statsTime, "stats_time");
        SetText(statsStreak, "stats_streak");

        // Level ups
        SetText(levelUp, "ingame_levelup");
        SetText(levelText, "ingame_leveltext");

        // Settings
        SetText(settingsSfx, "settings_sfx");
        SetText(settingsCardFront, "settings_cardfront");
        SetText(settingsCardBack, "settings_cardback");
        SetText(settingsDraw, "settings_draw");
        SetText(settingsLocked1, "settings_locked");
        SetText(settingsLocked2, "settings_locked");

        // Nagger
        SetText(naggerQuestion, "naggerquestion");
        SetText(naggerTitle, "naggertitle");
        SetText(naggerYes, "yes");
        SetText(naggerNever, "never");
        SetText(naggerLater, "later");

        // Gameover
        SetText(gameOverLost, "ingame_gameover_lost");
        SetText(gameOverWon, "ingame_gameover_won");
        SetText(gameOverScore, "ingame_gameover_score");
        SetText(gameOverStreak, "ingame_streak");
        // Uses the same "ingame_moves" key as the in-game moves label above.
        SetText(gameOverMoves, "ingame_moves");
        SetText(shareButton, "ingame_button_share");

        // EU Notice
        SetText(euNotice, "eu_title");
        SetText(euText, "eu_text");
        SetText(euDetails, "eu_details");
        SetText(euAccept, "eu_accept");
        // Cross Promo
        SetText(crossTitle, "crosspromo_title");
        SetText(crossDownload, "crosspromo_download");
        // Next
        SetText(nextButtonText, "next");
    }

    void SetText(Text obj, string name)
    {
        // The null check lets a scene leave any label unassigned without stopping the rest of
        // SetAllControls.
        if (obj != null)
        {
            obj.text = GetString(name);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
