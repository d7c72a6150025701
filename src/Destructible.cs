/*
 * Removes this object, at the end of the frame, when Destruct is called.
 */
using UnityEngine;

public class Destructible : MonoBehaviour
{
    public void Destruct()
    {
        Destroy(gameObject);
    }
}
