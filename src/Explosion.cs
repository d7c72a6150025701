/*
 * A blast sphere that quickly grows and then shrinks while fading color. Start plays the impact
 * sound, takes the scale set by the spawner as baseScale and drops to 0.1. Update grows the sphere
 * to full size, then shrinks it, blends the color and destroys it. While it exists, touching it
 * kills the player and breaks DestructibleParts.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [SerializeField]
    private Color startColor;
    [SerializeField]
    private Color endColor;

    public float timer;

    private bool goingUp;
    public float baseScale;

    // Start is called before the first frame update
    void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("CanonImpact", "LevelsSounds/Canon/CanonImpact");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("CanonImpact", gameObject, "InGame/SecondarySFX", false, true);

        goingUp = true;
        // Only the x scale is read, so uniform spawn scaling is assumed.
        baseScale = transform.localScale.x;

        transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (goingUp)
        {
            // Growing at 10 per second, the sphere reaches full size in about 0.1 s. It may
            // overshoot 1 by one frame's step.
            timer += Time.deltaTime * 10;
            transform.localScale = new Vector3(baseScale * timer, baseScale * timer, baseScale * timer);
            if (timer >= 1)
            {
                goingUp = false;
            }
        }
        else
        {
            // Shrinking at 3 per second, going from 1 down to the 0.05 cutoff takes about 0.32 s.
            timer -= Time.deltaTime * 3;
            transform.localScale = new Vector3(baseScale * timer, baseScale * timer, baseScale * timer);

            // A property block sets this renderer's color without making a new material instance.
            // At timer 1 the color is startColor, and it moves toward endColor as the timer falls.
            MaterialPropertyBlock props = new MaterialPropertyBlock();
            props.SetColor("_BaseColor", Color.Lerp(endColor, startColor, timer));
            GetComponent<Renderer>().SetPropertyBlock(props);

            if(timer <= 0.05f)
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player") && !FindObjectOfType<LevelManager>().isLevelWinned)
        {
            collider.GetComponent<PlayerControler>().Die("PlayerNormalDeath");

            // The first Rigidbody returned is skipped; only the rest get the outward and upward
            // forces.
            int index = 0;
            foreach (var item in collider.GetComponentsInChildren<Rigidbody>())
            {
                if(index != 0)
				{
                    item.AddForceAtPosition((item.gameObject.transform.position - transform.position).normalized * 500, transform.position);
                    item.AddForceAtPosition(Vector3.up * 150, transform.position);
                }
                index++;
            }
        }
        // Runs independently of the player check, so one contact can both kill and break.
        if (collider.GetComponent<DestructiblePart>())
        {
            collider.GetComponent<DestructiblePart>().Destruct(transform.position);
        }
    }

    private void OnDestroy()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("CanonImpact");
    }
}
