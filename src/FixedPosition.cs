using UnityEngine;

/// <summary>
/// Pins the world position taken at Start, after other updates have moved it.
/// </summary>
public class FixedPosition : MonoBehaviour
{
    Vector3 position;
    // Start is called before the first frame update
    void Start()
    {
        position = transform.position;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        transform.position = position;
    }
}
