/*
 * A kill volume for falls. The player dies with the fall cause, gets a random spin impulse and the
 * camera switches to its death state. Beclier and PunchGouin objects that enter are destroyed.
 */
using UnityEngine;

public class FallingDeath : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        if(collider.GetComponent<PlayerControler>())
        {
            collider.GetComponent<PlayerControler>().Die("PlayerFallDeath");
            // Each torque axis is random in [-1, 1], applied as an instant impulse.
            collider.GetComponent<PlayerControler>().gameObject.GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)), ForceMode.Impulse);
            FindObjectOfType<CameraKit>().ChangeAnimatorState((int)CameraKit.AnimatorState.DEATH);
        }
        if (collider.GetComponent<Beclier>() || collider.GetComponent<PunchGouin>())
        {
            Destroy(collider.gameObject);
        }
    }
}
