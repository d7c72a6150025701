/*
 * Swaps a block for its broken version. The block's DestructiblePart children are removed, and
 * destructedPartPrefab is spawned with the block's position, rotation and scale. Each piece is
 * pushed away from the blast and lifted, then removed after a random 1.5 to 5 seconds. Finally the
 * block itself is destroyed.
 */
using UnityEngine;

public class DestructibleBlock : MonoBehaviour
{
    [SerializeField]
    private GameObject destructedPartPrefab;

    public void DestructObject(Vector3 exploPosition)
    {
        foreach (var item in GetComponentsInChildren<DestructiblePart>())
        {
            Destroy(item.gameObject);
        }

        GameObject destructedObject = Instantiate(destructedPartPrefab);
        destructedObject.transform.position = transform.position;
        destructedObject.transform.rotation = transform.rotation;
        destructedObject.transform.localScale = transform.localScale;

        foreach (var item in destructedObject.GetComponentsInChildren<Rigidbody>())
        {
            // For a piece at (2,0,0) and a blast at the origin, a 400 force points along +x; a
            // second 200 upward force is applied at the block's center.
            item.AddForceAtPosition((item.gameObject.transform.position - exploPosition).normalized * 400, exploPosition);
            item.AddForceAtPosition(Vector3.up * 200, transform.position);
            Destroy(item.gameObject, Random.Range(1.5f, 5f));
        }

        Destroy(gameObject);
    }
}
