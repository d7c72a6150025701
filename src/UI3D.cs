/*
 * Shows gems in a 3D UI layer: medium gems start hidden and are revealed by index, while each
 * little gem is a fresh copy of a prefab placed in front of this object and sent toward
 * littelGemUI's position.
 */
using UnityEngine;

public class UI3D : MonoBehaviour
{
    public GameObject littelGemUI;
    public GameObject littleGemPrefab;
    public GameObject[] mediumGem;

    private void Awake()
    {
        for(int i = 0; i < mediumGem.Length; i++)
        {
            mediumGem[i].SetActive(false);
        }
    }

    public void SpawnLittleGem()
    {
        GameObject newGem = Instantiate(littleGemPrefab, transform);
        // GetComponentsInChildren includes the root, so the copy itself is also moved to the 3DUI
        // layer and to the world origin before its local placement below.
        foreach (Transform childGem in newGem.GetComponentsInChildren<Transform>())
        {
            childGem.gameObject.layer = LayerMask.NameToLayer("3DUI");
            childGem.gameObject.transform.position = Vector3.zero;
            childGem.gameObject.transform.localScale = Vector3.one;
        }
        

        newGem.transform.localScale = Vector3.one * 0.09f;
        newGem.transform.localPosition = new Vector3(0, 0, 1);
        newGem.GetComponent<Gem>().enabled = false;
        newGem.GetComponent<BoxCollider>().enabled = false;
        newGem.AddComponent<SimpleRotateInUI>().speed = 150;
        newGem.AddComponent<LittleGemTranslate>().finalPos = littelGemUI.transform.position;
        newGem.GetComponent<LittleGemTranslate>().toDestroy = true;
    }
    
    public void SpawnMediumGem(int id)
    {
        // Only the first call adds the mover: it records the gem's placed position as the target,
        // then starts the gem at local (0,0,1); later calls just show it again.
        if (!mediumGem[id].GetComponent<LittleGemTranslate>())
        {
            mediumGem[id].AddComponent<LittleGemTranslate>().finalPos = mediumGem[id].transform.position;
            mediumGem[id].transform.localPosition = new Vector3(0, 0, 1);
            mediumGem[id].SetActive(true);
            mediumGem[id].GetComponent<LittleGemTranslate>().toDestroy = false;
        }
        mediumGem[id].SetActive(true);
    }
}
