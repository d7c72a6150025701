/*
 * Input handlers that create or rename the save slot SaveManager.currentSave points to, using the
 * text typed into this object's InputField. Both do nothing when the field is empty. After a
 * change, both refresh every GetSaveInformation in the scene so the slot labels show the new name.
 */
using UnityEngine;

public class CreateSaveFile: MonoBehaviour
{
   public void createFileSave()
    {
        if (gameObject.GetComponent<UnityEngine.UI.InputField>().text != "") {
            Singleton<Toolbox>.Instance.Get<SaveManager>().CreateSave(Singleton<Toolbox>.Instance.Get<SaveManager>().currentSave, gameObject.GetComponent<UnityEngine.UI.InputField>().text);

            foreach (GetSaveInformation _obj in FindObjectsOfType<GetSaveInformation>())
            {
                _obj.updateText();
            }
        }
    }

    public void RenameSaveFile()
    {
        if (gameObject.GetComponent<UnityEngine.UI.InputField>().text != "")
        {
            Singleton<Toolbox>.Instance.Get<SaveManager>().RenameSave(Singleton<Toolbox>.Instance.Get<SaveManager>().currentSave, gameObject.GetComponent<UnityEngine.UI.InputField>().text);

            foreach (GetSaveInformation _obj in FindObjectsOfType<GetSaveInformation>())
            {
                _obj.updateText();
            }
        }
    }
}
