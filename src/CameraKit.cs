/*
 * Switches between Cinemachine cameras for the level (close-up, start-of-level traveling,
 * tracking, locked tracking and death) and applies mouse-wheel or trigger zoom to the tracking
 * camera. Each entry of cameras is activated by its index, which matches AnimatorState. Awake
 * caches components and the player, Start configures the cameras and picks the first one, and
 * Update applies zoom. Other components switch views through ChangeAnimatorState and read
 * isOnAction to know whether a cinematic view is showing.
 */
using UnityEngine;
using Cinemachine;

public class CameraKit : MonoBehaviour
{
    [Tooltip("Quelques conseils d'utilisation des différentes caméras")]
    [TextArea(1, 10)]
    public string note = "-La variable 'Travel At Start' active ou désactive le mouvement de traveling en début de niveau\n-Pour configurer le rail de traveling, aller dans l'object 'Traveling' puis 'Path'. Ajouter ou retirer des waypoints et déplacer les dans l'éditeur.Le 'lookAt' est la position à laquelle la camera va regarder\n-Pour configurer le cercle de vision de la Tracking-camera allez dans 'StateDrivenCamera' puis 'TrackingCam'. Changez les valeur des 'rig' dans la catégorie 'orbits'. Vous pouvez avoir une prévisualisation du cercle de vision dans l'éditeur en lançant le jeu\n-Pour ajouter des zones où la camera se lock à un endroit et suit le player, aller dans l'object 'TrackingLockedList'. Une zone correspond à un endroit où la camera se bloquera sur le point de pivot en enfant. Il peut y avoir autant de zone que l'on veut, mais elles ne doivent pas se superposer";
    public bool travelAtStart = false;
    /// <summary>
    /// True only while the CLOSE_UP or TRAVELING camera is active; EventBackground reads it to hold
    /// off shooting stars.
    /// </summary>
    public bool isOnAction = false;
    /// <summary>
    /// Index of the camera that becomes active after the traveling shot or at start, used as a raw
    /// index into cameras.
    /// </summary>
    public int numCamToTransition = 0;

    /// <summary>
    /// Indexed by AnimatorState, so entries 0 to 4 must be in enum order. Other code uses indexes
    /// beyond the enum as well.
    /// </summary>
    public GameObject[] cameras;

    private CinemachineVirtualCamera closeUpCamera;
    private CinemachineFreeLook trackingCamera;
    private CinemachineFreeLook trackingLockedCamera;
    private CinemachineVirtualCamera deathCamera;

    private PlayerControler player;
    
    /// <summary>
    /// Position in each orbit's zoom range, from 0 (closest) to 1 (farthest); starts a quarter of
    /// the way out.
    /// </summary>
    float zoomPercentage = .25f;
    /// <summary>
    /// Smoothed zoom velocity carried between frames so zoom eases out after input stops.
    /// </summary>
    float wheelSpeed;
    float[] radiusZoomMin = new float[3];
    float[] radiusZoomMax = new float[3];
    float[] heightZoomMin = new float[3];
    float[] heightZoomMax = new float[3];

    public enum AnimatorState
    {
        CLOSE_UP,
        TRAVELING,
        TRACKING,
        TRACKING_LOCKED,
        DEATH
    }

    void Awake()
    {
        // The player must exist before Start, as SetCloseUp and SetTracking read its lookAt
        // transform.
        player = FindObjectOfType<PlayerControler>();

        closeUpCamera = cameras[(int)AnimatorState.CLOSE_UP].GetComponent<CinemachineVirtualCamera>();
        trackingCamera = cameras[(int)AnimatorState.TRACKING].GetComponent<CinemachineFreeLook>();
        trackingLockedCamera = cameras[(int)AnimatorState.TRACKING_LOCKED].GetComponent<CinemachineFreeLook>();
        deathCamera = cameras[(int)AnimatorState.DEATH].GetComponent<CinemachineVirtualCamera>();
    }

    void SetDeath(){
    }

