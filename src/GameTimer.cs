using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameTimer : MonoBehaviour {
    public GameObject WinnerText;
    public int GameTime = 60;

    private Text Text;
    private GameManager GameManager;
    private bool TimerStarted = false;

    private void Start() {
        // Get refrence to script
        GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Initalize timer text
        Text = GetComponent<Text>();
    }

    private void Update() {
        // Start the countdown only if there is more than one person playing
        if (!TimerStarted && GetNumberOfPlayersPlaying() > 1) {
            TimerStarted = true;
            // The first tick comes a second after two players are in, then Timer reschedules
            // itself each second until zero.
            Invoke("Timer", 1);
        }
    }

    private void Timer() {
        // Decrement time
        GameTime--;

        // Update timer text
        Text.text = GameTime.ToString();

        // Start the timer
        if (GameTime > 0) {
            Invoke("Timer", 1);
        } else {
            HandleWinning();
        }
    }

    // Displays wiinning animation
    private void HandleWinning() {
        GameManager.GameOver = true;

        // Start the animation
        WinnerText.GetComponent<Animator>().enabled = true;

        // Set text
        int winner = GetWinner();
        // Winner numbers start at one, matching the player labels rather than list indices.
        WinnerText.GetComponent<Text>().text = winner != -1 ? "Player " + winner + " Wins!" : "Tie Game!";

        // Restart game
        Invoke("Restart", 5);
    }

    // Restarts game
    private void Restart() {
        GameManager.GameOver = false;
        // Unfortunatly refers to the actual scene name and can not be another int for support / uneditor interfaces
        SceneManager.LoadScene("Main");
    }

    private int GetWinner() {
        int winner = -1;
        int highScore = int.MinValue;

        // Get the player with the highest score, a shared highest score is a tie
        for (int i = 0; i < GameManager.Players.Count; i++) {
            BallController bc = GameManager.Players[i].GetComponent<BallController>();
            if (bc.Score > highScore) {
                highScore = bc.Score;
                // A later higher score removes an earlier tie, so the result is a tie only when
                // the final top score is shared.
                winner = i + 1;
            } else if (bc.Score == highScore) winner = -1;
        }
        return winner;
    }

    private int GetNumberOfPlayersPlaying() {
        int playing = 0;
        // Foreach to incriment count of players playing
        foreach (GameObject player in GameManager.Players) {
            if (player.GetComponent<BallController>().IsPlaying) {
                playing++;
            }
        }
        return playing;
    }
}
