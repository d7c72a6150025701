using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls credits from maxValue down to minValue at a third of a unit per second, then starts
/// again at maxValue.
/// </summary>
public class CreditsScroll : MonoBehaviour
{

    [SerializeField]
    private float minValue, maxValue;
    private float value;
    // Start is called before the first frame update
    void Start()
    {
        value = maxValue;
    }

    // Update is called once per frame
    void Update()
    {
        value -= Time.deltaTime / 3;

        GetComponent<Scrollbar>().value = value;
        if(value < minValue)
        {
            value = maxValue;
        }
    }
}
