/*
 * Sets up the scene Main from code, then turns standard input into a short command language:
 * "joysticks", "press" and "axis" lines change the static Input state, and each "wait" line runs
 * the player loop and prints a report. Build must be registered in SceneManager.Scenes before
 * LoadScene, which looks the scene up by name and calls it. PrintScreen finds every object again
 * through GameObject.Find, so the names given in Build ("Timer Text", "Label 1" to "Label 4", the
 * ball and speaker names) must match the strings it searches for.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the host's part for the scene "Main", building its objects in code, feeding the
/// gamepads from lines of standard input and printing what the screen shows after each wait.
/// </summary>
public static class MainScene {
    public static readonly string[] BallNames = { "Player One", "Player Two", "Player Three", "Player Four" };

    public static void Build() {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.Players = new List<GameObject>();
        // The arena's top is at y 0.5 and it reaches past the balls' respawn box.
        new GameObject("Arena").AddComponent<BoxCollider>().size = new Vector3(8, 1, 6);

        for (int i = 0; i < 4; i++) {
            GameObject ball = new GameObject(BallNames[i]);
            // Integer arithmetic places the balls on a 3 by 2 grid one unit up: i 0 gives (-1.5,
            // 1, -1), i 1 gives (1.5, 1, -1), i 2 gives (-1.5, 1, 1) and i 3 gives (1.5, 1, 1).
            ball.transform.position = new Vector3(i % 2 * 3 - 1.5f, 1, i / 2 * 2 - 1);
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>();
            ball.AddComponent<MeshRenderer>();
            ball.AddComponent<CollideAndBounce>();
            BallController ballController = ball.AddComponent<BallController>();
            // Player numbers run from 1 to 4, the same numbers used in the label names that
            // PrintScreen looks up.
            ballController.Player = i + 1;
            ballController.Jump = ball.AddComponent<AudioSource>();
            ballController.Fall = ball.AddComponent<AudioSource>();
            gameManager.Players.Add(ball);

            GameObject label = new GameObject("Label " + (i + 1));
            label.AddComponent<Text>();
            label.AddComponent<Animator>();
            label.AddComponent<PlayerText>().Player = ballController;
        }

        foreach (Block.SpeakerTypes speakerType in new[] { Block.SpeakerTypes.Bottom, Block.SpeakerTypes.Top }) {
            GameObject speaker = new GameObject(speakerType + " Speaker");
            // The bottom speaker sits at x 5.5, beside the arena's edge at x 4, and the top one
            // sits six units above the centre.
            speaker.transform.position = speakerType == Block.SpeakerTypes.Bottom ? new Vector3(5.5f, 0.5f, 0) : new Vector3(0, 6, 0);
            speaker.AddComponent<Animator>();
            GameObject particles = new GameObject("Particles");
            particles.transform.parent = speaker.transform;
            particles.AddComponent<ParticleSystem>();
            speaker.AddComponent<Block>().SpeakerType = speakerType;
        }

        GameObject winnerText = new GameObject("Winner Text");
        winnerText.AddComponent<Text>();
        // PrintScreen prints a winner line only while this Animator is enabled, so nothing is
        // reported before it is turned on.
        winnerText.AddComponent<Animator>().enabled = false;
        GameObject timerText = new GameObject("Timer Text");
        timerText.AddComponent<Text>().text = "60";
        timerText.AddComponent<GameTimer>().WinnerText = winnerText;
    }

    public static void Main() {
        SceneManager.Scenes["Main"] = Build;
        SceneManager.LoadScene("Main");
        for (string line; (line = Console.ReadLine()) != null;) {
            // For example, "axis HorizontalPlayer1 1" splits into three words. Repeated spaces
            // give no empty words, and a line with fewer than two words is skipped, so a bare
            // "wait" does nothing.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2) continue;
            // A space-split line cannot hold an empty word, so "-" marks an empty joystick slot:
            // "joysticks pad - pad" sets the names to "pad", "" and "pad".
            if (words[0] == "joysticks") Input.JoystickNames = words.Skip(1).Select(name => name == "-" ? "" : name).ToArray();
            if (words[0] == "press") Input.Press(words[1]);
            if (words[0] == "axis") Input.Axes[words[1]] = float.Parse(words[2], CultureInfo.InvariantCulture);
            if (words[0] != "wait") continue;
            // The seconds are rounded to whole 0.02 s frames, so "wait 0.5" runs 25 frames before
            // the report.
            PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            PrintScreen();
        }
    }

    private static void PrintScreen() {
        // The time is Frame × 0.02, so after 25 frames it prints "time 0.50".
        Console.WriteLine("time " + PlayerLoop.Time.ToString("0.00", CultureInfo.InvariantCulture));
        Console.WriteLine("timer " + GameObject.Find("Timer Text").GetComponent<Text>().text);
        for (int i = 1; i <= 4; i++) {
            Text label = GameObject.Find("Label " + i).GetComponent<Text>();
            Console.WriteLine("label " + i + ": " + (label.enabled ? label.text : "(hidden)"));
        }
        GameObject winnerText = GameObject.Find("Winner Text");
        if (winnerText.GetComponent<Animator>().enabled) Console.WriteLine("winner: " + winnerText.GetComponent<Text>().text);
        // Balls whose MeshRenderer is disabled are left out of the report.
        foreach (GameObject ball in BallNames.Select(GameObject.Find).Where(ball => ball.GetComponent<MeshRenderer>().enabled)) {
            Vector3 position = ball.transform.position;
            Console.WriteLine(FormattableString.Invariant($"{ball.name} at ({position.x:0.00}, {position.y:0.00}, {position.z:0.00})"));
        }
        foreach (string speaker in new[] { "Bottom Speaker", "Top Speaker" }) {
            // Triggers is never cleared within a scene, so this counts every explosion since the
            // scene was last loaded.
            Console.WriteLine(speaker + " exploded " + GameObject.Find(speaker).GetComponent<Animator>().Triggers.Count(trigger => trigger == "Explode") + " times");
        }
    }
}
