using UnityEngine;

public class SimpleRotateInUI : MonoBehaviour
{
    public float speed;

    void Awake()
    {
        // Rotating a full turn leaves the orientation unchanged.
        transform.Rotate(Vector3.up * 360);    
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.up * speed * Time.deltaTime);    
    }
}
