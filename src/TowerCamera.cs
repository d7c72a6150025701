/*
 * Keeps a camera anchor circling a tower on the player's side. cameraPos is held on the tower's
 * vertical axis at the player's height, and towerCamPos is moved toward a point out from that axis
 * and 5 units up. Its distance from the axis is 18 plus a zoom offset. Entering the trigger
 * switches CameraKit to camera index 5 and leaving it returns to tracking.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;

public class TowerCamera : MonoBehaviour
{
    [SerializeField] Transform cameraPos;
    [SerializeField] Transform towerCamPos;
    float wheelSpeed = 0;
    float zoomPercentage = 0;
    /// <summary>
    /// zoomMin and zoomMax are set in Start so the offset falls from 10 at zoom 0 to -2 at zoom 1,
    /// a distance of 28 down to 16 from the axis.
    /// </summary>
    float zoomMin;
    float zoomMax;

    PlayerControler player;
    CameraKit cameraKit;

    private void Awake()
    {
        player = FindObjectOfType<PlayerControler>();
        cameraKit = FindObjectOfType<CameraKit>();
    }

    // Start is called before the first frame update
    void Start()
    {
        zoomMin = 10;
        zoomMax = -2;
    }

    // Update is called once per frame
    void Update()
    {
        if (towerCamPos.gameObject.activeInHierarchy)
        {
            float _zoomSpeed = 20;

            float _wheelMove = Input.GetAxis("Mouse ScrollWheel") * _zoomSpeed * Time.deltaTime;
            _wheelMove += Input.GetAxis("Right Trigger") * _zoomSpeed / 20 * Time.deltaTime;
            _wheelMove += Input.GetAxis("Left Trigger") * -_zoomSpeed / 20 * Time.deltaTime;
            wheelSpeed = (wheelSpeed + _wheelMove) / 1.5f;
            // Unlike CameraKit the percentage grows with wheel input here, and the same 1/1.5
            // smoothing fades it after input stops.
            zoomPercentage = Mathf.Clamp01(zoomPercentage += wheelSpeed);
        }

        cameraPos.position = new Vector3(transform.position.x, player.transform.position.y, transform.position.z);

        // Points from the player toward the axis; a player standing exactly on the axis gives a
        // zero vector and the target becomes the axis point 5 units up.
        Vector3 _direction = (cameraPos.position - player.transform.position).normalized;

        // The anchor moves at most 10 units per second, which smooths jumps when the player moves
        // fast.
        towerCamPos.position = Vector3.MoveTowards(towerCamPos.position, cameraPos.position - _direction * (18 + Mathf.Lerp(zoomMin, zoomMax, zoomPercentage)) + Vector3.up * 5, Time.deltaTime * 10);
    }

    void OnTriggerEnter(Collider collider) //Call boss camera
    {
        if (collider.GetComponent<PlayerControler>()){
            // Index 5 is past the named AnimatorState values, so CameraKit.cameras needs a sixth
            // entry.
            cameraKit.ChangeAnimatorState(5);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.GetComponent<PlayerControler>()){
            cameraKit.ChangeAnimatorState((int)CameraKit.AnimatorState.TRACKING);
        }
    }
}
