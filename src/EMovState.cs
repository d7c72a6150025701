/// <summary>
/// Movement states for stopped, paused and moving.
/// </summary>
public enum EMovState
{
    MS_STOP,
    MS_PAUSE,
    MS_MOVING
}
