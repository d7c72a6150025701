/*
 * Locks the camera while the player is inside this zone. The locked camera is parented to the zone
 * and moved to pivotPoint, and leaving the zone returns CameraKit to the tracking camera.
 */
using UnityEngine;

public class TrackingLocked : MonoBehaviour
{
    public GameObject pivotPoint;

    CameraKit cameraKit;

    void Awake()
    {
        cameraKit = FindObjectOfType<CameraKit>();
    }

    private void OnTriggerEnter(Collider collider) //Lock sur plateforme
    {
        if (collider.transform.CompareTag("Player"))
        {
            // Parenting makes the locked camera move with the zone, for example with a moving
            // platform, before it is placed at the pivot.
            cameraKit.cameras[(int)CameraKit.AnimatorState.TRACKING_LOCKED].transform.parent = transform;
            cameraKit.EnterTrackingLockedState(pivotPoint.transform.position);
        }
    }

    void OnTriggerExit(Collider collider)
    {
       if (collider.transform.CompareTag("Player"))
        {
            cameraKit.ExitTrackingLockedState();
        }
    }
}
