/*
 * Runs one timed speaker that pushes balls at random intervals. Start schedules DoExplosion, which
 * calls Explode and then schedules itself again. Explode picks the push by SpeakerType, then plays
 * the animation and particles. Bottom speakers push nearby bodies; Top speakers push every player.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {
    public enum SpeakerTypes { Bottom, Top }

    [Header("Explosion")]
    public float ExplosionOverlapRadius = 3.0f;
    public float ExplosionRadius = 3.0f;
    public float ExplosionForce = 3.0f;
    public float ExplosionUpwardsModifier = 3.0f;

    [Header("Timing")]
    public float RandomRangeStart = 1.0f;
    public float RandomRangeEnd = 5.0f;

    [Header("Type")]
    public SpeakerTypes SpeakerType = SpeakerTypes.Bottom;

    private Animator Animator { get; set; }
    private ParticleSystem ParticleSystem { get; set; }

    private GameManager GameManager { get; set; }
    /// <summary>
    /// Holds the same list object as GameManager.Players, so players later added to that list are
    /// pushed too.
    /// </summary>
    private List<GameObject> Players { get; set; }

    private void Start() {
        Animator = GetComponent<Animator>();
        ParticleSystem = GetComponentInChildren<ParticleSystem>();

        // Get references to other scripts
        GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Players = GameManager.Players;

        // Randomly explode after a random time start and end time
        Invoke("DoExplosion", Random.Range(RandomRangeStart, RandomRangeEnd));
    }

    // Periodically explodes and call itself after a random range to explode again
    private void DoExplosion() {
        Explode();
        // Each delay is drawn anew, by default between 1 and 5 seconds, so explosions keep
        // repeating at uneven gaps.
        Invoke("DoExplosion", Random.Range(RandomRangeStart, RandomRangeEnd));
    }

    public void Explode() {
        // Set values dynamically
        if (SpeakerType == SpeakerTypes.Bottom) {
            ExplodeBottomSpeaker();
        } else if (SpeakerType == SpeakerTypes.Top) {
            ExplodeTopSpeaker();
        }
       
        // Start animations
        Animator.SetTrigger("Explode");
        // The main module is a handle whose setters write through to the system, so the effect
        // plays four times faster.
        ParticleSystem.MainModule Main = ParticleSystem.main;
        Main.simulationSpeed = 4.0f;
        ParticleSystem.Play();
    }

    private void ExplodeBottomSpeaker() {
        Vector3 position = transform.position;

        // Get the nearby balls to nearby style explosion
        Collider[] balls = Physics.OverlapSphere(position, ExplosionOverlapRadius);

        // Any collider in range is pushed if its object has a Rigidbody, not only the balls.
        foreach (Collider nearbyBalls in balls) {
           Rigidbody nearbyBallsRigidbody = nearbyBalls.GetComponent<Rigidbody>();
            if (nearbyBallsRigidbody != null) {
                nearbyBallsRigidbody.AddExplosionForce(
                    ExplosionForce,
                    position,
                    ExplosionRadius,
                    ExplosionUpwardsModifier,
                    ForceMode.VelocityChange
                );
            }
        }
    }

    private void ExplodeTopSpeaker() {
        // Iterate through each ball
        foreach (GameObject p in Players) {
            Rigidbody pr = p.GetComponent<Rigidbody>();

            // Use excplosion addforce with new values
            pr.AddExplosionForce(ExplosionForce * 0.2f, transform.position, 15.0f, 0.0f, ForceMode.VelocityChange);
        }
    }
}
