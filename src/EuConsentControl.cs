/*
 * Shows a consent menu only when the "euaccept" preference is unset and a remote check answers
 * exactly "1"; once accepted, the menu is hidden at wake and no check is made. Accept stores that
 * flag, and Details opens a privacy text. Each method logs an event through table.anal and only
 * logs a null reference instead of throwing.
 */
using UnityEngine;
using System.Collections;

public class EuConsentControl : MonoBehaviour {
    public GameObject theMenu;
    public GameController table;

    void Awake() {
        if (PlayerPrefs.GetInt("euaccept", 0) == 0) {
            StartCoroutine(CheckCountry());
        } else {
            theMenu.SetActive(false);
        }
    }

    IEnumerator CheckCountry() {
        WWW www = new WWW ("http://apps.example/geo/iseu.php");
        yield return www;

        // The reply is trimmed first, so a trailing newline still counts as "1"; any other reply
        // leaves the menu in its current state.
        if (www.text.Trim() == "1") {
            theMenu.SetActive(true);

            try {
                table.anal.LogEvent("game", "show eu consent", "", 0);
            } catch (System.NullReferenceException e) {
                Debug.Log(e.Message);
            }
        }
    }

    public void Details() {
        Application.OpenURL("http://apps.example/android_privacy.txt");
        try {
            table.anal.LogEvent("game", "eu consent details", "", 0);
        } catch (System.NullReferenceException e) {
            Debug.Log(e.Message);
        }
    }

    public void Accept() {
        PlayerPrefs.SetInt("euaccept", 1);
        try {
            table.anal.LogEvent("game", "eu consent accept", "", 0);
        } catch (System.NullReferenceException e) {
            Debug.Log(e.Message);
        }
    }
}
