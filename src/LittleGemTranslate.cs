/*
 * Slides an object from where it spawned to finalPos in 0.2 seconds. It then either adds one
 * little gem to LevelManager and removes the object, or removes only this component and leaves the
 * object at finalPos.
 */
using UnityEngine;

public class LittleGemTranslate : MonoBehaviour
{
    /// <summary>
    /// Must be set before the first Update, since the slide starts from the spawn position recorded
    /// in Awake.
    /// </summary>
    public Vector3 finalPos;
    public bool toDestroy = false;
    Vector3 basePos;
    float timer = 0;

    private void Awake()
    {
        basePos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime * 5;

        // Lerp clamps the timer to 1, so the object stops exactly at finalPos.
        transform.position = Vector3.Lerp(basePos, finalPos, timer);

        if (timer >= 1)
        {
            if (toDestroy)
            {
                FindObjectOfType<LevelManager>().AddLittleGem(1);
                Destroy(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }
    }
}
