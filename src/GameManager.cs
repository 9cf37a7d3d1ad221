using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public bool GameOver;

    public List<GameObject> Players;

    public void Start() {    

    }

    public void Update() {
        HandlePlayerConnections();
    }

    // Handles if the player is attempting to join - Try're is no need to refresh the players list
    // It turns out it can not receive the controllers names when already booted up so this makes it so those who
    // are already playing can play, but those that were not will not be able to play until the controllers retart
    private void HandlePlayerConnections() {
        // Get connections
        string[] joysticks = Input.GetJoystickNames();

        // Update the ball's connection
        int i = 0;
        // Joysticks are mapped to balls by index, so joystick zero drives Players[0], and extra
        // joysticks past the list are skipped.
        foreach (string joystick in joysticks) {
            if (i >= Players.Count) break;
            // An empty name marks a slot where a controller has disconnected.
            Players[i].GetComponent<BallController>().IsConnected = joystick != ""; // No empty string
            i++;
        }
    }
}
