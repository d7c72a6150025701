using UnityEngine;

/// <summary>
/// Locks the world rotation captured in Awake, undoing any rotation inherited from a parent.
/// </summary>
public class counterRotate : MonoBehaviour
{
    Quaternion rotation;

    void Awake()
    {
        rotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = rotation;
    }
}
