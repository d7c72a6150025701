/*
 * Runs a turret that fires a cannonball prefab from shootingPoint, with a smoke puff, each time a
 * countdown timer reaches zero. It can aim at the player and fire only when the player is in line
 * of sight, and it can be limited to an action range. Start loads the reload sound and caches the
 * player. Update stops counting while the player is dead or the level is won. Otherwise it plays
 * the reload sound once per cycle and fires when the timer runs out. OnDestroy unloads the sound.
 */
using UnityEngine;

public class Canon : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabSmoke;
    [SerializeField]
    private GameObject prefabCanonBall;
    [SerializeField]
    private GameObject body;
    [SerializeField]
    private GameObject head;
    [SerializeField]
    private Transform shootingPoint;

    public bool isActiv = false;
    public bool targetPlayer = false;
    public float firingRate;

    public bool hasActionRange = false;
    public float actionRange;
    public bool drawActionRange = false;

    private GameObject player;
    private float timer;

    private bool hasReload;

    // Start is called before the first frame update
    void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("CanonReload", "LevelsSounds/Canon/CanonReload");

        // Assumes a PlayerControler exists in the scene; if FindObjectOfType returns null, reading
        // gameObject throws.
        player = FindObjectOfType<PlayerControler>().gameObject;
        // The timer starts full, so the first shot comes firingRate seconds after Start at the
        // earliest.
        timer = firingRate;

        hasReload = false;
    }

    bool IsInSight()
    {
        // Aims at the midpoint between the player's position and its lookAt point. Only a first
        // hit tagged Player counts as sight, so any collider in between blocks it.
        Vector3 forward = Vector3.Lerp(player.transform.position, player.GetComponent<PlayerControler>().lookAt.transform.position, 0.5f) - transform.position;
        RaycastHit hit;

        if (Physics.Raycast(transform.position, forward, out hit))
        {
            if (hit.collider.gameObject.CompareTag("Player"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    // Update is called once per frame
    void Update()
    {
        if (!player.GetComponent<PlayerControler>().isDead && !FindObjectOfType<LevelManager>().isLevelWinned)
        {
            // The timer counts down even while isActiv is false, so a cannon that turns active
            // with the timer already at or below zero fires on its first valid frame.
            timer -= Time.deltaTime;

            if (isActiv)
            {
                // Range is checked only when hasActionRange is set, using strict less-than against
                // the distance to the player.
                if(!hasActionRange || (hasActionRange && Vector3.Distance(transform.position, player.transform.position) < actionRange))
				{
                    if (targetPlayer && IsInSight())
                    {
                        body.transform.LookAt(Vector3.Lerp(player.transform.position, player.GetComponent<PlayerControler>().lookAt.transform.position, 0.5f));
                        // Only the yaw is kept, so the body turns horizontally while the head
                        // below also pitches toward the target.
                        body.transform.rotation = Quaternion.Euler(0, body.transform.rotation.eulerAngles.y, 0);

                        head.transform.LookAt(Vector3.Lerp(player.transform.position, player.GetComponent<PlayerControler>().lookAt.transform.position, 0.5f));
                    }

                    // With firingRate 4, the reload sound plays once the timer is at or below 1,
                    // three seconds into the cycle. hasReload stops it from repeating until the
                    // next shot clears it.
                    if (timer <= firingRate / 4 && hasReload == false)
                    {
                        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("CanonReload", gameObject, "InGame/SecondarySFX");
                        hasReload = true;
                    }

                    // When targeting, a shot needs sight on the same frame; if the timer expired
                    // while the player was hidden, the shot fires on the first frame the player is
                    // seen again.
                    if ((targetPlayer && IsInSight()) || !targetPlayer)
                    {
                        if (timer <= 0 && !player.GetComponent<PlayerControler>().isDead)
                        {
                            timer = firingRate;
                            GameObject fumee = Instantiate(prefabSmoke, shootingPoint.position, shootingPoint.rotation);
                            Instantiate(prefabCanonBall, shootingPoint.position, shootingPoint.rotation);
                            // Only the smoke gets a lifetime here (2.5 s); the cannonball ends
                            // itself.
                            Destroy(fumee, 2.5f);
                            hasReload = false;
                        }
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Editor aid: a 10-unit red line along the head's forward direction.
        Gizmos.DrawLine(head.transform.position, head.transform.position + head.transform.forward * 10f);
        if (drawActionRange)
        {
            Gizmos.color = new Color(0, 0, 1, 0.2f);
            Gizmos.DrawSphere(transform.position, actionRange);
        }
    }

    private void OnDestroy()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("CanonReload");
    }
}
