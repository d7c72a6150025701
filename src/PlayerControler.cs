/*
 * Drives the player character. Each Update, unless dead, it decides whether input is allowed,
 * snaps onto flat ground, then runs the steps chosen for the current movement state. In the moving
 * state, it probes the ground, turns input into a camera-relative velocity along the surface with
 * sliding on steep slopes, and turns toward travel. Setting IsClimping switches to the climbing
 * state, which moves along the character's up axis until the wall or ground ends the climb. Die
 * switches the rig to a ragdoll, and UpdateAnim copies the flags to the Animator every frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PlayerControler : MonoBehaviour
{
    private Camera myCamera;

    private CameraKit cameraManager;

    private Rigidbody rb;
    private CapsuleCollider capsuleCollider;
    private Collider[] ragdollColliders;

    private Animator anim;

    private bool isPushing = false;
    private bool isClimping = false;

    /// <summary>
    /// Listeners run in the order they were added, so in the moving state the ground probe runs
    /// before the input step reads its results.
    /// </summary>
    private UnityEvent BehaviourMovement;
    public enum StateMovement { Moving, Climping }
    public float speed = 0f;
    [SerializeField]
    private float aerialSpeedFactor = 0.6f;
    [SerializeField]
    private float angularSpeed = 0f;
    [SerializeField]
    private float slideAngle = 0f;
    private Vector3 direction;
    private bool isGrounded;
    private Vector3 hitPosition;
    private bool playerReplacedOnPlateform = false;
    private bool isMoving = false;
    private bool isFalling = false;
    public bool isDead = false;
    public bool godmodeActive = false;
    public GameObject lookAt;
    private bool canMove = true;
    /// <summary>
    /// Reach of the probe along the character's down axis that Climp uses to find ground while
    /// climbing.
    /// </summary>
    public float valueraycastIsGround = 0.1f;

    public bool IsPushing
    {
        get { return isPushing; }
        set { isPushing = value; }
    }

    public bool IsClimping
    {
        get { return isClimping; }
        set { isClimping = value; }
    }

    public Vector3 Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    public bool IsMoving
    {
        get { return isMoving; }
        set { isMoving = value; }
    }

    public bool IsGrounded1
    {
        get { return isGrounded; }
        set { isGrounded = value; }
    }

    /// <summary>
    /// This is zero when IsGrounded hits nothing, and InputMovement then keeps the flat input
    /// direction instead of projecting it onto the ground.
    /// </summary>
    private Vector3 normalGround = Vector3.up;

    // Start is called before the first frame update
    void Start()
    {
        BehaviourMovement = new UnityEvent();
        Toolbox.Instance.Get<AudioManager>().Load("PlayerFallDeath", "LevelsSounds/Player/Death1");
        Toolbox.Instance.Get<AudioManager>().Load("PlayerNormalDeath", "LevelsSounds/Player/Death2");
        BehaviourMovement = new UnityEvent();
        // ChangeMovementBehav needs BehaviourMovement to exist already, so the event is created
        // before this call.
        ChangeMovementBehav(StateMovement.Moving);
        cameraManager = FindObjectOfType<CameraKit>();
        myCamera = Camera.main;
        rb = GetComponent<Rigidbody>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        anim = GetComponentInChildren<Animator>();
        ragdollColliders = GetComponentsInChildren<Collider>();
        isDead = false;
        Direction = Vector3.zero;
        // DoRagdoll uses the rigidbody, capsule, animator and colliders gathered above, so it has
        // to come last; false turns the ragdoll colliders off and the capsule and animator on.
        DoRagdoll(false);
    }

    public void ChangeMovementBehav(StateMovement stateMovement)
    {
        // Clearing first makes each state change replace the per-frame steps instead of adding to
        // them.
        BehaviourMovement.RemoveAllListeners();

        switch (stateMovement)
        {
            case StateMovement.Moving:
                BehaviourMovement.AddListener(IsGrounded);
                BehaviourMovement.AddListener(InputMovement);
                BehaviourMovement.AddListener(UpdateForward);
                break;
            case StateMovement.Climping:
                BehaviourMovement.AddListener(Climp);
                BehaviourMovement.AddListener(InputClimp);
                break;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            // Godmode makes Die do nothing.
            godmodeActive = !godmodeActive;
        }
        if (!isDead)
        {
            UpdateCanMove();
            UpdatePosition();

            // The steps are skipped while dead, which leaves the ragdoll to physics; the animation
            // flags below still update.
            BehaviourMovement.Invoke();
        }
        UpdateAnim();
    }

    private void InputMovement()
    {
        IsMoving = false;
        // Falling means going down faster than 0.1 units/s while no probe found ground.
        isFalling = rb.velocity.y < -0.1f && !isGrounded ? true : false;
        float tempSpeed = speed;
        Vector3 finalSpeed = Vector3.zero;
        Vector3 forward = myCamera.transform.forward;
        forward.y = 0;
        forward.Normalize();
        Vector3 right;
        // right is forward turned 90° about the up axis: a forward of (0,0,1) gives (1,0,0).
        right.x = forward.z;
        right.y = 0.0f;
        right.z = -forward.x;
        Vector2 movement = Vector2.zero;
        if (canMove)
        {
            movement.y = Input.GetAxisRaw("Vertical");
            movement.x = Input.GetAxisRaw("Horizontal");
        }

        if (movement != Vector2.zero)
        {
            IsMoving = true;
            // Only lengths over 1 are normalized, so diagonal input is no faster than straight
            // input, while partial stick values keep their smaller size.
            if (movement.magnitude > 1f)
                movement.Normalize();
            Direction = forward * movement.y;
            Direction += right * movement.x;
            Vector3 perpDirection;
            // perpDirection is Direction turned 90° in the horizontal plane, and crossing the
            // ground normal with it gives a direction along the surface. For example, with
            // Direction (0,0,1) on flat ground, perp is (-1,0,0) and up × perp gives (0,0,1)
            // again.
            perpDirection.x = -Direction.z;
            perpDirection.y = Direction.y;
            perpDirection.z = Direction.x;
            if (normalGround != Vector3.zero)
                Direction = Vector3.Cross(normalGround, perpDirection);
            // Pushing cuts speed to a third for this frame only, e.g. 6 becomes 2; speed is
            // restored from tempSpeed at the end of the method.
            if (IsPushing)
                speed /= 3;
            finalSpeed = Direction * (isFalling ? speed * aerialSpeedFactor : speed) * Time.fixedDeltaTime;
        }

        if (isGrounded && normalGround != Vector3.up)
        {
            // On a slope the capsule gets full static friction so it does not creep while
            // standing; flat ground and the air get none.
            capsuleCollider.material.staticFriction = 1f;
            // The slope's angle from vertical is compared with slideAngle; for example, with
            // slideAngle 40, a 45° slope adds the downhill push.
            if (Vector3.Angle(Vector3.up, normalGround) > slideAngle || Vector3.Angle(Vector3.up, normalGround) < -slideAngle)
            {
                // The horizontal part of the normal points downhill, so this is the direction the
                // slope faces.
                Vector3 slide = new Vector3(normalGround.x, 0, normalGround.z);
                slide.Normalize();

                // slide2 points down the slope along the steepest line; 300 is multiplied by
                // the fixed step, as the walking speed is, so the slide is the same at any frame rate.
                Vector3 slide2 = Vector3.Cross(new Vector3(slide.z, slide.y, -slide.x), normalGround);
                slide2.Normalize();
                finalSpeed += slide2 * Time.fixedDeltaTime * 300;
            }
        }
        else
        {
            capsuleCollider.material.staticFriction = 0f;
        }

        if (!isGrounded)
        {
            // In the air, the vertical velocity from physics is kept so gravity keeps acting; on
            // the ground, the computed vector replaces the velocity entirely.
            finalSpeed.y = rb.velocity.y;
        }
        rb.velocity = finalSpeed;
        speed = tempSpeed;

        // Once IsClimping is true, the state switches and gravity is turned off, because climbing
        // sets the velocity directly.
        if (IsClimping)
        {
            ChangeMovementBehav(StateMovement.Climping);
            rb.useGravity = false;
        }
    }
    private void UpdateForward()
    {
        if (Direction != Vector3.zero)
        {
            Vector3 forward = Direction;
            forward.y = 0;
            forward.Normalize();
            // The turn is limited to angularSpeed degrees per second; the magnitude limit is
            // unbounded, and both vectors are unit length anyway.
            transform.forward = Vector3.RotateTowards(transform.forward, forward, Mathf.Deg2Rad * angularSpeed * Time.deltaTime, float.MaxValue);
        }
    }

    public void IsGrounded()
    {
        isGrounded = false;
        normalGround = Vector3.zero;
        hitPosition = Vector3.zero;
        RaycastHit hit;
        // Rays start 0.1 above the pivot and reach 0.3, so ground up to 0.2 below the feet counts
        // as grounded.
        Vector3 startPosition = transform.position + Vector3.up * 0.1f;
        if (Physics.Raycast(startPosition, Vector3.down, out hit, 0.3f))
        {
            isGrounded = true;
            normalGround = hit.normal;
            hitPosition = hit.point;
        }

        // Ten more rays on a ring of radius 0.2, spaced 36° apart, catch ledges the centre ray
        // misses. Among all hits, the flattest normal wins, so standing half on a flat edge reads
        // as flat ground.
        int nbRay = 10;
        float rayOffset = 0.2f;
        for (int i = 0; i < nbRay; i++)
        {
            float angle = (Mathf.PI * 2 / nbRay) * i;
            Vector3 dir = new Vector3(Mathf.Cos(angle) * rayOffset, 0, Mathf.Sin(angle) * rayOffset);
            if (Physics.Raycast(startPosition + dir, Vector3.down, out hit, 0.3f))
            {
                isGrounded = true;
                if (normalGround == Vector3.zero || Vector3.Angle(Vector3.up, normalGround) > Vector3.Angle(Vector3.up, hit.normal))
                {
                    normalGround = hit.normal;
                    hitPosition = hit.point;
                }
            }
        }
    }

    private void UpdatePosition()
    {
        if (!isGrounded)
        {
            playerReplacedOnPlateform = false;
            return;
        }
        // The character snaps to the hit point once per landing on flat ground; leaving the ground
        // resets the flag, so the next landing snaps again.
        if (normalGround == Vector3.up && !playerReplacedOnPlateform)
        {
            transform.position = hitPosition;
            playerReplacedOnPlateform = true;
        }

    }

    private void UpdateAnim()
    {
        if (isFalling)
        {
            anim.SetBool("isFalling", true);
        }
        else
        {
            anim.SetBool("isFalling", false);
        }
        if (IsMoving)
        {
            anim.SetBool("isMoving", true);
        }
        else
        {
            anim.SetBool("isMoving", false);
        }
        anim.SetBool("isClimbing", isClimping);
    }

    public void Die(string deathSoundName = "PlayerNormalDeath")
    {
        // Calls made while already dead do nothing, so the death sound plays only once.
        if (!godmodeActive && !isDead)
        {
            Toolbox.Instance.Get<AudioManager>().Play(deathSoundName, gameObject, "InGame/MainSFX");
            isDead = true;
            DoRagdoll(true);
            Toolbox.Instance.Get<LevelCameraManager>().noCameraMovement = true;
        }
    }

    private void InputClimp()
    {
        float tempSpeed = speed;
        Vector3 finalSpeed = Vector3.zero;
        Vector3 forward = myCamera.transform.up;
        Vector3 right;
        Vector2 movement = Vector2.zero;
        Vector3 forwardPlayer = transform.forward;
        Vector3 forwardCamera = forward;
        Vector3 upPlayer = transform.up;
        // slicing is the angle in degrees between the character's forward and the camera's up.
        // Below 90°, vertical input moves along the character's up axis; otherwise it moves along
        // the down axis.
        float slicing = Vector3.Dot(forwardPlayer, forwardCamera) / forwardPlayer.magnitude * forwardCamera.magnitude;
        slicing = Mathf.Acos(slicing) * Mathf.Rad2Deg;
        forward.Normalize();
        right.x = forward.z;
        IsMoving = false;
        isFalling = false;
        Direction = Vector3.zero;
        if (canMove)
        {
            movement.y = Input.GetAxisRaw("Vertical");
            movement.x = Input.GetAxisRaw("Horizontal");
        }

        if (movement != Vector2.zero)
        {
            IsMoving = true;
            if (movement.magnitude > 1f)
                movement.Normalize();
            if (slicing < 90.0f)
                upPlayer = transform.up;
            else
                upPlayer = -transform.up;
            Direction += forward * movement.y;
            // Climbing runs at half the walking speed, and only vertical input moves the
            // character.
            finalSpeed = movement.y * upPlayer * (speed / 2f) * Time.fixedDeltaTime;


        }
        if (finalSpeed.y == 0)
            anim.SetFloat("ClimbSpeed", 0);
        else
            anim.SetFloat("ClimbSpeed", finalSpeed.y / Mathf.Abs(finalSpeed.y) * Mathf.Abs(movement.y));
        rb.velocity = finalSpeed;
        speed = tempSpeed;
    }

    public void Climp()
    {
        RaycastHit forwardHit;
        // A half-unit ray looks ahead for the wall. With no hit, the character is lowered 0.3
        // along its up axis, given a downward speed of 1, and put back into walking with gravity.
        bool forwardHitResult = Physics.Raycast(transform.position, (transform.forward * 0.5f), out forwardHit, 0.5f);
        bool canEnd = false;
        RaycastHit groundHit;
        Vector3 startPosition = transform.position + Vector3.up * 0.1f;
        if (!forwardHitResult)
        {

            transform.SetPositionAndRotation(transform.position - (transform.up * 0.3f), transform.rotation);
            Vector3 velocity = rb.velocity;
            velocity.y = -1;
            rb.velocity = velocity;
            ChangeMovementBehav(StateMovement.Moving);
            rb.useGravity = true;
            IsClimping = false;
        }
        // Ground within valueraycastIsGround along the down axis also ends the climb, but only
        // while Direction.z is not positive.
        if (Physics.Raycast(startPosition, -transform.up, out groundHit, valueraycastIsGround) && Direction.z <= 0)
        {
            canEnd = true;
        }
        if (canEnd)
        {
            ChangeMovementBehav(StateMovement.Moving);
            rb.useGravity = true;
            IsClimping = false;
        }
    }
    private void UpdateCanMove()
    {
        // Input stays blocked while the CameraKit reports isOnAction.
        if (cameraManager.isOnAction || isDead)
        {
            canMove = false;
            return;
        }
        canMove = true;
    }

    public void Celebrate()
    {
        anim.SetBool("isCelebrating", true);
    }
    public void StopCelebrating()
    {
        anim.SetBool("isCelebrating", false);
    }

    private void DoRagdoll(bool value)
    {
        foreach (var col in ragdollColliders)
        {
            col.enabled = value;
        }
        // ragdollColliders also holds this object's own colliders, including the capsule, so the
        // loop above sets the capsule too and this line sets it back to the opposite of the
        // ragdoll state.
        capsuleCollider.enabled = !value;
        rb.useGravity = !value;
        anim.enabled = !value;
        foreach(Rigidbody rbody in GetComponentsInChildren<Rigidbody>())
        {
            if(rbody != rb)
            {
                // Limb bodies take over the main body's velocity so the fall keeps its momentum,
                // and the main body is then stopped.
                rbody.velocity = rb.velocity;
                rbody.useGravity = value;
            }
        }
        rb.velocity = Vector3.zero;
    }
}
