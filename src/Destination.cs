/*
 * Holds a serialized colour choice plus a few flags; SetColor turns the choice into the Gizmos
 * drawing colour.
 */
using UnityEngine;

public class Destination : MonoBehaviour
{
    public enum EnumColor { red, blue, green, yellow, cyan, magenta }
    public bool IsreducSpeed = true;
    [SerializeField] private bool isActiv = true;
    private Mesh myMesh;
    private Mesh tempMesh;
    [SerializeField] private EnumColor myColor;

    private void SetColor()
    {
        // Each of the six enum values maps to the Color constant of the same hue; any other value
        // leaves Gizmos.color as it was.
        switch (myColor)
        {
            case EnumColor.red: Gizmos.color = Color.red;
                break;
            case EnumColor.blue: Gizmos.color = Color.blue;
                break;
            case EnumColor.green: Gizmos.color = Color.green;
                break;
            case EnumColor.yellow: Gizmos.color = Color.yellow;
                break;
            case EnumColor.cyan: Gizmos.color = Color.cyan;
                break;
            case EnumColor.magenta: Gizmos.color = Color.magenta;
                break;
            default: break;
        }
    }

    private void OnDrawGizmos()
    {
    }
}
