/*
 * Drives an enemy that waits for the player, winds up while turning to face them, then charges
 * forward along the ground. A three-state machine in Update moves from Searching to Aiming when
 * the player is inside the trigger zone and visible by raycast. Aiming lasts aimingTime seconds,
 * then Charging lasts chargingTime seconds and returns to Searching. The animator flags, the
 * sounds loaded in Start and the facing direction shared with UpdateForward all follow these state
 * changes.
 */
using UnityEngine;

public class Beclier : MonoBehaviour
{

    private enum State{
        Searching,
        Aiming,
        Charging,
    }

    /// <summary>
    /// Set to Searching in Start, so the value chosen in the Inspector is replaced.
    /// </summary>
    [SerializeField] private State currentState;
    /// <summary>
    /// Provides both whether the player is in range (istriggered) and the player reference used for
    /// aiming and line-of-sight checks.
    /// </summary>
    [SerializeField] private ColliderTriggeredByPlayer triggerZone;

    [SerializeField] private float chargeSpeed;
    /// <summary>
    /// Turn rate in degrees per second, converted to radians in UpdateForward.
    /// </summary>
    [SerializeField] private float angularSpeed;

    [SerializeField] private float aimingTime;
    private float aimingTimer;

    [SerializeField] private float chargingTime;
    private float chargingTimer;

    private Animator anim;
    private Rigidbody rb;
    /// <summary>
    /// Target facing. It changes only while Aiming, so during Charging the body keeps turning
    /// toward the last aimed point.
    /// </summary>
    private Vector3 direction;

    // Start is called before the first frame update
    void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("foundPlayer", "LevelsSounds/Enemies/enemyFoundPlayer");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("beclierAttack", "LevelsSounds/Enemies/Beclier/whoosh_02");

        this.currentState = State.Searching;
        this.direction = transform.forward;
        this.rb = GetComponent<Rigidbody>();
        this.anim = GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Removes an enemy that has fallen far below the level.
        if(transform.position.y < -1000)
        {
            Destroy(gameObject);
        }

        switch(currentState){
            case State.Searching : 
                // Both are required: being inside the zone alone is not enough if a wall blocks
                // every sight ray.
                if(this.triggerZone.istriggered && this.isPlayerAttackable()){
                    Singleton<Toolbox>.Instance.Get<AudioManager>().Play("foundPlayer", gameObject, "InGame/MainSFX", false, true, false);
                    this.currentState = State.Aiming;
                    this.aimingTimer = this.aimingTime;
                    this.anim.SetBool("isPreparing", true);
                }
                break;
            case State.Aiming : 
                if(!this.isPlayerAttackable()){
                    this.currentState = State.Searching;
                    this.anim.SetBool("isPreparing", false);
                }
                // The countdown runs every Aiming frame, and once it passes below zero the charge
                // starts with the direction last aimed.
                this.aimingTimer -= Time.deltaTime;
                if(this.aimingTimer < 0){
                    Singleton<Toolbox>.Instance.Get<AudioManager>().Play("beclierAttack", gameObject, "InGame/MainSFX", false, true, false);
                    this.currentState = State.Charging;
                    this.chargingTimer = this.chargingTime;
                    this.anim.SetBool("isCharging", true);
                    this.anim.SetBool("isPreparing", false);
                }
                if(this.triggerZone.player != null){
                    // The direction is refreshed every Aiming frame so the wind-up tracks a moving
                    // player.
                    this.direction = this.triggerZone.player.transform.position - this.transform.position;
                    this.direction.Normalize();
                }
                break;
            case State.Charging : 
                this.chargingTimer -= Time.deltaTime;
                if(this.chargingTimer < 0){
                    this.currentState = State.Searching;
                    this.anim.SetBool("isCharging", false);
                }else{
                    Vector3 newVelocity;
                    // The current vertical speed is kept so gravity still acts during the charge
                    // and only horizontal motion is replaced.
                    float gravityEffectOnY = this.rb.velocity.y;
                    // The charge follows transform.forward, which UpdateForward turned toward
                    // direction while aiming. The last factor is chargingTimer/chargingTime/2 +
                    // chargingTime/2; with chargingTime 2 it falls from 1.5 at the start of the
                    // charge to 1 at its end.
                    newVelocity = this.transform.forward * this.chargeSpeed * Time.fixedDeltaTime * (this.chargingTimer/this.chargingTime/2 + this.chargingTime/2);
                    newVelocity.y = gravityEffectOnY;
                    this.rb.velocity = newVelocity;
                }
                break;
            default :
                break;
        }
        this.UpdateForward();

    }

    private void UpdateForward(){
        // Runs in every state, so the body keeps turning toward direction until it is reached.
        if(this.direction != Vector3.zero){
            Vector3 projectedDirection = this.direction;
            // Only the horizontal part is used, so the enemy yaws but never pitches toward a
            // player above or below it.
            projectedDirection.y = 0;
            projectedDirection.Normalize();
            // A target straight up or down flattens to zero, and turning is skipped in that case.
            if(projectedDirection != Vector3.zero){
                // The turn is capped per frame; with angularSpeed 90 and a 0.02 s frame the body
                // turns at most 1.8 degrees.
                this.transform.forward = Vector3.RotateTowards(this.transform.forward, projectedDirection, Mathf.Deg2Rad * this.angularSpeed * Time.deltaTime, float.MaxValue);
            }
        }
    }

    /// <summary>
    /// Casts three rays toward the player from 0.3, 0.6 and 0.9 units above the pivot. The result
    /// is true as soon as the first collider hit by any ray is tagged Player, so an obstacle blocks
    /// only if it covers all three heights.
    /// </summary>
    private bool isPlayerAttackable(){
        if(this.triggerZone.player == null){
            return false;
        }

        RaycastHit hit;
        Vector3 direction = (this.triggerZone.player.transform.position - this.transform.position) * 1.2f;
        Vector3 startingRay = this.transform.position;
        startingRay.y += 0.3f;
        if (Physics.Raycast(startingRay, direction, out hit)){
            if(hit.collider.gameObject.CompareTag("Player")){
                return true;
            }
        }
        startingRay.y += 0.3f;
        if (Physics.Raycast(startingRay, direction, out hit)){
            if(hit.collider.gameObject.CompareTag("Player")){
                return true;
            }
        }
        startingRay.y += 0.3f;
        if (Physics.Raycast(startingRay, direction, out hit)){
            if(hit.collider.gameObject.CompareTag("Player")){
                return true;
            }
        }
        return false;
    }
}
