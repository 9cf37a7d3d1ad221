/*
 * Drives the game scripts through the plain engine. xunit builds a new instance for each test, so
 * each test starts from a freshly loaded Main scene that has already run one frame. From there a
 * test sets input, moves bodies or changes scores, runs the loop and asserts on components found
 * by name. Press queues jump buttons and then runs one frame, because a pressed button counts as
 * down only in the frame after it is pressed. The lookup helpers search by name on every call, so
 * they keep working after a round end reloads the scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so these tests stay in one class, which xunit runs one at a time.
public class GameTests {
    public GameTests() {
        // Input is static and LoadScene does not touch it, so joystick names, axes and pending
        // presses left by an earlier test must be cleared here.
        Input.Reset();
        SceneManager.Scenes["Main"] = MainScene.Build;
        SceneManager.LoadScene("Main");
        // The first frame sends Start to every script, so each test begins with all scripts
        // started.
        PlayerLoop.Run(0.02f);
    }

    private static BallController Ball(int player) => GameObject.Find(MainScene.BallNames[player - 1]).GetComponent<BallController>();
    private static Rigidbody Body(int player) => Ball(player).GetComponent<Rigidbody>();
    private static Text Label(int player) => GameObject.Find("Label " + player).GetComponent<Text>();
    private static Text TimerText() => GameObject.Find("Timer Text").GetComponent<Text>();

    private static void Press(params int[] players) {
        foreach (int player in players) Input.Press("JumpPlayer" + player);
        PlayerLoop.Run(0.02f);
    }

    [Fact]
    public void PressingJumpJoinsTheBallAndItsLabelShowsTheScore() {
        Input.JoystickNames = new[] { "pad" };
        PlayerLoop.Run(0.02f);
        // A connected player who has not joined is expected to see a centred, animated prompt
        // while the ball stays hidden.
        Assert.Equal(("Press A to join", TextAnchor.MiddleCenter, true), (Label(1).text, Label(1).alignment, Label(1).GetComponent<Animator>().enabled));
        Assert.False(Ball(1).GetComponent<MeshRenderer>().enabled);

        Press(1);
        Assert.True(Ball(1).IsPlaying && Ball(1).GetComponent<SphereCollider>().enabled && Ball(1).GetComponent<MeshRenderer>().enabled);
        Assert.False(Body(1).isKinematic);
        Assert.Equal(("Score: 0", TextAnchor.MiddleLeft, new Color32(255, 255, 255, 255), false),
            (Label(1).text, Label(1).alignment, Label(1).color, Label(1).GetComponent<Animator>().enabled));
    }

    [Fact]
    public void HeldAxesPushTheBallUpToMaximumVelocityOnEachAxis() {
        Press(1);
        Input.Axes["HorizontalPlayer1"] = 1;
        Input.Axes["VerticalPlayer1"] = 1;
        // Half a second is 25 frames of held input, which is expected to be enough for both
        // horizontal speeds to reach the cap.
        PlayerLoop.Run(0.5f);
        Assert.Equal((Ball(1).MaximumVelocity, Ball(1).MaximumVelocity), (Body(1).velocity.x, Body(1).velocity.z));
    }

    [Fact]
    public void JumpWorksOnlyWithinOneUnitOfTheGround() {
        // The ball is placed two units above its resting height of y 1, so both jump presses that
        // follow are expected to be refused while it falls.
        Ball(1).transform.position = new Vector3(-1.5f, 3, -1);
        Press(1);
        Press(1);
        Assert.True(Body(1).velocity.y < 0);
        Assert.False(Ball(1).Jump.isPlaying);

        PlayerLoop.Run(0.8f);
        Press(1);
        // The lower bound leaves room for gravity, which takes about 0.2 (9.81 × 0.02) from the
        // vertical speed in each physics step.
        Assert.InRange(Body(1).velocity.y, Ball(1).JumpSpeed - 1, Ball(1).JumpSpeed);
        Assert.True(Ball(1).Jump.isPlaying);
        PlayerLoop.Run(1.5f);
        // The physics step snaps a landed sphere to the box top (0.5) plus its radius (0.5), so
        // the resting height is exactly 1.
        Assert.Equal(1, Ball(1).transform.position.y);
    }

    [Fact]
    public void AFallDropsThePlayerOutAndScoresTheOthersInPlay() {
        Press(1, 2);
        Ball(1).Score = 3;
        // At y -5 the ball is far below the arena top at 0.5, so the next frame is expected to
        // count as a fall.
        Ball(1).transform.position = new Vector3(0, -5, 0);
        PlayerLoop.Run(0.02f);
        Vector3 position = Ball(1).transform.position;
        Assert.Equal((false, 0, true, false), (Ball(1).IsPlaying, Ball(1).Score, Ball(1).Fall.isPlaying, Ball(1).GetComponent<MeshRenderer>().enabled));
        Assert.Equal(Vector3.zero, Body(1).velocity);
        Assert.True(position.x >= -3 && position.x <= 3 && position.y >= 2 && position.y <= 4 && position.z >= -2 && position.z <= 2);
        // Only player 2, who joined, scores; player 3 never pressed jump, so it stays out of play.
        Assert.Equal((1, 0), (Ball(2).Score, Ball(3).Score));

        Press(1);
        Assert.True(Ball(1).IsPlaying);
    }

    [Fact]
    public void BottomSpeakerPushesOnlyNearbyShownBodiesAndKeepsGoingOff() {
        Press(1, 2);
        // Ball 3 at (4, 1, 1) is about 1.87 from the speaker at (5.5, 0.5, 0), closer than ball 1
        // at 2, yet it has not joined and must stay still; ball 2 at (1.5, 1, -1) is about 4.1
        // away.
        Ball(1).transform.position = new Vector3(3.5f, 1, 0);
        Ball(3).transform.position = new Vector3(4, 1, 1);
        GameObject speaker = GameObject.Find("Bottom Speaker");
        speaker.GetComponent<Block>().Explode();
        Assert.True(Body(1).velocity.y > 0);
        Assert.Equal((Vector3.zero, Vector3.zero), (Body(2).velocity, Body(3).velocity));
        ParticleSystem particles = speaker.GetComponent<Block>().GetComponentInChildren<ParticleSystem>();
        // The particle system lives on the child object "Particles", so it is reached through
        // GetComponentInChildren.
        Assert.Equal(("Explode", true, 4.0f), (string.Join(",", speaker.GetComponent<Animator>().Triggers), particles.isPlaying, particles.main.simulationSpeed));

        PlayerLoop.Run(10);
        // The first explosion plus those that follow in ten seconds must come to between 3 and 11
        // triggers.
        Assert.InRange(speaker.GetComponent<Animator>().Triggers.Count, 1 + 2, 1 + 10);
    }

    [Fact]
    public void TopSpeakerPushesEveryPlayingBall() {
        Press(1, 2);
        GameObject.Find("Top Speaker").GetComponent<Block>().Explode();
        Assert.NotEqual(Vector3.zero, Body(1).velocity);
        Assert.NotEqual(Vector3.zero, Body(2).velocity);
        Assert.Equal(Vector3.zero, Body(3).velocity);
    }

    [Fact]
    public void TouchingPlayersBounceApartButOnlyOffBallsNamedAsPlayers() {
        Press(1, 2, 3, 4);
        // Ball 2 at x -0.6 is 0.9 from ball 1 at x -1.5, which is less than the radius sum of 1,
        // so they touch; ball 4 touches ball 3 the same way, but its new name is expected to keep
        // ball 3 from bouncing.
        Ball(2).transform.position = new Vector3(-0.6f, 1, -1);
        Ball(4).transform.position = new Vector3(-0.6f, 1, 1);
        Ball(4).name = "Player Five";
        PlayerLoop.Run(0.02f);
        Assert.True(Body(1).velocity.x < 0 && Body(2).velocity.x > 0);
        Assert.Equal(0, Body(3).velocity.x);
    }

    [Fact]
    public void JoystickNamesConnectPlayersBySlot() {
        // There are five names for four players; the empty second name leaves slot 2 unconnected,
        // and only the first four slots are checked.
        Input.JoystickNames = new[] { "pad", "", "pad", "pad", "pad" };
        PlayerLoop.Run(0.02f);
        Assert.Equal(new[] { true, false, true, true }, Enumerable.Range(1, 4).Select(player => Ball(player).IsConnected));
        Assert.Equal(new[] { true, false, true, true }, Enumerable.Range(1, 4).Select(player => Label(player).enabled));
    }

    [Fact]
    public void TimerCountsDownOnlyWithTwoPlaying() {
        Press(1);
        // Two seconds with a single player must leave the timer at "60".
        PlayerLoop.Run(2);
        Assert.Equal("60", TimerText().text);
        Press(2);
        PlayerLoop.Run(1);
        Assert.Equal("59", TimerText().text);
        PlayerLoop.Run(1);
        Assert.Equal("58", TimerText().text);
    }

    [Fact]
    public void RoundEndNamesTheWinnerOrATieThenReloadsTheScene() {
        // Scores of 1 and 3 should name player 2, and 1 and 1 should give a tie; the second pass
        // runs in the scene reloaded at the end of the first.
        foreach (int secondScore in new[] { 3, 1 }) {
            Input.JoystickNames = new[] { "pad", "pad", "pad" };
            Press(1, 2);
            // With one second left, the following one-second run ends the round.
            TimerText().GetComponent<GameTimer>().GameTime = 1;
            Ball(1).Score = 1;
            Ball(2).Score = secondScore;
            PlayerLoop.Run(1);
            // A press after the round has ended must not bring player 3 into play.
            Press(3);
            GameObject winnerText = GameObject.Find("Winner Text");
            Assert.Equal((true, true, false), (GameObject.Find("GameManager").GetComponent<GameManager>().GameOver, winnerText.GetComponent<Animator>().enabled, Ball(3).IsPlaying));
            Assert.Equal(secondScore == 3 ? "Player 2 Wins!" : "Tie Game!", winnerText.GetComponent<Text>().text);
            Assert.True(Body(1).isKinematic && Body(2).isKinematic);
            Assert.Equal(("Score: 1", "Score: 0"), (Label(1).text, Label(3).text));

            // Five seconds later the scene is expected to have reloaded, with the round reset and
            // the timer back at "60".
            PlayerLoop.Run(5);
            Assert.Equal((false, "60", false), (GameObject.Find("GameManager").GetComponent<GameManager>().GameOver, TimerText().text, Ball(1).IsPlaying));
        }
    }
}
