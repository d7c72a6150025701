/*
 * Holds one public flag, noCameraMovement, for other code to read.
 */
using UnityEngine;

public class LevelCameraManager : MonoBehaviour
{
    public bool noCameraMovement;
}
