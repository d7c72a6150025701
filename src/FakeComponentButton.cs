using UnityEngine;

/// <summary>
/// Marker only: selecting an object that has it counts as clicking outside the screen.
/// </summary>
public class FakeComponentButton: MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
