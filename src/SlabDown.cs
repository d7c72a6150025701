/*
 * Counts the qualifying colliders inside its trigger, meaning the player or anything with
 * BoxTriggerPressurePlate. It calls Interact on the linked object when the count goes from 0 to 1,
 * and again when it returns to 0.
 */
using UnityEngine;

public class SlabDown : MonoBehaviour
{
    private bool isTouchingSomething;
    GameObject player;
    GameObject TriggerObject;
    [SerializeField] GameObject InteractObject;
    private bool isActiv;

    int count;

    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<PlayerControler>().gameObject;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<BoxTriggerPressurePlate>() != null || other.gameObject == player)
        {
            // A second object entering while one is already inside only raises the count, so the
            // linked object is not triggered again.
            count++;
            if (count == 1)
                this.InteractObject.GetComponent<IInteractable>().Interact();
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<BoxTriggerPressurePlate>() != null || other.gameObject == player)
        {
            isTouchingSomething = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<BoxTriggerPressurePlate>() != null || other.gameObject == player)
        {
            count--;
            if (count == 0)
                this.InteractObject.GetComponent<IInteractable>().Interact();
        }
    }
}
