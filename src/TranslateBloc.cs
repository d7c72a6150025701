/*
 * Moves a platform in one of two modes. TyTr_SimpleMove slides it NumberUnitDest units along one
 * local axis between generated start and end objects; TyTr_ToDest walks it through _listPosDest,
 * whose first entry is a generated start. Both modes advance a 0 to 1 fraction timerDur along the
 * current leg, slow down near leg ends, pause waitSecond at arrivals through WaitSec and isDelay,
 * and can ping-pong with autoLoop. Update drives them only while active and in MS_MOVING, and the
 * trigger callbacks parent the player to the platform so it rides along.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Direction settings for TyTr_SimpleMove: stateSimpleMove picks one axis, Awake turns it into a
/// flag and V_direct, and NumberUnitDest is the distance in units.
/// </summary>
[System.Serializable]
public class Tr_MovebyUnit
{
    public enum EStateSimpleMove
    {
        EST_Invalid = 0,
        EST_TranslateUp,
        EST_TranslateDown,
        EST_TranslateRight,
        EST_TranslateLeft,
        EST_TranslateForward,
        EST_TranslateBack
    };
    public EStateSimpleMove stateSimpleMove;

    private bool translateUp = false;
    private bool translateDown = false;
    private bool translateRight = false;
    private bool translateLeft = false;
    private bool translateForward = false;
    private bool translateBack = false;

    public float NumberUnitDest = 1f;

    private Vector3 v_direct;
    public Vector3 V_direct { get => v_direct; set => v_direct = value; }
    public bool TranslateUp { get => translateUp; set => translateUp = value; }
    public bool TranslateDown { get => translateDown; set => translateDown = value; }
    public bool TranslateRight { get => translateRight; set => translateRight = value; }
    public bool TranslateLeft { get => translateLeft; set => translateLeft = value; }
    public bool TranslateForward { get => translateForward; set => translateForward = value; }
    public bool TranslateBack { get => translateBack; set => translateBack = value; }
}

/// <summary>
/// A waypoint: its object's position is the target, and isDelayToArrive makes the platform pause
/// there.
/// </summary>
[System.Serializable]
public class PosDest
{
    public GameObject go;
    public bool isDelayToArrive;
}
public class TranslateBloc : TransformBloc
{
    private GameObject start = null;
    private GameObject parentReplacement = null;
    private GameObject end = null;
    private Transform ancientParent = null;
    /// <summary>
    /// Fraction of the current leg covered, fed as t to Vector3.Lerp; the platform sits on the
    /// leg's end once it reaches 1 or more, since Lerp clamps t.
    /// </summary>
    private float timerDur = 0;
    /// <summary>
    /// Awake overwrites this with speed; it is the peak rate used for timerDur.
    /// </summary>
    [SerializeField] private float maxSpeedDur = 0;
    private float speedDur = 0;
    [Range(0, 3)] public float speed = 0;

    private Vector3 posBase;

    private float varSpeed;

    /// <summary>
    /// Seconds counted by WaitSec; being back at 0 means the pause is over.
    /// </summary>
    private float dtTimer = 0;
    [TooltipAttribute("Créer un G.O empty en parent du movingPlateform si il y en a pas et ajouter les G.O destinations au niveau du parent")]
    public List<PosDest> _listPosDest = new List<PosDest>();
    /// <summary>
    /// Index into _listPosDest of the waypoint being headed for; 1 skips the generated start at
    /// index 0.
    /// </summary>
    int currDestination = 1;
    [Tooltip("number second to wait between arrival  ")] [SerializeField] private float waitSecond = 2;
    /// <summary>
    /// Starts true, so the platform pauses waitSecond before its first move.
    /// </summary>
    bool IsNeedToWait = true;
    

    [SerializeField] private Tr_MovebyUnit tr_MovebyUnit;
    private float dt;


    public enum ETypeTranslate
    {
        TyTr_SimpleMove = 0,
        TyTr_ToDest
    };
    [Tooltip("TyTr_SimpleMove : For Translation Up/Down/Right/Left by unity \nTyTr_ToDest : need a children gameObject with Destination.cs  ")]
    [SerializeField] private ETypeTranslate typeTranslate;
    public bool autoLoop;

    private void Awake()
    {
        maxSpeedDur = speed;
        posBase = transform.position;

        if(this.isActiv == true)
        {
            MoveState = EMovState.MS_MOVING;
        }

        if (typeTranslate == ETypeTranslate.TyTr_ToDest)
        {
            // The start object is a sibling, not a child, so it stays where the platform began.
            start = new GameObject();
            start.name = "start";
            start.transform.position = transform.position;
            start.transform.SetParent(transform.parent);

            
            PosDest ini = new PosDest();
            ini.isDelayToArrive = true;
            ini.go = start.gameObject;
            // Index 0 holds the start point, so ping-ponging brings the platform back to where it
            // began.
            _listPosDest.Insert(0, ini);
            // With no waypoint set, the start is the only point and the platform stops there.
            currDestination = Mathf.Min(currDestination, _listPosDest.Count - 1);
        }

        if (typeTranslate == ETypeTranslate.TyTr_SimpleMove )
        {
            switch (tr_MovebyUnit.stateSimpleMove)
            {
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateUp:
                    tr_MovebyUnit.TranslateUp = true;
                    break;
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateDown:
                    tr_MovebyUnit.TranslateDown = true;
                    break;
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateRight:
                    tr_MovebyUnit.TranslateRight = true;
                    break;
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateLeft:
                    tr_MovebyUnit.TranslateLeft = true;
                    break;
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateForward:
                    tr_MovebyUnit.TranslateForward = true;
                    break;
                case Tr_MovebyUnit.EStateSimpleMove.EST_TranslateBack:
                    tr_MovebyUnit.TranslateBack = true;
                    break;
                default:
                    break;
            }

            // Only one flag is set from the enum, so V_direct is a unit local axis, or zero for
            // EST_Invalid, which leaves end on start.
            tr_MovebyUnit.V_direct = transform.up * System.Convert.ToInt32(tr_MovebyUnit.TranslateUp)
                - transform.up * System.Convert.ToInt32(tr_MovebyUnit.TranslateDown)
                + transform.right * System.Convert.ToInt32(tr_MovebyUnit.TranslateRight)
                - transform.right * System.Convert.ToInt32(tr_MovebyUnit.TranslateLeft)
                + transform.forward * System.Convert.ToInt32(tr_MovebyUnit.TranslateForward)
                - transform.forward * System.Convert.ToInt32(tr_MovebyUnit.TranslateBack)
                ;

            start = new GameObject();
            end = new GameObject();
            start.name = "start";
            start.transform.position = end.transform.position = transform.position;
            // E.g. EST_TranslateRight with NumberUnitDest 3 puts end 3 units along
            // transform.right.
            end.transform.position = transform.position + tr_MovebyUnit.V_direct * (tr_MovebyUnit.NumberUnitDest);
            end.name = "end";

            if (transform.GetComponentInParent<Transform>() == null)
            {
                GameObject goToparent = Instantiate(end, transform.position, Quaternion.identity);
                goToparent.name = "Global MovingPlateform";
                goToparent.transform.position = transform.position;
                transform.SetParent(goToparent.transform);
                end.transform.SetParent(goToparent.transform);
            }
            else
            {
                // Parented beside the platform so the end does not travel with it.
                end.transform.SetParent(transform.parent);
                
            }

            start.transform.SetParent(transform.parent);
        }
    }

    void Update()
    {
        // MS_PAUSE and MS_STOP freeze the platform; timerDur is kept, so a resumed leg continues
        // where it stopped.
        if (isActiv && MoveState == EMovState.MS_MOVING)
        {
            switch (typeTranslate)
            {
                case ETypeTranslate.TyTr_SimpleMove:
                    TranslateSimpleMove();
                    break;

                case ETypeTranslate.TyTr_ToDest:
                    TranslateDest();
                    break;

                default:
                    break;
            }
        }
    }
    public void TranslateSimpleMove()
    {
        // Without a direction flag or autoLoop, only the pause handling below runs.
        if (tr_MovebyUnit.TranslateUp || tr_MovebyUnit.TranslateDown || tr_MovebyUnit.TranslateRight || tr_MovebyUnit.TranslateLeft || tr_MovebyUnit.TranslateForward|| tr_MovebyUnit.TranslateBack || autoLoop)
        {
            // condition for the gameObject go
            if (transform.position != end.transform.position && IsNeedToWait == false)
            {
                // Retourne la distance entre deux "Vector3".
                float distStart = Vector3.Distance(start.transform.position, transform.position);
                float distEnd = Vector3.Distance(end.transform.position, transform.position);

                // Mathf.Lerp clamps t, so full speed needs 2 units from both ends; e.g.
                // maxSpeedDur 2 and 0.5 units from start gives t 0.25 and speed 0.1 + 0.25 * 1.9 =
                // 0.575.
                speedDur = Mathf.Lerp( 0.1f, maxSpeedDur, Mathf.Min(distStart,distEnd)/2 );

                // Dividing by NumberUnitDest keeps the speed per unit, e.g. 3 units at a steady 2
                // would take 1.5 seconds.
                timerDur += (Time.deltaTime / tr_MovebyUnit.NumberUnitDest) * speedDur;

                transform.position = Vector3.Lerp(start.transform.position, end.transform.position, timerDur);

                // Exact arrival happens on the frame timerDur reaches 1, which starts the pause.
                if (transform.position == end.transform.position)
                {
                    IsNeedToWait = true;
                }
            }
            else if (transform.position == end.transform.position)
            {
                dt = 0;
                // Without autoLoop the platform deactivates and stops after one trip.
                if (!autoLoop)
                {
                    SetState(false);
                    SetMovState(EMovState.MS_STOP);
                }
                else if (IsNeedToWait == false) //changementSens
                {
                    // after wait around the D.O
                    changerSens = -changerSens;
                    // After the pause, start and end swap and the fraction restarts, so the next
                    // leg runs back.
                    GameObject ini = start;
                    start = end;
                    end = ini;
                    timerDur = 0;
                }
            }
        }
        // Runs every frame IsNeedToWait is set, including the initial pause, and clears it once
        // the wait completes.
        if (IsNeedToWait)
        {
            WaitSec(waitSecond);
            if (isDelay())
                IsNeedToWait = false;
        }
    }
    /// <summary>
    /// Adds frame time until the total reaches the given seconds, then resets to 0 without adding;
    /// e.g. with 2, the first call after 2 seconds have piled up resets it, and with 0 it resets on
    /// the first call.
    /// </summary>
    void WaitSec(float _valueToWait)
    {
        if (dtTimer >= _valueToWait)
        {
            dtTimer = 0;
            return;
        }
        dtTimer += Time.deltaTime;
    }
    /// <summary>
    /// Checked right after WaitSec, so it is true only when that call has just reset dtTimer.
    /// </summary>
    bool isDelay()
    {
        if (dtTimer == 0)
            return true;
        return false;
    }
    /// <summary>
    /// Waypoint version of the simple move: same easing with a 0.3 floor on speed, but the fraction
    /// still divides by tr_MovebyUnit.NumberUnitDest, so leg duration scales with that field rather
    /// than with the leg's length.
    /// </summary>
    public void TranslateDest()
    {
        if (transform.position != _listPosDest[currDestination].go.transform.position && IsNeedToWait == false)
        {
            float distStart = Vector3.Distance(start.transform.position, transform.position);
            float distEnd = Vector3.Distance(_listPosDest[currDestination].go.transform.position, transform.position);

            speedDur = Mathf.Lerp( 0.3f, maxSpeedDur, Mathf.Min(distStart, distEnd) / 2);

            timerDur += (Time.deltaTime / tr_MovebyUnit.NumberUnitDest) * speedDur;

            // Each leg goes from start, the waypoint last reached, to the current waypoint.
            transform.position = Vector3.Lerp(start.transform.position, _listPosDest[currDestination].go.transform.position, timerDur);


            if (transform.position == _listPosDest[currDestination].go.transform.position)
            {
                // Only waypoints flagged isDelayToArrive start a pause; others are left on the
                // next frame.
                if (_listPosDest[currDestination].isDelayToArrive == true)
                {
                    IsNeedToWait = true;
                }
            }
        }
        else if (transform.position == _listPosDest[currDestination].go.transform.position)
        {
            if (_listPosDest.Count == 1)
            {
                SetState(false);
                SetMovState(EMovState.MS_STOP);
            }
            else if (IsNeedToWait == false || _listPosDest[currDestination].isDelayToArrive == false)//changementSens
            {
                timerDur = 0;
                start = _listPosDest[currDestination].go;
                // Without autoLoop the index climbs to the last entry and then stays, so the
                // platform remains on the last waypoint.
                if (!autoLoop && currDestination < _listPosDest.Count - 1)
                {
                    currDestination++;
                }

                // after wait around the D.O
                if (autoLoop)
                {
                    // Ping-pong by changerSens: with the start plus two waypoints the index runs
                    // 1, 2, 1, 0, 1, 2 and so on; a TySw_ReverseSens switch flips the next choice.
                    if (changerSens == 1)
                    {
                        if (currDestination < _listPosDest.Count - 1)
                        {
                            currDestination++;
                        }
                        else
                        {
                            changerSens = -changerSens;
                            currDestination--;
                        }
                    }
                    else
                    {
                        if (currDestination == 0)
                        {
                            changerSens = -changerSens;
                            currDestination++;
                        }
                        else
                        {
                            currDestination--;
                        }
                    }
                }
            }
        }

        if (IsNeedToWait)
        {
            WaitSec(waitSecond);
            if (isDelay())
                IsNeedToWait = false;
        }
    }
    /// <summary>
    /// Parents a Player-tagged collider to the platform each physics step it stays inside, so it
    /// moves with it; the old parent is saved only while it is not already the platform, so later
    /// calls keep the first one.
    /// </summary>
    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            if (collider.transform.parent != this.gameObject.transform)
                ancientParent = collider.transform.parent;

            collider.transform.SetParent(this.gameObject.transform);
        }
    }

    private void OnTriggerExit(Collider collider)
    {

        if (collider.CompareTag("Player"))
        {
            // Restores the parent saved when the player entered.
            collider.transform.SetParent(ancientParent);
        }
    }

    /// <summary>
    /// Editor view of the ToDest path: a cube per waypoint raised 0.5, a line from the platform to
    /// the first entry and lines between consecutive ones; in play mode the first entry is the
    /// generated start. Every entry needs its go set.
    /// </summary>
    protected void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        
        if (tr_MovebyUnit.stateSimpleMove != Tr_MovebyUnit.EStateSimpleMove.EST_TranslateUp && typeTranslate == ETypeTranslate.TyTr_ToDest)
        {
            for (int i = 0; i < _listPosDest.Count; i++)
            {
                Gizmos.DrawCube(_listPosDest[i].go.transform.position + Vector3.up * 0.5f, transform.localScale);
                if (i == 0)
                {
                    Gizmos.DrawLine(transform.position + Vector3.up * 0.5f, _listPosDest[i].go.transform.position + Vector3.up * 0.5f);
                }
                else
                {
                    Gizmos.DrawLine(_listPosDest[i - 1].go.transform.position + Vector3.up * 0.5f, _listPosDest[i].go.transform.position + Vector3.up * 0.5f);
                }
            }
        }
    }
}
