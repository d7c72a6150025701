/*
 * Enemy that waits at a rally point, chases the player once they enter a trigger zone, and punches
 * when close. Update runs a four-state machine. Searching walks back to rallyPoint, and
 * MovingToPlayer chases until within range. Attacking waits attackPreparationTime, then keeps
 * isAttacking set for attackDuration so touching the player kills them. Recovering holds the enemy
 * in place for recoveringTime before it searches again. GoToDestination writes the rigidbody
 * velocity and the shared direction field, which UpdateForward uses to turn the body each frame.
 */
using UnityEngine;

public class PunchGouin : MonoBehaviour
{
    private enum State 
    { 
        Searching, 
        MovingToPlayer, 
        Attacking,
        Recovering
    }

    [SerializeField]
    private Transform rallyPoint;
    [SerializeField]
    private ColliderTriggeredByPlayer triggerZone;
    private BoxCollider[] boxCollider;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float angularSpeed;
    [SerializeField]
    private float range;
    [SerializeField]
    private float attackPreparationTime;
    [SerializeField]
    private float attackDuration;
    [SerializeField]
    private float recoveringTime;
    /// <summary>
    /// Seconds the chase can continue without the player in the zone; set to minAggroTime when the
    /// chase starts.
    /// </summary>
    private float aggroTimer;
    [SerializeField]
    private float minAggroTime = 1f;
    [SerializeField]
    private State currentState;
    private Vector3 destination;
    /// <summary>
    /// Last movement direction, also read by UpdateForward; it keeps its old value once the enemy
    /// stops.
    /// </summary>
    private Vector3 direction;
    private GameObject playerFound;
    private float attackPreparationTimer;
    private float attackDurationTimer;
    private float recoveringTimer;
    /// <summary>
    /// True only during the punch window, the only time OnCollisionEnter can kill the player.
    /// </summary>
    private bool isAttacking;
    private Rigidbody rb;
    private Animator anim;
    private bool isGrounded;
    private Vector3 normalGround;

