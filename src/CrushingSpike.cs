/*
 * When a PlayerControler touches this object's trigger, the object slides forward along its facing
 * by distToGo, then stops; a red gizmo marks where it ends.
 */
using UnityEngine;

public class CrushingSpike : MonoBehaviour
{
    public float distToGo = 0;
    public float speedMultiplier = 0;

    private Vector3 initialPos;
    private float timer = 0;
    private bool isGoing = false;
    private void Update()
    {
        if (isGoing)
        {
            // The timer reaches 1 after distToGo / speedMultiplier seconds, so speedMultiplier
            // acts as units per second; for example, 4 units at 8 takes 0.5 s.
            timer += Time.deltaTime / distToGo * speedMultiplier;
            // Lerp clamps its factor at 1, so the last frame lands exactly on the end point even
            // when the timer overshoots.
            transform.position = Vector3.Lerp(initialPos, initialPos + transform.forward * distToGo, timer);
            if (timer >= 1)
            {
                isGoing = false;
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<PlayerControler>())
        {
            Destroy(GetComponent<BoxCollider>());
            initialPos = transform.position;
            isGoing = true;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position + transform.forward * distToGo, new Vector3(1, 1, 0.1f));
    }
}
