/*
 * Watches three rotating pillars. The first time all show the numbers in code and none is still
 * turning, it marks the puzzle complete, plays a completion sound and calls Interact on every
 * listed object that has an IInteractable.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzlePillar : MonoBehaviour
{
    public SinglePillar[] pillars = new SinglePillar[3];

    [SerializeField]
    private List<GameObject> interactableObjects = new List<GameObject>();

    public int[] code = new int[3];
    public bool isCompleted;


    void Update()
    {
        // isCompleted stops this from firing again, and nothing here clears it.
        if (code[0] == pillars[0].currentNumber && code[1] == pillars[1].currentNumber && code[2] == pillars[2].currentNumber && !isCompleted && !(pillars[0].isRotating || pillars[1].isRotating || pillars[2].isRotating))
        {
            isCompleted = true;
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("PuzzleComplete", Camera.main.gameObject, "InGame/MainSFX", false, true, false);
            foreach (GameObject interactableObject in interactableObjects)
            {
                IInteractable interactable = interactableObject.GetComponent<IInteractable>();

                if (interactable != null)
                {
                    interactable.Interact();
                }
            }
        }
    }
}
