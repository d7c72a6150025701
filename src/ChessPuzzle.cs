/*
 * Holds the grid state for a sliding-piece puzzle and builds its pieces. SetGridSize allocates a
 * fresh gridSize × gridSize array of cells, and SetCasePosition fills in each cell's local
 * position. Only after both can AddChessPiece mark a cell occupied and create a piece there.
 * RemoveChessPiece frees the cell and destroys the piece and its copy, which lives under
 * ScaledChess at the same local position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChessPuzzle : MonoBehaviour
{

    /// <summary>
    /// One grid cell: its position in the puzzle's local x–z plane (localPos.y maps to z) and
    /// whether a piece stands on it.
    /// </summary>
    [System.Serializable]
    public struct Case
    {
        public Vector2 localPos;
        public bool isOccupied;
    }

    [SerializeField]
    public Case[] grid;
    public int gridSize = 3;
    public float caseSize = 1;
    public float speed = 10;
    public int lastGridSize;

    public float lastCaseSize;

    public float scaleFactor = 3;
    public GameObject visual;
    public GameObject ScaledChess;

    [SerializeField]
    public List<GameObject> chessPieces;

    void Start()
    {

    }

    void Update()
    {
    }

    public void SetGridSize()
    {
        // A new array resets every cell to unoccupied with a zero position, so SetCasePosition has
        // to run again afterwards.
        grid = new Case[gridSize * gridSize];
    }

    public void SetCasePosition()
    {
        for (int i = 0; i < gridSize; i++)
        {
            for (int j = 0; j < gridSize; j++)
            {
                // Slot i * gridSize + j holds column i, row j. With caseSize 1 and gridSize 3,
                // slot 7 is (2, 1).
                grid[(i * gridSize) + j].localPos = new Vector2(i * caseSize, j * caseSize);
            }
        }
    }

    public void AddChessPiece(int x, int y)
    {
        // The request is rejected when out of range or already occupied. The range tests come
        // first, so the array is read only for valid coordinates.
        if (x >= 0 && y >= 0 && x < gridSize && y < gridSize && grid[x * gridSize + y].isOccupied == false)
        {
            grid[x * gridSize + y].isOccupied = true;

            GameObject newChessPiece = CreateChessPiece(x, y);
            chessPieces.Add(newChessPiece);
        }
        else
        {
            Debug.Log("Error Add: position non disponible ou invalide");
        }
    }

    public void RemoveChessPiece(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < gridSize && y < gridSize && grid[x * gridSize + y].isOccupied == true)
        {
            grid[(x * gridSize) + y].isOccupied = false;

            // The cell is freed even if no listed piece matches it. The return right after Remove
            // ends the loop before the changed list is read again.
            foreach (GameObject child in chessPieces)
            {
                ChessPiece childComp = child.GetComponent<ChessPiece>();

                if (childComp != null && childComp.x == x && childComp.y == y)
                {
                    chessPieces.Remove(child);
                    DestroyImmediate(childComp.scaledPiece);
                    DestroyImmediate(child);

                    return;
                }
            }
        }
        else
        {
            Debug.Log("Error Remove: position non occupée ou invalide");
        }
    }

    public GameObject CreateChessPiece(int x, int y)
    {
        //position monde
        GameObject newChessPiece = new GameObject("New Chess Piece");
        ChessPiece chessPieceScript = newChessPiece.AddComponent<ChessPiece>();

        chessPieceScript.useTimer = false;

        chessPieceScript.x = x;
        chessPieceScript.y = y;

        chessPieceScript.puzzle = this;

        newChessPiece.transform.SetParent(this.transform);
        newChessPiece.transform.localPosition = new Vector3(grid[x * gridSize + y].localPos.x, 0, grid[x * gridSize + y].localPos.y);

        if(visual != null)
        {
            Instantiate(visual, newChessPiece.transform);
        }

        BoxCollider trigger = newChessPiece.AddComponent<BoxCollider>();
        // Two crossing trigger boxes form a plus shape centred on the piece, each arm reaching
        // caseSize out along one axis, so the piece can be reached from any of the four
        // neighbouring cells.
        trigger.size = new Vector3(caseSize / 2, 1, caseSize * 2);
        trigger.isTrigger = true;

        BoxCollider trigger2 = newChessPiece.AddComponent<BoxCollider>();
        trigger2.size = new Vector3(caseSize * 2, 1, caseSize / 2);
        trigger2.isTrigger = true;

        //position écran
        if (visual)
        {
            chessPieceScript.scaledPiece = Instantiate(visual, ScaledChess.transform);
            chessPieceScript.scaledPiece.name = "New Scaled Piece";
        }
        else
        {
            // Without a visual prefab the copy is an empty object, so ChessPiece's highlight code
            // finds no renderers on it.
            chessPieceScript.scaledPiece = new GameObject("New Scaled Piece");
            chessPieceScript.scaledPiece.transform.parent = ScaledChess.transform;
            
        }
        chessPieceScript.scaledPiece.transform.localPosition = newChessPiece.transform.localPosition;

        return newChessPiece;
    }
}
