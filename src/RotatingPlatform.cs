/*
 * Turns a platform in 90-degree steps about one axis and carries the player standing in its
 * trigger. Interact queues one step when idle, and Switch toggles automatic stepping every timer
 * seconds. Update spends the queued angle at rotateSpeed degrees per second. When fullTurn is off,
 * each finished step is checked against two limit angles, and the direction reverses on reaching
 * one, so the platform swings between them.
 */
using UnityEngine;

public class RotatingPlatform : MonoBehaviour, IInteractable, ISwitchable
{
    public enum Axis { X, Y, Z };

    /// <summary>
    /// Limit angles in degrees; the enum values are the numbers compared.
    /// </summary>
    public enum Angles { a0 = 0, a90 = 90, a180 = 180, a270 = 270 }

    [SerializeField]
    private float rotateSpeed;
    public bool clockwise;
    public Axis axis;

    public bool fullTurn = true;
    public Space space;
    [SerializeField]
    private bool autoRotate;
    [SerializeField]
    private float timer;
    private float currentTimer;
    /// <summary>
    /// Degrees still to turn in the current step; 0 means idle.
    /// </summary>
    private float angleRotation;
    public Angles angleLimit1;
    public Angles angleLimit2;
    /// <summary>
    /// True only on the frame a step finishes.
    /// </summary>
    private bool rotateDone;

    public void Interact()
    {
        // A request while turning is ignored.
        if (angleRotation == 0)
        {
            angleRotation = 90;
        }
    }

    public void Switch()
    {
        autoRotate = !autoRotate;
    }
    private void Start()
    {
        angleRotation = 0;
        currentTimer = timer;
    }

    // Update is called once per frame
    void Update()
    {
        rotateDone = false;

        if (autoRotate)
        {
            if(currentTimer < 0)
            {
                currentTimer = timer;
                // Each tick adds 90 even if a step is still running, so a short timer with a slow
                // speed stacks up turns.
                angleRotation += 90;
            }
            currentTimer -= Time.deltaTime;
        }

        if (angleRotation > 0)
        {
            float rotation = rotateSpeed * Time.deltaTime;
            angleRotation -= rotation;
            if(angleRotation <= 0)
            {
                // On the last frame the step is trimmed so the total is exactly 90. With 5 degrees
                // left and 9 degrees this frame, angleRotation becomes -4 and the final rotation
                // 5.
                rotation = rotation + angleRotation;
                angleRotation = 0;
                rotateDone = true;
            }

            switch (axis)
            {
                case Axis.X:
                    // clockwise picks the sign, and space decides whether the axis is the
                    // platform's own or the world's.
                    transform.Rotate(Vector3.right, clockwise ? rotation : -rotation, space);
                    break;
                case Axis.Y:
                    transform.Rotate(Vector3.up, clockwise ? rotation : -rotation, space);
                    break;
                case Axis.Z:
                    transform.Rotate(Vector3.forward, clockwise ? rotation : -rotation, space);
                    break;
                default:
                    break;
            }

            
        }

        if(fullTurn == false)
        {
            // Limits are checked only on the frame a step has just ended.
            if(rotateDone)
                CheckLimit();
        }
        
    }

    private void CheckLimit()
    {
        // A 1-degree tolerance is used because eulerAngles rarely lands exactly on 90 after float
        // steps; the difference is taken across 0, so 359.9 counts as 0.
        float espilon = 1;
        switch (axis)
        {
            case Axis.X:
                if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.x, (int)angleLimit1)) <= espilon ||
                    Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.x, (int)angleLimit2)) <= espilon)
                {
                    // Reversing makes the next step turn back toward the other limit.
                    clockwise = !clockwise;
                }
                break;
            case Axis.Y:
                if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, (int)angleLimit1)) <= espilon ||
                    Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, (int)angleLimit2)) <= espilon)
                {
                    clockwise = !clockwise;
                }
                break;
            case Axis.Z:
                if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z, (int)angleLimit1)) <= espilon ||
                    Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z, (int)angleLimit2)) <= espilon)
                {
                    clockwise = !clockwise;
                }
                break;
            default:
                break;
        }
    }
    
    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // While inside, the player is parented to the platform so it turns and moves with it.
            // Leaving the trigger unparents it to the scene root.
            collider.transform.SetParent(this.gameObject.transform);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            collider.transform.SetParent(null);
        }
    }
}
