/*
 * Carries the player with the platform by parenting them to it while inside its trigger and
 * unparenting them to the scene root when they leave.
 */
using UnityEngine;

public class SimplePlateform : MonoBehaviour
{
    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            collider.transform.SetParent(this.gameObject.transform);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            collider.transform.SetParent(null);
        }
    }

}