    private void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("foundPlayer", "LevelsSounds/Enemies/enemyFoundPlayer");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("punchgoinAttack", "LevelsSounds/Enemies/Punchgoin/whoosh_01");
        rb = GetComponent<Rigidbody>();
        currentState = State.Searching;
        isAttacking = false;
        anim = GetComponentInChildren<Animator>();
        boxCollider = GetComponentsInChildren<BoxCollider>();
        
    }

    private void Update()
    {
        // Removes an enemy that has fallen far below the level.
        if(this.transform.position.y < -1000f)
        {
            Destroy(this.gameObject);
        }

        switch (currentState)
        {
            case State.Searching:

                destination = rallyPoint.position;
                // Within 0.1 units of the rally point the enemy is snapped onto it and the walk
                // animation stops.
                if (GoToDestination(0.1f, true)) { anim.SetBool("isWalking", true); } else { anim.SetBool("isWalking", false); }

                // A dead player in the zone is ignored.
                if (triggerZone.istriggered)
                {
                    if (!triggerZone.player.GetComponent<PlayerControler>().isDead)
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("foundPlayer", this.gameObject, "InGame/MainSFX", false, true, true);
                        currentState = State.MovingToPlayer;
                        playerFound = triggerZone.player;
                        aggroTimer = minAggroTime;
                    }
                }

                break;

            case State.MovingToPlayer:

                // The chase goes on while the player is in the zone or aggro time remains.
                // aggroTimer counts down from the moment the chase begins, so after leaving the
                // zone the player is chased only for whatever is left of minAggroTime.
                if (triggerZone.istriggered || aggroTimer > 0)
                {
                    aggroTimer -= Time.deltaTime;
                    destination = playerFound.transform.position;
                    // Reaching range stops the walk without snapping and starts the wind-up.
                    if (GoToDestination(range, false)) 
                    { 
                        anim.SetBool("isWalking", true);
                    } 
                    else 
                    { 
                        anim.SetBool("isWalking", false); 
                        anim.SetBool("isPreparing", true);

                        currentState = State.Attacking;
                        attackPreparationTimer = attackPreparationTime;
                    }
                }
                else
                {
                    currentState = State.Searching;
                }

                break;

            case State.Attacking:

                if (attackPreparationTimer > 0)
                {
                    attackPreparationTimer -= Time.deltaTime;

                    // On the frame the wind-up ends the punch starts: sound, animation and
                    // attackDurationTimer.
                    if(attackPreparationTimer <= 0)
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("punchgoinAttack", this.gameObject, "InGame/MainSFX", false, true, false);
                        anim.SetBool("isPreparing", false);
                        anim.SetBool("isAttacking", true);
                        attackDurationTimer = attackDuration;
                    }
                }
                else
                {
                    // From the next frame on, Attack counts the punch down.
                    Attack();
                }
                break;

            case State.Recovering:
                if(recoveringTimer > 0)
                {
                    recoveringTimer -= Time.deltaTime;
                }
                else
                {
                    anim.SetBool("isRecovering", false);
                    // Restores the usual constraint, freeing X/Z movement again.
                    rb.constraints = RigidbodyConstraints.FreezeRotation;
                    currentState = State.Searching;
                }
                break;

        }

        // Runs in every state, so the enemy keeps turning toward its last direction while winding
        // up, punching and recovering.
        UpdateForward();

    }

    private bool GoToDestination(float radius = 0.2f, bool tpIfClose = true)
    {
        // Arrival is an axis-aligned square of half-width radius in x and z. Height is ignored, so
        // a destination above or below counts as reached once the enemy is over it.
        if (transform.position.x > (destination.x + radius) || transform.position.x < (destination.x - radius)
           || transform.position.z > (destination.z + radius) || transform.position.z < (destination.z - radius))
        {
            direction = (destination - transform.position);
            direction.Normalize();
            IsGrounded();
            if (isGrounded)
            {
                // normDir is direction turned 90 degrees in the horizontal plane, and crossing the
                // ground normal with it gives a vector along the slope in the direction of travel.
                // On flat ground, normal (0,1,0) and direction (1,0,0) give normDir (0,0,1), and
                // the cross product is (1,0,0) again.
                Vector3 normDir = new Vector3(-direction.z, direction.y, direction.x);
                direction = Vector3.Cross(normalGround, normDir);
            }
            else
            {
                direction.y = rb.velocity.y;
            }

            // Velocity is scaled by the fixed step, a constant, so the speed is the same at any
            // frame rate; in the air the vertical velocity is kept as it is.
            Vector3 movement = direction * speed * Time.fixedDeltaTime;
            if (!isGrounded)
                movement.y = rb.velocity.y;

            rb.velocity = movement;

            // true means still travelling; false means inside the square this frame.
            return true;
        }
        else
        {
            if (tpIfClose)
            {
                // The snap keeps the current height.
                transform.position = new Vector3(destination.x, transform.position.y, destination.z);
            }
        }
            
        return false;
    }

    void UpdateForward()
    {
        if(direction != Vector3.zero)
        {
            Vector3 normalDirection = direction;
            normalDirection.Normalize();
            // Turns at most angularSpeed degrees per second toward the travel direction.
            transform.forward = Vector3.RotateTowards(transform.forward, normalDirection, Mathf.Deg2Rad * angularSpeed * Time.deltaTime, float.MaxValue);
            // The vertical component is then taken straight from the direction, so the body tilts
            // with the slope at once.
            transform.forward = new Vector3(transform.forward.x, normalDirection.y, transform.forward.z);

            transform.forward.Normalize();
        }
    }

    private void Attack()
    {
        // While time remains the punch is live; when it runs out the enemy switches to recovering.
        if (attackDurationTimer > 0)
        {
            attackDurationTimer -= Time.deltaTime;
            isAttacking = true;
        }
        else
        {
            anim.SetBool("isAttacking", false);
            anim.SetBool("isRecovering", true);

            // After the punch, X/Z movement and rotation are frozen; the recovery's end frees the
            // movement.
            rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

            isAttacking = false;
            recoveringTimer = recoveringTime;
            currentState = State.Recovering;

        }
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (isAttacking)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                // Only a living player is killed.
                if(!collision.gameObject.GetComponent<PlayerControler>().isDead)
                collision.gameObject.GetComponent<PlayerControler>().Die("PlayerNormalDeath");

            }
        }
    }

    public bool IsGrounded()
    {
        // The ray starts 0.1 above the pivot and is 0.3 long, so ground up to 0.2 below the pivot
        // counts. The hit normal feeds the slope direction in GoToDestination.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, out RaycastHit hit, 0.3f))
        {
            isGrounded = true;
            normalGround = hit.normal;
            return true;
        }
        isGrounded = false;
        return false;
    }

}
