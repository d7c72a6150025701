/*
 * Push button that, when activated through the InteractObject base, plays a click at the main
 * camera and calls Interact on each linked object carrying an IInteractable component. Its Start
 * and Update hide the base versions and forward to them, so the base setup and input checks still
 * run. After activation, UpdateVisual reads the base's countdown each frame to squash the visual
 * along one axis and stretch it back. It can also swap between the renderer's first and second
 * materials.
 */
using UnityEngine;

public class ButtonObject : InteractObject
{
    [SerializeField] private GameObject visual;
    public bool useDefaultAnimation = true;
    [SerializeField] private bool changeMaterial;
    [SerializeField] private Axis facingAxis;
    private MeshRenderer mesh;
    private Material usedMaterial;
    private Material notUsedMaterial;

    private enum Axis { X, Y, Z };

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        Toolbox.Instance.Get<AudioManager>().Load("ButtonObjectOn", "LevelsSounds/Interactiv/Button/ButtonOn");
        if (changeMaterial)
        {
            mesh = visual.GetComponentInChildren<MeshRenderer>();
            // The second material, when present, is the pressed look; with only one material
            // usedMaterial stays null.
            if (mesh.materials.Length > 1)
            {
                usedMaterial = mesh.materials[1];
            }
            notUsedMaterial = mesh.materials[0];
        }
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        if (useDefaultAnimation)
        {
            UpdateVisual();
        }
    }

    private void UpdateVisual()
    {
        if (useTimerValue > 0)
        {
            // ratio runs from 1 right after activation down to 0 as the base timer counts down.
            // While above 0.7 the button shrinks from scale 1 to 0.3, and below that it grows
            // back. For example, ratio 0.85 and ratio 0.35 both give 0.3 + 0.5 × 0.7 = 0.65.
            float ratio = useTimerValue / useTime;
            float pivotOfProgress = 0.7f;
            float reduceFactor = 0.3f;

            if (ratio > pivotOfProgress)
            {
                float scale = reduceFactor + ((ratio - pivotOfProgress) / (1 - pivotOfProgress)) * (1 - reduceFactor);
                switch (facingAxis)
                {
                    case Axis.X:
                        visual.transform.localScale = new Vector3(scale, 1, 1);
                        break;
                    case Axis.Y:
                        visual.transform.localScale = new Vector3(1, scale, 1);
                        break;
                    case Axis.Z:
                        visual.transform.localScale = new Vector3(1, 1, scale);
                        break;
                }
            }
            else if(! singleActivation)
            {
                // Reached only for reusable buttons; a single-use button skips the recovery half
                // and stays near scale 0.3.
                float scale = reduceFactor + ( 1 - (ratio / pivotOfProgress)) * (1 - reduceFactor);
                switch (facingAxis)
                {
                    case Axis.X:
                        visual.transform.localScale = new Vector3(scale, 1, 1);
                        break;
                    case Axis.Y:
                        visual.transform.localScale = new Vector3(1, scale, 1);
                        break;
                    case Axis.Z:
                        visual.transform.localScale = new Vector3(1, 1, scale);
                        break;
                }
            }
            if (changeMaterial)
            {
                mesh.material = usedMaterial;
            }
        } else if(! singleActivation)
        {
            visual.transform.localScale = new Vector3(1, 1, 1);
            if (changeMaterial)
            {
                mesh.material = notUsedMaterial;
            }
        }
    }

    public override void Activate()
    {
        Toolbox.Instance.Get<AudioManager>().Play("ButtonObjectOn", Camera.main.gameObject, "InGame/MainSFX", false, true);

        foreach (GameObject i in interactableObjects)
        {
            if (i != null)
            {
                var interface_obj = i.GetComponent<IInteractable>();
                if (interface_obj != null)
                {
                    interface_obj.Interact();
                }
            }
        }
    }

    
}
