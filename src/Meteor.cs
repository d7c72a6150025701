/*
 * A falling meteor. It grows from 0.01 to its original average scale, speeds up as it falls and
 * keeps a light on the ground beneath it. When it hits anything except a MeteorZone or
 * FallingDeath volume, it plays the explosion sound at the main camera and spawns a 2-second
 * effect. It then kills the player, or destroys itself if it hit something else.
 */
using UnityEngine;

public class Meteor : MonoBehaviour
{
    [SerializeField]
    private Transform light;
    [SerializeField]
    private GameObject explosionFX;

    public float speed;
    private float scaleMax;
    private float scale = 0.01f;

    private void Awake()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("Explode", "LevelsSounds/Meteor/MeteorExplode");

        // Averages the three axes, so a prefab scale of (2,3,4) gives 3.
        scaleMax = (transform.localScale.x + transform.localScale.y + transform.localScale.z) / 3;
        transform.localScale = Vector3.one * scale;
    }

    private void Update()
    {
        // Grows at 3 per second, so reaching a scaleMax of 3 takes one second. The light's
        // intensity follows the scale.
        scale = Mathf.Clamp(scale + Time.deltaTime * 3, 0, scaleMax);
        transform.localScale = Vector3.one * scale;
        light.GetComponent<Light>().intensity = scale;

		// Acceleration is the gravity magnitude divided by 3.5, about 2.8 units per second squared
		// with the default gravity.
		speed += -Physics.gravity.y * Time.deltaTime / 3.5f;

        // Translate works in local space, so "down" follows the meteor's own rotation, and so does
        // the ray below.
        transform.Translate(Vector3.down * speed * Time.deltaTime);

        // The ray starts at the bottom of the scaled meteor.
        Vector3 down = transform.position + Vector3.down * transform.localScale.y / 2;
        RaycastHit hit;
        if (Physics.Raycast(down, -transform.up, out hit))
        {
            // The light sits one unit above the ground hit point along the meteor's up axis.
            light.transform.position = hit.point + transform.up;
        }
    }
    private void OnTriggerEnter(Collider collider)
    {
        if (!collider.GetComponent<MeteorZone>() && !collider.GetComponent<FallingDeath>())
        {
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("Explode", Camera.main.gameObject, "InGame/SecondarySFX", false, true);
            Destroy(Instantiate(explosionFX, transform.position, transform.rotation), 2);
            // When the meteor hits the player it is not destroyed here.
            if (collider.GetComponent<PlayerControler>())
            {
                collider.GetComponent<PlayerControler>().Die("PlayerNormalDeath");
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
