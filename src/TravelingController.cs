/*
 * Drives the start-of-level traveling shot along a Cinemachine dolly path. It also moves an
 * optional look-ahead cart just in front of the dolly. The shot hands over to CameraKit's chosen
 * camera when skipped, near the path's end, or when travelAtStart is off.
 */
using UnityEngine;
using Cinemachine;

public class TravelingController : MonoBehaviour
{
    public CinemachineVirtualCamera vCamera;
    public CinemachineSmoothPath path;
    public GameObject lookAtTransform;
    public bool isLookingForward;

    public float speed;

    CameraKit cameraKit;

    float maxDeceleration;
    float minDeceleration;
    float curDeceleration;
    float spdDeceleration;

    int maxPos;
    /// <summary>
    /// Accumulated path position; it keeps advancing each frame even while the traveling camera is
    /// not active.
    /// </summary>
    float currentPos;

    CinemachineTrackedDolly track;

    void Awake()
    {
        cameraKit = GetComponentInParent<CameraKit>();
        track = vCamera.GetCinemachineComponent<CinemachineTrackedDolly>();

        if(isLookingForward)
        {
            lookAtTransform.GetComponent<CinemachineDollyCart>().enabled = true;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        spdDeceleration = 5;
        maxDeceleration = 10;
        minDeceleration = 3;
        curDeceleration = maxDeceleration;

        maxPos = path.m_Waypoints.Length;
    }

    // Update is called once per frame
    void Update()
    {
        // The divisor starts at 10 and drops 5 per second to a floor of 3, reached after 1.4
        // seconds.
        curDeceleration = Mathf.Clamp(curDeceleration -= Time.deltaTime * spdDeceleration, minDeceleration, maxDeceleration);

        // Progress per second is speed divided by that divisor, clamped to the waypoint count;
        // speed 3 gives 0.3 at first, rising to 1.
        track.m_PathPosition = Mathf.Clamp(currentPos += Time.deltaTime * speed / curDeceleration, 0, maxPos);

        if(isLookingForward)
        {
            // Placing the look-ahead cart 0.05 ahead gives the camera a point slightly further
            // along the path to look at.
            lookAtTransform.GetComponent<CinemachineDollyCart>().m_Position = track.m_PathPosition + 0.05f;
        }

        if (cameraKit.cameras[(int)CameraKit.AnimatorState.TRAVELING].activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetAxisRaw("ButtonB") == 1)
            {
                // A skip is taken only once the transition value is at or below 0.1.
                if(FindObjectOfType<Transition>().value <= 0.1f)
                {
                    cameraKit.ChangeAnimatorState(cameraKit.numCamToTransition);
                }
            }

            // The shot ends 0.8 before the last position, or at once when travelAtStart is off.
            if (track.m_PathPosition > maxPos - 0.8f || !cameraKit.travelAtStart)
            {
                cameraKit.ChangeAnimatorState(cameraKit.numCamToTransition);
            }
        }
    }
}
