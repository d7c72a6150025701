/*
 * Loads a navigation sound on Awake and plays it each time this object's EventSystem moves the
 * selection to a different object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class buttonNavSound : MonoBehaviour
{
    GameObject previousButton;
    void Awake()
    {
        Toolbox.Instance.Get<AudioManager>().Load("navButttonSound", "Menus/UI/navButton");
    }

    // Update is called once per frame
    void Update()
    {
        // A first non-null selection is only recorded and plays nothing. Moving from a button to
        // no selection does play the sound.
        if(previousButton != null)
        {
            if(GetComponent<EventSystem>().currentSelectedGameObject != previousButton)
            {
                previousButton = GetComponent<EventSystem>().currentSelectedGameObject;

                Toolbox.Instance.Get<AudioManager>().Play("navButttonSound", gameObject, "Interface", false);
            }
        }
        else
        {
            previousButton = GetComponent<EventSystem>().currentSelectedGameObject;
        }
    }
}
