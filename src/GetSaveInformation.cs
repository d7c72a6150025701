/*
 * Shows one save slot, chosen by id, and handles its button. updateText reads the slot from
 * SaveManager and relies on child order: child 1 gets the name or "Empty", child 2 the play time
 * and child 3 the completion percentage. Children 2 and 3 are hidden for an empty slot. SaveButton
 * calls LoadSave for this id, then opens the new-save popup or the gamemode screen through Menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GetSaveInformation: MonoBehaviour
{
    public int id;
    public GameObject PopUpNewSave;
    public Menus Menu;

    // Start is called before the first frame update
    void Start()
    {
        updateText();
    }

    public void updateText()
    {
        if (Singleton<Toolbox>.Instance.Get<SaveManager>().GetSave(id).isEmpty)
        {
            transform.GetChild(1).gameObject.GetComponentInChildren<Text>().text = "Empty";
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(false);
        }
        else
        {

            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(1).GetComponent<Text>().text = Singleton<Toolbox>.Instance.Get<SaveManager>().GetSave(id).name;
            float currentTime = Singleton<Toolbox>.Instance.Get<SaveManager>().GetSave(id).totalTime;

            // totalTime is in seconds. Example: 3725 gives minutes floor(62.08 % 60) = 2 → "02"
            // and hours floor(1.03) = 1 → "01", shown as "01 h 02".
            string minutes = Mathf.Floor((currentTime / 60) % 60).ToString("00");
            string hours = Mathf.Floor(currentTime / 60 / 60).ToString("00");

            transform.GetChild(2).GetComponent<Text>().text = hours + " h " + minutes;

            transform.GetChild(3).GetComponent<Text>().text = Singleton<Toolbox>.Instance.Get<SaveManager>().GetSave(id).percentageFinished.ToString("00") + " %";
        } 
    }

    public void SaveButton(GameObject GamemodeScreen)
    {
        if (Singleton<Toolbox>.Instance.Get<SaveManager>().GetSave(id).isEmpty)
        {
            // If no popup is assigned, pressing an empty slot does nothing, not even LoadSave.
            if(PopUpNewSave != null)
            {
                Menu.OpenScreen(PopUpNewSave);
                EventSystem.current.SetSelectedGameObject(PopUpNewSave.GetComponentInChildren<Button>().gameObject);
                // The slot is loaded here, so a later CreateSaveFile.createFileSave acts through
                // SaveManager.currentSave after this call.
                Singleton<Toolbox>.Instance.Get<SaveManager>().LoadSave(id);
            }
            

        }
        else
        {
            Singleton<Toolbox>.Instance.Get<SaveManager>().LoadSave(id);
            Menu.OpenScreen(GamemodeScreen);
            
        }
    }
}
