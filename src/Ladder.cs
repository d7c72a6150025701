/*
 * Lets the player start climbing from the bottom or the top of this ladder piece. Each frame it
 * casts a short ray up from 0.67 units in front of the piece and a short ray down from 0.1 units
 * in front. It combines those hits with the contact state from the collision callbacks and the
 * player's height and movement direction. When the conditions hold it sets the player's IsClimping
 * flag and snaps the player next to the ladder. While touching, it turns the player to face
 * against the ladder's forward.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{
    GameObject Player;
    bool isCollision;
    Camera myCamera;
    private UnityEngine.Vector3 testRotate;
    // Start is called before the first frame update
    void Start()
    {
        myCamera = Camera.main;
        Player = FindObjectOfType<PlayerControler>().gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        var playerControler = Player.GetComponent<PlayerControler>();
        RaycastHit hitHigh, hitLow;
        bool isHighCollion = Physics.Raycast(this.transform.position + (this.transform.forward * 0.67f), Vector3.up * 0.62f, out hitHigh, 0.62f);
        bool isLowCollion = Physics.Raycast(this.transform.position + (this.transform.forward * 0.1f), Vector3.down * 0.8f, out hitLow, 0.8f);
        // A hit above only counts when it is another Ladder; anything else above makes this the
        // top piece.
        isHighCollion = isHighCollion && hitHigh.collider.GetComponent<Ladder>() != null;
        
        if (isLowCollion && hitLow.collider.GetComponent<Ladder>() == null && isCollision && !playerControler.IsClimping && Player.transform.position.y < this.transform.position.y)
        {
            var forward = this.transform.forward;
            var direction = playerControler.Direction;
            // The angle between the player's direction and the ladder's backward axis comes from
            // the normalized dot product. A zero Direction gives NaN, which fails the < 40 test.
            var angle = Mathf.Acos(Vector3.Dot(-forward, direction) / ((-forward).magnitude * direction.magnitude)) * Mathf.Rad2Deg;
            if (angle < 40)
            {
                playerControler.IsClimping = true;
                Player.transform.SetPositionAndRotation(transform.position + this.transform.forward * 0.3f - this.transform.right * 0.1f + Vector3.down * 0.2f, Player.transform.rotation);
            }
        }
        if (!isHighCollion && !playerControler.IsClimping && isCollision && Player.transform.position.y > this.transform.position.y)
        {
            var forward = this.transform.forward;
            var direction = playerControler.Direction;
            var angle = Mathf.Acos(Vector3.Dot(forward,direction) / (forward.magnitude * direction.magnitude)) * Mathf.Rad2Deg;
            if (angle < 50)
            {
                playerControler.IsClimping = true;
                Player.transform.SetPositionAndRotation(transform.position + this.transform.forward * 0.25f, Player.transform.rotation);
                
            }
        }

        // With a step of 10000 × deltaTime radians, the turn completes in a single frame.
        if (isCollision) Player.transform.forward = UnityEngine.Vector3.RotateTowards(Player.transform.forward, -this.transform.forward, 10000 * Time.deltaTime, float.MaxValue);
    }
    private void OnCollisionEnter(UnityEngine.Collision collision)
    {
        if (collision.gameObject.GetComponent<PlayerControler>() != null)
        {
            isCollision = true;
        }
    }
    private void OnCollisionExit(UnityEngine.Collision collision)
    {
        if (collision.gameObject.GetComponent<PlayerControler>() != null)
        {
            isCollision = false;
        }
    }
}
