using UnityEngine;

public class CollideAndBounce : MonoBehaviour {
    private Rigidbody Rigidbody { get; set; }

    private void Start() {
        Rigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Players are matched by object name, so renaming a ball in the scene quietly turns off this
    /// bounce.
    /// </summary>
    private void OnCollisionEnter(Collision collisionInfo) {
        // Identified player by string name
        if (collisionInfo.collider.name == "Player One" || collisionInfo.collider.name == "Player Two" ||
            collisionInfo.collider.name == "Player Three" || collisionInfo.collider.name == "Player Four") {
            // Explosion
            Rigidbody.AddExplosionForce(
                500.0f, // Really high force
                collisionInfo.contacts[0].point, // First point of contact
                1.0f, 0.0f, // Radius and upwards modifier
                ForceMode.VelocityChange // Force type
            );
        }
    }
}
