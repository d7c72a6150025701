/*
 * Bobs the visual up and down forever: the velocity cos(dtY)/10 integrates to a 0.05-unit sine
 * wave that repeats every π seconds.
 */
using UnityEngine;

public class ElevationMovement : MonoBehaviour
{
    float dtY;

    [SerializeField]
    private GameObject visual;

    void Update()
    {
        dtY += 2 * Time.deltaTime;
        visual.transform.Translate(Vector3.up*(((float)System.Math.Cos(dtY))/10) * Time.deltaTime);
    }
}
