using UnityEngine;

/// <summary>
/// Each ticked axis keeps the world euler angle recorded at Start; unticked axes follow the parent
/// and animation.
/// </summary>
public class FixedRotation : MonoBehaviour
{
    Quaternion rotation;
    public bool fixX;
    public bool fixY;
    public bool fixZ;

    // Start is called before the first frame update
    void Start()
    {
        rotation = transform.rotation;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Euler angles are read back from the quaternion, so fixed values may differ in form from
        // the inspector but give the same orientation.
        Vector3 eulerRotation = transform.eulerAngles;
        if (fixX)
        {
            eulerRotation.x = rotation.eulerAngles.x;
        }
        if (fixY)
        {
            eulerRotation.y = rotation.eulerAngles.y;
        }
        if (fixZ)
        {
            eulerRotation.z = rotation.eulerAngles.z;
        }
        transform.eulerAngles = eulerRotation;
    }
}
