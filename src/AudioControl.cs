/*
 * Plays one-shot sound effects by name through the first two AudioSource components on the object,
 * and plays nothing when the "sfx" preference is 0. Only the full-flower sound uses the second
 * source, so its pitch can change without touching the other sounds.
 */
using UnityEngine;

public class AudioControl : MonoBehaviour {
    
    private AudioSource sfx, sfx2;

    public AudioClip cardSlide, menu, gameOver, fullFlower, levelUp;

    public GameState state;
    
    void Awake() {
       	sfx = GetComponents<AudioSource>()[0];
        sfx2 = GetComponents<AudioSource>()[1];
    }

	public void PlayClip(string name) {
		PlayClip(name, 1f);
	}

	public void PlayClip(string name, float pitch) {
		if (PlayerPrefs.GetInt ("sfx", 1) == 0) {
			return;
		}

		// A name that matches no case falls through the switch and plays nothing.
		switch (name) {
            case "cardSlide":
                sfx.PlayOneShot(cardSlide);
                break;
            case "menu":
                sfx.PlayOneShot(menu);
                break;
            case "gameOver":
                sfx.PlayOneShot(gameOver);
                break;
            case "levelUp":
                sfx.PlayOneShot(levelUp);
                break;
            case "fullFlower":
                sfx2.pitch = pitch;
                sfx2.PlayOneShot(fullFlower);
                break;
		}
	}
}
