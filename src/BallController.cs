using UnityEngine;

/// <summary>
/// Each ball reads its own input axes and buttons by appending Player to the axis name, so Player
/// must match an axis set defined in the input settings.
/// </summary>
public class BallController : MonoBehaviour {
    public int Player;
    public bool IsPlaying = false;
    public bool IsConnected = false;
    public int Score = 0;
    public float MovementSpeed = 25.0f;
    public float JumpSpeed = 5.0f;
    public float MaximumVelocity = 5.0f;

    [Header("Sounds")]
    public AudioSource[] BounceSounds;
    public AudioSource Jump;
    public AudioSource Fall;

    private Rigidbody Rigidbody;
    private SphereCollider SphereCollider;
    private MeshRenderer MeshRenderer;
    private GameManager GameManager;

    private void Start() {
        GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Rigidbody = GetComponent<Rigidbody>();
        SphereCollider = GetComponent<SphereCollider>();
        MeshRenderer = GetComponent<MeshRenderer>();
    }

    private void Update() {
        // Input is ignored after the round ends, so a fall during the winner screen neither resets
        // score nor awards points.
        if (GameManager.GameOver) return;

        // Set IsPlaying if pressing the button to play
        if (!IsPlaying && Input.GetButtonDown("JumpPlayer" + Player)) IsPlaying = true;

        // Reset position if the player falls
        if (transform.position.y < -4.0f) {
            // Falling drops the player out until they press jump again; the same press then
            // rejoins them at the new random spot.
            IsPlaying = false;
            Score = 0;
            Fall.Play();
            // Every other ball still playing gains one point per fall, so a fall with three
            // opponents in play hands out three points in total.
            foreach (GameObject p in GameManager.Players) {
                BallController b = p.GetComponent<BallController>();
                if (b.Player != Player && b.IsPlaying) b.Score++;
            }
            transform.position = GetRandomPosition();
            // Velocity is zeroed so the respawned ball does not carry its falling speed to the new
            // position.
            Rigidbody.velocity = Vector3.zero;
        }

        // Disable if the player is not playing
        Rigidbody.isKinematic = !IsPlaying;
        // A ball not playing is hidden and has no collider, so explosions and other balls cannot
        // touch it.
        SphereCollider.enabled = IsPlaying;
        MeshRenderer.enabled = IsPlaying;
    }

    // FixedUpdate is called at regular intevrals (normally 50fps) and better for physics
    private void FixedUpdate() {

        // Reset any leftover movement upon game end or while at the start of the game
        Rigidbody.isKinematic = GameManager.GameOver || !IsPlaying;
        // Kinematic is set before the early return so balls freeze in place once the round ends.
        if (GameManager.GameOver) return;

        HandleMovement();
        HandleJump();
        ClampVelocities(); // manually clamps velocity to ensure max velocity is a certain number
    }

    private void HandleMovement() {
        // Get movement as two dirrerent values
        float ballHorizontal = Input.GetAxis("HorizontalPlayer" + Player);
        float ballVertical = Input.GetAxis("VerticalPlayer" + Player);

        // Combine values into a Vector3
        Vector3 movement = new Vector3(ballHorizontal, 0.0f, ballVertical);

        // Addd force based on movement speed
        Rigidbody.AddForce(movement * MovementSpeed);
    }

    private void HandleJump() {
        // Check if jump is pressed
        if (Input.GetButtonDown("JumpPlayer" + Player)) {

            RaycastHit hit;
            // The one-unit downward ray acts as the ground check, so a ball in the air cannot jump
            // again.
            Physics.Raycast(
                transform.position,
                Vector3.down,
                out hit,
                1 // length of raycast
            );

            // If the ray hits something or the velocity is low enough to jump
            if (hit.transform && Rigidbody.velocity.y <= 1.0f) {
                // VelocityChange ignores mass, so JumpSpeed is added straight to vertical speed
                // before ClampVelocities, which leaves the y axis alone.
                Rigidbody.AddForce(Vector3.up * JumpSpeed, ForceMode.VelocityChange);
                Jump.Play();
            }
        }
    }

    private void ClampVelocities() {
        // Each axis is clamped on its own, so the diagonal speed can reach MaximumVelocity times
        // the square root of two, about 7.07 at 5.
        float ballVelocityX = Mathf.Clamp(Rigidbody.velocity.x, -MaximumVelocity, MaximumVelocity);
        float ballVelocityZ = Mathf.Clamp(Rigidbody.velocity.z, -MaximumVelocity, MaximumVelocity);
        Rigidbody.velocity = new Vector3(ballVelocityX, Rigidbody.velocity.y, ballVelocityZ);
    }
    
    private Vector3 GetRandomPosition() {
        // The respawn box is X in -3 to 3, Y in 2 to 4 and Z in -2 to 2, above the fall limit of
        // -4.
        float randomX = UnityEngine.Random.Range(-3.0f, 3.0f); // X
        float randomY = UnityEngine.Random.Range(2.0f, 4.0f); // Y
        float randomZ = UnityEngine.Random.Range(-2.0f, 2.0f); // Z
        return new Vector3(randomX, randomY, randomZ);
    }
}
