/*
 * Shows one player's score or a join prompt, hiding the label while that player's controller is
 * not connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerText : MonoBehaviour {
    public BallController Player;
    Text Text;
    Animator Animator;
    GameManager GameManager;

    void Start() {
        Text = GetComponent<Text>();
        Animator = GetComponent<Animator>();
        GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Update () {
        Text.enabled = Player.IsConnected;
        // Sets tet if not playing
        if (Player.IsPlaying || GameManager.GameOver) {
            Text.text = "Score: " + Player.Score;
            Text.color = new Color32(255, 255, 255, 255);
            Text.alignment = TextAnchor.MiddleLeft;
        } else {
            Text.text = "Press A to join";
            Text.alignment = TextAnchor.MiddleCenter;
        }

        // Enables animations if not playing and the game is not over
        Animator.enabled = !Player.IsPlaying && !GameManager.GameOver;
    }
}
