/*
 * At start, binds this canvas to the main camera and places it 0.5 units in front of it.
 */
using UnityEngine;

public class FindCameraStartMenu: MonoBehaviour
{
    private void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().planeDistance = 0.5f;
    }
}
