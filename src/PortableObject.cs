/*
 * Lets the player pick up and drop an object. Activate toggles between two states: parented to the
 * player at carryOffset with physics held still, or back under the parent recorded in Start with
 * physics on again.
 */
using UnityEngine;

public class PortableObject : InteractObject
{
    [SerializeField]
    private Vector3 carryOffset = new Vector3(0, 0.5f, 0.5f);

    private bool isCarried;

    private Rigidbody rb;

    private Transform parent;
    public override void Activate()
    {
        if (!isCarried)
        {
            this.gameObject.transform.SetParent(playerTransform);
            this.transform.localPosition = carryOffset;
            if (rb != null)
            {
                rb.velocity = Vector3.zero;
                rb.isKinematic = true;
            }
        }
        else
        {
            // The object keeps its world position when dropped and falls from there once it is no
            // longer kinematic.
            this.gameObject.transform.SetParent(parent);
            if (rb != null)
            {
                rb.isKinematic = false;
            }
        }
        isCarried = !isCarried;
    }

    void Start()
    {
        base.Start();
        isCarried = false;

        rb = this.GetComponent<Rigidbody>();
        parent = this.transform.parent;
    }

    void Update()
    {
        base.Update();

        if (isCarried)
        {
            if (rb != null)
            {
                rb.Sleep();
            }
        }
    }
}
