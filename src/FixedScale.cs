using UnityEngine;

/// <summary>
/// Adjusts the local scale whenever the parent scale changes the world scale recorded at Start.
/// </summary>
public class FixedScale : MonoBehaviour
{
    Vector3 baseLossScale;
    Vector3 baseLocalScale;
    // Start is called before the first frame update
    void Start()
    {
        baseLossScale = transform.lossyScale;
        baseLocalScale = transform.localScale;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (transform.lossyScale != baseLossScale)
        {
            transform.localScale = new Vector3(1 / transform.lossyScale.x * baseLossScale.x * transform.localScale.x, 1 / transform.lossyScale.y * baseLossScale.y * transform.localScale.y, 1 / transform.lossyScale.z * baseLossScale.z * transform.localScale.z);
        }
    }
}
