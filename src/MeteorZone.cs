/*
 * While active, drops meteors at random points above a rectangle of impactZone size, with x along
 * the zone's right axis and y along its forward axis. Meteors start 10.5 to 15.5 units up. Spawns
 * are spaced by an interval worked out from the zone size and multipicaterRate. Each meteor is
 * parented to the zone and removed after 10 seconds. The editor gizmo outlines the rectangle.
 */
using UnityEngine;

public class MeteorZone : MonoBehaviour
{
    [SerializeField]
    private GameObject meteorPrefab;

    public bool isActiv = false;

    public Vector2 impactZone;
    public float multipicaterRate;
    private float timer;
    private float timerMax;
    // Start is called before the first frame update
    void Start()
    {
        // Interval = 2 / ((x/6 + y/6) * rate). A 6x6 zone at rate 1 gives 2/2 = 1 s, and a 12x12
        // zone at rate 2 gives 2/8 = 0.25 s. If the size sum or the rate is zero, float division
        // gives infinity and nothing spawns.
        timerMax = (2 / ((impactZone.x / 6 + impactZone.y / 6) * multipicaterRate));
        // The first meteor comes one full interval after Start.
        timer = timerMax;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActiv)
        {
            // The timer only runs while active, so pausing the zone also pauses the countdown.
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                timer = timerMax;

                Vector3 pos = transform.position + transform.up * Random.Range(10.5f, 15.5f) + transform.right * Random.Range(-impactZone.x / 2, impactZone.x / 2) + transform.forward * Random.Range(-impactZone.y / 2, impactZone.y / 2);
                GameObject meteor = Instantiate(meteorPrefab, pos, transform.rotation);
                // Parented meteors move with the zone's transform.
                meteor.transform.SetParent(transform);
                Destroy(meteor, 10);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // The four lines are the far, near, left and right edges of the impact rectangle.
        Gizmos.DrawLine(transform.position - transform.right * impactZone.x / 2 + transform.forward * impactZone.y / 2, transform.position + transform.right * impactZone.x / 2 + transform.forward * impactZone.y / 2);
        Gizmos.DrawLine(transform.position - transform.right * impactZone.x / 2 - transform.forward * impactZone.y / 2, transform.position + transform.right * impactZone.x / 2 - transform.forward * impactZone.y / 2);
        Gizmos.DrawLine(transform.position + transform.forward * impactZone.y / 2 - transform.right * impactZone.x / 2, transform.position - transform.forward * impactZone.y / 2 - transform.right * impactZone.x / 2);
        Gizmos.DrawLine(transform.position + transform.forward * impactZone.y / 2 + transform.right * impactZone.x / 2, transform.position - transform.forward * impactZone.y / 2 + transform.right * impactZone.x / 2);
    }
}
