/*
 * A rolling ball with a capped speed. It is held still while the camera is busy with an action and
 * kills the player on contact.
 */
using UnityEngine;

public class GiantBall : MonoBehaviour
{
    private float maxSpeed = 3.5f;

    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
		if (FindObjectOfType<CameraKit>().isOnAction)
		{
			// Zeroing velocity and disabling gravity each frame holds the ball in place; gravity
			// returns on the first frame after the action.
			rb.velocity = Vector3.zero;
			rb.useGravity = false;
		}
		else
		{
			rb.useGravity = true;
		}

		if (rb.velocity.magnitude > maxSpeed)
        {
            // For example, a speed of 5 is rescaled to 3.5 and keeps its direction.
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerControler>())
        {
            other.GetComponent<PlayerControler>().Die("PlayerNormalDeath");
            gameObject.layer = LayerMask.NameToLayer("GiantBall");
        }
    }
}