    void SetCloseUp()
    {
        closeUpCamera.m_LookAt = player.lookAt.transform;
        closeUpCamera.m_Follow = player.lookAt.transform;
        // Places the close-up half a unit above and 1.6 units in front of the player's lookAt
        // point.
        closeUpCamera.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, .5f, 1.6f);
    }

    void SetTracking()
    {
        trackingCamera.m_Follow = player.gameObject.transform;
        trackingCamera.m_LookAt = player.lookAt.transform;

        trackingLockedCamera.m_LookAt = player.gameObject.transform;
        // Caches a zoom range for each of the three FreeLook orbits from the values set in the
        // Inspector. An orbit with radius 6 can zoom from 2 to 15, and its height ranges from its
        // own value up to 2.5 times it.
        for (int i = 0; i < 3; i++)
        {
            radiusZoomMin[i] = trackingCamera.m_Orbits[i].m_Radius / 3;
            radiusZoomMax[i] = trackingCamera.m_Orbits[i].m_Radius * 2.5f;
            heightZoomMin[i] = trackingCamera.m_Orbits[i].m_Height;
            heightZoomMax[i] = trackingCamera.m_Orbits[i].m_Height * 2.5f;
        }
    }

    public void EnterTrackingLockedState(Vector3 _newPosition)
    {
        // The locked camera is moved before activation so it never appears at its previous spot.
        cameras[(int)AnimatorState.TRACKING_LOCKED].transform.position = _newPosition;
        ChangeAnimatorState((int)AnimatorState.TRACKING_LOCKED);
    }

    public void ExitTrackingLockedState()
    {
        ChangeAnimatorState((int)AnimatorState.TRACKING);
    }

    public void ChangeAnimatorState(int animIndex)
    {
        isOnAction = false;
        // Every camera is disabled first so exactly one, the chosen index, stays active.
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].SetActive(false);
        }
        cameras[animIndex].SetActive(true);

        if(animIndex == (int)AnimatorState.CLOSE_UP || animIndex == (int)AnimatorState.TRAVELING)
        {
            isOnAction = true;
        }else if (animIndex == (int)AnimatorState.DEATH)
        {
            // The death camera is put 15 units above the player, pitched 90 degrees to look
            // straight down.
            cameras[animIndex].transform.position = player.transform.position + Vector3.up * 15;
            cameras[animIndex].transform.rotation = Quaternion.Euler(90, 0, 0);
        }
    }

    void CameraZoom()
    {
        // This test checks that the TRAVELING entry still refers to a live object, not whether it
        // is active, so zoom runs in every view.
        if (cameras[(int)AnimatorState.TRAVELING])
        {
            float _zoomSpeed = 20;

            float _wheelMove = Input.GetAxis("Mouse ScrollWheel") * _zoomSpeed * Time.deltaTime;
            // Triggers zoom at a twentieth of the wheel rate, with the left trigger acting in the
            // opposite direction.
            _wheelMove += Input.GetAxis("Right Trigger") * _zoomSpeed / 20 * Time.deltaTime;
            _wheelMove += Input.GetAxis("Left Trigger") * -_zoomSpeed / 20 * Time.deltaTime;

            // Adding input then dividing by 1.5 smooths the speed; with no more input a speed of
            // 0.3 becomes 0.2, then about 0.13, fading toward zero.
            wheelSpeed = (wheelSpeed + _wheelMove) / 1.5f;
            // Positive wheel input lowers the percentage and brings the orbits closer; the result
            // is clamped to 0..1.
            zoomPercentage = Mathf.Clamp01(zoomPercentage -= wheelSpeed);

            for (int i = 0; i < 3; i++)
            {
                trackingCamera.m_Orbits[i].m_Radius = Mathf.Lerp(radiusZoomMin[i], radiusZoomMax[i], zoomPercentage);
                trackingCamera.m_Orbits[i].m_Height = Mathf.Lerp(heightZoomMin[i], heightZoomMax[i], zoomPercentage);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Zoom ranges are taken here, before the first Update, so CameraZoom always lerps between
        // cached values.
        SetCloseUp();
        SetTracking();
        SetDeath();

        //Changement de caméra au début
        if (travelAtStart && !Singleton<Toolbox>.Instance.Get<LevelCameraManager>().noCameraMovement)
        {
            // The traveling shot needs both this flag and the level not forbidding camera
            // movement.
            ChangeAnimatorState((int)AnimatorState.TRAVELING);
        }
        else
        {
            ChangeAnimatorState(numCamToTransition);
        }
    }

    // Update is called once per frame
    void Update()
    {
        CameraZoom();
    }
}
