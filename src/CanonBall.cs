/*
 * A projectile that moves along its own forward axis and explodes either on contact or after 5
 * seconds. An explosion spawns scaled to explosionRadius, together with a 2-second effect. The
 * fired flag keeps Fire from spawning a second explosion.
 */
using UnityEngine;

public class CanonBall : MonoBehaviour
{
    [SerializeField]
    private GameObject explosion;
    [SerializeField]
    private GameObject explosionFX;

    public float speed;

    public float explosionRadius;

    private float timerDestroy = 5;

    private bool fired;

    void Awake()
    {
        fired = false;

        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("CanonFire", "LevelsSounds/Canon/CanonFire");
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("CanonFire", gameObject, "InGame/SecondarySFX", false, true);
    }

    // Update is called once per frame
    void Update()
    {
        // Translate works in local space by default, so the ball travels along the forward
        // direction given by its spawn rotation.
        transform.Translate(Vector3.forward * speed * Time.deltaTime);

        timerDestroy -= Time.deltaTime;

        if(timerDestroy <= 0)
		{
            Fire();
		}
    }

    private void Fire()
    {
        if (!fired)
        {
            // Destroy takes effect at the end of the frame, so the transform can still be read for
            // the spawns below.
            Destroy(gameObject);
            GameObject boom = Instantiate(explosion, transform.position, transform.rotation);
            // The scale is set before the explosion's Start runs, and Explosion.Start reads it as
            // its baseScale.
            boom.transform.localScale = new Vector3(explosionRadius, explosionRadius, explosionRadius);
            Destroy(Instantiate(explosionFX, transform.position, transform.rotation), 2);
            fired = true;
        }
    }
    private void OnTriggerEnter(Collider collider)
    {
        // Cannons, gems, explosions and the DestructedPart layer are ignored. A box collider
        // detonates the ball only if it is not a trigger, while any other collider type detonates
        // it either way.
        if (!collider.CompareTag("Canon") && !collider.GetComponent<Gem>() && !collider.GetComponent<Explosion>() && collider.gameObject.layer != LayerMask.NameToLayer("DestructedPart"))
        {
            if (collider.GetComponent<BoxCollider>())
            {
                if (!collider.GetComponent<BoxCollider>().isTrigger)
                {
                    Fire();
                }
            }
            else
            {
                Fire();
            }
        }
    }
}
