/*
 * Removes a shooting star once more than 3 seconds have passed. When it comes within 4 units of
 * posDest it is stopped and gravity is turned off, so it hangs there until removed.
 */
using UnityEngine;

public class ShootingStar : MonoBehaviour
{
    float dt = 0;
    float delayTodestroy;

    public Vector3 posDest;

    private void Awake()
    {
        delayTodestroy = 3;
    }

    // Update is called once per frame
    void Update()
    {
        if(dt > delayTodestroy)
        {
            Destroy(gameObject);
        }
        else
        {
            dt += Time.deltaTime;
        }

        if (Vector3.Distance(transform.position, posDest) < 4)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().useGravity = false;
        }
    }
}
