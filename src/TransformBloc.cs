/*
 * Base for moving blocks: holds whether the block is active, its EMovState and a direction sign
 * changerSens that subclasses read. Interact and Switch do the same thing: they activate the
 * block, then by typeOnSwitch either toggle between MS_MOVING and MS_PAUSE or flip changerSens.
 */
using UnityEngine;

/// <summary>
/// MS_INVALID is the zero value, so a block's MoveState starts there until something sets it.
/// </summary>
public enum EMovState
{
    MS_INVALID = 0,
    MS_MOVING,
    MS_PAUSE,
    MS_STOP
}

public class TransformBloc : MonoBehaviour, IInteractable, ISwitchable
{
    public EMovState MoveState { get; set; }
    public bool isActiv = false;
    public bool m_visible = false;

    public enum ETypeOnSwitch
    {
        TySw_Default = 0,
        TySw_ReverseSens
    }
    [Tooltip("TySw_Default for pause the moving plateform ")]
    [SerializeField] private ETypeOnSwitch typeOnSwitch = ETypeOnSwitch.TySw_Default;
    protected bool isMoving = true;
    /// <summary>
    /// 1 or -1; flipped by TySw_ReverseSens and by the translating subclass when it turns back.
    /// </summary>
    protected int changerSens = 1;


    /// <summary>
    /// Hides the block by disabling its BoxCollider and MeshRenderer; both components must exist on
    /// the object.
    /// </summary>
    public void SetActivAppearance()
    {
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
    }

    public void SetState(bool _stateValue)
    {
        isActiv = _stateValue;
    }

    public bool getState()
    {
        return isActiv;
    }

    public void SetMovState(EMovState _eMovState)
    {
        MoveState = _eMovState;
    }

    /// <summary>
    /// Explicit IInteractable implementation, so it is reachable only through that interface.
    /// </summary>
    void IInteractable.Interact()
    {
        // condition
        if(!getState())
        {
            SetState(true);
        }

        // condition on type
        switch (typeOnSwitch)
        {
            case ETypeOnSwitch.TySw_Default:
                // Any state other than MS_MOVING, such as MS_INVALID or MS_STOP, becomes
                // MS_MOVING.
                if (MoveState == EMovState.MS_MOVING)
                {
                    SetMovState(EMovState.MS_PAUSE);
                }
                else
                {
                    SetMovState(EMovState.MS_MOVING);
                }
                break;

            case ETypeOnSwitch.TySw_ReverseSens:
                changerSens = -changerSens;
                break;

            default:
                break;
        }
    }

    public void Switch()
    {
        // condition
        if (!getState())
        {
            SetState(true);
        }

        // condition on type
        switch (typeOnSwitch)
        {
            case ETypeOnSwitch.TySw_Default:
                if (MoveState == EMovState.MS_MOVING)
                {
                    SetMovState(EMovState.MS_PAUSE);
                }
                else
                {
                    SetMovState(EMovState.MS_MOVING);
                }
                break;

            case ETypeOnSwitch.TySw_ReverseSens:
                changerSens = -changerSens;
                break;

            default:
                break;
        }
    }
}
