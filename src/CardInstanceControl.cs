/*
 * Per-card view component that swaps between the face and back sprites while keeping detail.faceUp
 * in step with them, and hides a removed card by turning off its renderer and collider.
 */
using UnityEngine;

public class CardInstanceControl : MonoBehaviour {

    public GameState.Card detail;

    public Sprite face, back;
    public BoxCollider2D collider;
    public SpriteRenderer renderer;
    public ParticleSystem particles;

    void Awake() {
        renderer = GetComponent<SpriteRenderer>();
    }
	
	public void FaceUp() {
        if (!detail.faceUp) {
            renderer.sprite = face;
        } else {
            renderer.sprite = back;
        }
        detail.faceUp = !detail.faceUp;
    }

    public void Disappeared() {
        renderer.enabled = false;
        collider.enabled = false;
    }
    
}
