/*
 * Makes this button interactable only while the current save has isSpeedRunUnlocked set,
 * rechecking every frame. While it is disabled, if selection lands on it, a refusal sound plays
 * and selection moves on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SpeedrunButton: MonoBehaviour
{
    void Start()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("disabledButton", "Menus/UI/disabledButton");
    }


    void Update()
    {
        if (Singleton<Toolbox>.Instance.Get<SaveManager>().currentSaveData.isSpeedRunUnlocked)
        {
            GetComponent<Button>().interactable = true;
        }
        else
        {
            GetComponent<Button>().interactable = false;
        }


        if (!GetComponent<Button>().interactable)
        {

            if(EventSystem.current.currentSelectedGameObject == gameObject)
            {
                Singleton<Toolbox>.Instance.Get<AudioManager>().Play("disabledButton", Camera.main.gameObject, "Interface", false, true, false);
                // Selection is pushed to the button's selectOnDown target in the same frame, so it
                // never rests on the disabled button. That navigation target must be set.
                EventSystem.current.SetSelectedGameObject(GetComponent<Button>().navigation.selectOnDown.gameObject);
            }

        }
    }
}
