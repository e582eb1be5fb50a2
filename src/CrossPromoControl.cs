/*
 * On wake, downloads a newline-separated record. If the record has at least five lines, a
 * non-empty first line, and an id not yet flagged in PlayerPrefs, it fetches an icon image, sets
 * the name text, builds a store link and shows the panel. Go and DontShow both store a per-id
 * flag, so later loads skip that record; Go also opens the link. Each call through table.anal is
 * wrapped so that a null reference only logs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CrossPromoControl : MonoBehaviour {

    public Image icon;
    public Text nameText;
    public GameController table;

    public GameObject promoPanel;

    private string url, id;

    void Awake() {
        StartCoroutine(CheckCrossInfo());
    }

    IEnumerator CheckCrossInfo() {
        WWW www = new WWW("http://apps.example/newapp.txt");
        yield return www;

        // Index 0 is the id, 2 is appended to the store link, 3 is the display name, and 4 is the
        // address the icon is fetched from.
        var txt = www.text.Trim().Split("\n"[0]);
        if (txt.Length >= 5 && txt[0].Length > 0) {
            id = txt[0];

            if (PlayerPrefs.GetInt("crosspromo" + id, 0) == 0 && id != "5") {

                www = new WWW (txt [4]);
                yield return www;
                try {
                    icon.sprite = Sprite.Create(www.texture , new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0), 100);
                
                    url = "https://play.google.com/store/apps/details?id=" + txt[2];
                    nameText.text = txt[3];
    
                    // The icon and url are set in every case, but the panel appears only when both
                    // the name and the link suffix are non-empty.
                    if (nameText.text.Length > 0 && txt[2].Length > 0) {
                        promoPanel.SetActive(true);
                    }

                    Debug.Log("Crosspromo load done ");
                    try {
                        table.anal.LogEvent("game", "crosspromo shown", "", 0);
                    } catch (System.NullReferenceException e) {
                        Debug.Log(e.Message);
                    }
                } catch (System.Exception e) {
                    Debug.Log("Problem loading crosspromo: " + e.ToString());
                }
            }
        }
    }

    public void Go() {
        // url stays null until a load gets this far, so an earlier Go opens nothing and only
        // stores the flag and logs.
        if (url != null && url.Length > 0 && url.StartsWith("http")) {
            Application.OpenURL(url);
        }
        PlayerPrefs.SetInt("crosspromo" + id, 1);

        try {
            table.anal.LogEvent("game", "crosspromo download", "", 0);
        } catch(System.NullReferenceException e) {
            Debug.Log(e.Message);
        }
    }

    public void DontShow() {        
        PlayerPrefs.SetInt("crosspromo" + id, 1);

        try {
            table.anal.LogEvent("game", "crosspromo no", "", 0);
        } catch(System.NullReferenceException e) {
            Debug.Log(e.Message);
        }
    }
}
