/*
 * Passes the blast position to the DestructibleBlock on this object, or else to the nearest one
 * found by GetComponentInParent. If no block is found, the null result throws.
 */
using UnityEngine;

public class DestructiblePart : MonoBehaviour
{
    public void Destruct(Vector3 exploPosition)
    {
        if (!GetComponent<DestructibleBlock>())
        {
            GetComponentInParent<DestructibleBlock>().DestructObject(exploPosition);
        }
        else
        {
            GetComponent<DestructibleBlock>().DestructObject(exploPosition);
        }
    }
}
