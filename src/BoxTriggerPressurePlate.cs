/*
 * Lets the player push this box: when a short ray from the player hits it, its Rigidbody turns
 * non-kinematic and the player is flagged as pushing. Otherwise the box freezes as kinematic while
 * grounded and stays dynamic in the air so it can fall. IsGrounded fills the ground fields that
 * UpdatePosition then reads to snap the box onto flat ground once per landing.
 */
using UnityEngine;

public class BoxTriggerPressurePlate : MonoBehaviour {


    private PlayerControler player;
    Vector3 vectorDeplac = Vector3.zero;
    Vector3 normalGround = Vector3.up;
    public float speed = 2;
    bool isColliding = false;
    Vector3 posBase;
    bool isGrounded = false;
    Vector3 hitPosition;
    bool BlocOnPlateform = false;

    void Start()
    {
        player = FindObjectOfType<PlayerControler>();
        posBase = transform.position;
    }
    void Update()
    {
        RaycastHit hit;
        if( Physics.Raycast(player.transform.position, player.transform.forward * 0.3f, out hit, 0.3f) && hit.collider.gameObject == this.gameObject)
        {
            player.IsPushing = true;
            this.GetComponent<Rigidbody>().isKinematic = false;
        }
        else
        {
            // IsGrounded runs only on this branch, so while the box is pushed, UpdatePosition
            // reads ground fields left from an earlier frame.
            if (IsGrounded())
            {
                GetComponent<Rigidbody>().isKinematic = true;
                player.IsPushing = false;
            }
            else
            {
                GetComponent<Rigidbody>().isKinematic = false;
                player.IsPushing = false;
            }
        }

        Vector3 vectorX0z = GetComponent<Rigidbody>().velocity;
        // An x speed above 2 in size becomes 1 with the same sign, e.g. -3.5 becomes -1, while
        // speeds up to 2 are left alone.
        if (Mathf.Abs(GetComponent<Rigidbody>().velocity.x) > 2)
        {
            vectorX0z.x = vectorX0z.x / Mathf.Abs(vectorX0z.x) * 1;
            this.GetComponent<Rigidbody>().velocity = vectorX0z;
        }
        if (Mathf.Abs(GetComponent<Rigidbody>().velocity.z) > 2)
        {
            vectorX0z.z = vectorX0z.z / Mathf.Abs(vectorX0z.z) * 1;
            this.GetComponent<Rigidbody>().velocity = vectorX0z;
        }

        this.UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (!isGrounded)
        {
            BlocOnPlateform = false;
            return;
        }

        if (normalGround == Vector3.up)
        {
            // Snaps once per landing; the flag is cleared only when grounding is lost, so the next
            // landing snaps again.
            if (!BlocOnPlateform)
            {
                this.transform.position = new Vector3(transform.position.x, hitPosition.y, transform.position.z);
                BlocOnPlateform = true;
            }
        }

    }

    public bool IsGrounded()
    {
        isGrounded = false;
        normalGround = Vector3.zero;
        hitPosition = Vector3.zero;
        RaycastHit hit;
        // Raised 0.1 and cast 0.3 down, the rays reach ground up to 0.2 below the pivot.
        Vector3 center = transform.position + Vector3.up * 0.1f;
        if (Physics.Raycast(center, Vector3.down, out hit, 0.3f))
        {
            isGrounded = true;
            normalGround = hit.normal;
            hitPosition = hit.point;
        }

        int segments = 10;
        // Ten extra rays on a 0.2 radius circle, one every 36 degrees; of all hits, the one whose
        // normal is nearest to straight up sets normalGround and hitPosition.
        for (int i = 0; i < segments; i++)
        {
            float angleInRadians = (2 * Mathf.PI / segments) * i;
            float radiusRaycast = 0.2f;
            Vector3 vector = new Vector3(Mathf.Cos(angleInRadians) * radiusRaycast, 0, Mathf.Sin(angleInRadians) * radiusRaycast);
            bool colGround = Physics.Raycast(center + vector, Vector3.down, out hit, 0.3f);
            if (colGround)
            {
                isGrounded = true;
                if(normalGround == Vector3.zero || Vector3.Angle(Vector3.up, normalGround) > Vector3.Angle(Vector3.up, hit.normal))
                {
                    normalGround = hit.normal;
                    hitPosition = hit.point;
                }
            }
        }

        return isGrounded;
    }
}
