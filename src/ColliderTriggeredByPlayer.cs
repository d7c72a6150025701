/*
 * Tracks whether an object tagged Player is inside this trigger, and keeps a reference to that
 * object while it is.
 */
using UnityEngine;

public class ColliderTriggeredByPlayer : MonoBehaviour
{
    public bool istriggered;
    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        istriggered = false;
        player = null;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            player = other.gameObject;
            istriggered = true;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // Any Player-tagged exit clears both fields, even if another Player-tagged object is
            // still inside.
            player = null;
            istriggered = false;
        }
    }
}
