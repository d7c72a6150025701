/*
 * Moves a puzzle piece one cell across its ChessPuzzle's grid when the player activates it, and
 * glides it there over several frames. The direction comes from where the player stands. Activate
 * picks the direction, and Move checks bounds and occupancy in the shared puzzle.grid, updates
 * both cells and the x, y indices, and sets a target position. Update then moves the piece toward
 * that target and copies each step onto scaledPiece. The piece is unusable while gliding, and its
 * copy's second material slot holds BrighteningMat only while it is usable.
 */
using UnityEngine;

public class ChessPiece : InteractObject
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// Cell indices on the puzzle grid. The cell's slot in puzzle.grid is x * gridSize + y, so with
    /// gridSize 3 the cell x 1, y 2 is slot 5.
    /// </summary>
    public int x, y;
    public ChessPuzzle puzzle;
    public GameObject scaledPiece;

    /// <summary>
    /// Scratch array reused for every renderer: slot 0 keeps the renderer's first material, and
    /// slot 1 takes either the highlight or a second copy of slot 0.
    /// </summary>
    private Material[] tempAttachedObjectsMat = new Material[2];
    private Renderer[] allChildrens;
    /// <summary>
    /// Target local position set by Move and reached by Update; Start sets it to the spawn
    /// position.
    /// </summary>
    private Vector3 destination;

    public override void Activate()
    {
        // playerDir points from the player to the piece, so a player standing on the -z side
        // pushes the piece toward +z.
        Vector3 playerDir = this.transform.position - playerTransform.position;
        // upDir and rightDir reduce to (0,0,caseSize) and (caseSize,0,0), the grid's +z and +x
        // axes.
        Vector3 upDir = this.transform.localPosition + new Vector3(0, 0, puzzle.caseSize) - this.transform.localPosition;
        Vector3 rightDir = this.transform.localPosition + new Vector3(puzzle.caseSize, 0, 0) - this.transform.localPosition;

        // Heights are dropped so only the horizontal bearing decides the push.
        playerDir.y = 0;
        upDir.y = 0;
        rightDir.y = 0;


        // Within 45 degrees of +z moves Up and beyond 135 moves Down; the same split on +x gives
        // Right and Left. A bearing exactly at 45 degrees to both axes matches no case, and
        // nothing moves.
        if (Vector3.Angle(playerDir, upDir) < 45)
        {
            Move(Direction.Up);
        }
        else if (Vector3.Angle(playerDir, upDir) > 135)
        {
            Move(Direction.Down);
        }
        else if (Vector3.Angle(playerDir, rightDir) < 45)
        {
            Move(Direction.Right);
        }
        else if (Vector3.Angle(playerDir, rightDir) > 135)
        {
            Move(Direction.Left);
        }
    }

    private void Start()
    {
        base.Start();
        destination = this.transform.localPosition;
    }

    private void Update()
    {
        base.Update();

        // While the piece is away from its target it glides at puzzle.speed units per second and
        // is flagged unusable. Reaching the target makes it usable again.
        if (destination != this.transform.localPosition)
        {
            this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, destination, Time.deltaTime * puzzle.speed);
            // The copy under ScaledChess takes the piece's local position, so both boards stay in
            // step.
            scaledPiece.transform.localPosition = this.transform.localPosition;
            SetIsUsable(false);
        }
        else
        {
            SetIsUsable(true);
        }

        if (IsUsable())
        {
            // Renderers are fetched every frame, so children added to the copy later are included.
            allChildrens = scaledPiece.GetComponentsInChildren<Renderer>();

            foreach (Renderer childRenderer in allChildrens)
            {
                tempAttachedObjectsMat[0] = childRenderer.sharedMaterials[0];
                tempAttachedObjectsMat[1] = BrighteningMat;

                childRenderer.sharedMaterials = tempAttachedObjectsMat;
            }


            if (scaledPiece.GetComponent<Renderer>() != null)
            {
                tempAttachedObjectsMat[0] = scaledPiece.GetComponent<Renderer>().sharedMaterials[0];
                tempAttachedObjectsMat[1] = BrighteningMat;

                scaledPiece.GetComponent<Renderer>().sharedMaterials = tempAttachedObjectsMat;
            }
        }
        else
        {
            allChildrens = scaledPiece.GetComponentsInChildren<Renderer>();

            foreach (Renderer childRenderer in allChildrens)
            {
                tempAttachedObjectsMat[0] = childRenderer.sharedMaterials[0];
                tempAttachedObjectsMat[1] = childRenderer.sharedMaterials[0];

                childRenderer.sharedMaterials = tempAttachedObjectsMat;
            }


            if (scaledPiece.GetComponent<Renderer>() != null)
            {
                tempAttachedObjectsMat[0] = scaledPiece.GetComponent<Renderer>().sharedMaterials[0];
                tempAttachedObjectsMat[1] = scaledPiece.GetComponent<Renderer>().sharedMaterials[0];

                scaledPiece.GetComponent<Renderer>().sharedMaterials = tempAttachedObjectsMat;
            }
        }
    }

    public void Move(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                // A move happens only if the target cell is inside the grid and free; otherwise
                // nothing changes, destination included.
                if (y < puzzle.gridSize - 1 && !puzzle.grid[(x * puzzle.gridSize) + y + 1].isOccupied)
                {
                    // The old cell is freed and the new one claimed before the index changes,
                    // which keeps grid occupancy matching the pieces' x and y.
                    puzzle.grid[(x * puzzle.gridSize) + y].isOccupied = false;
                    puzzle.grid[(x * puzzle.gridSize) + y + 1].isOccupied = true;

                    y++;

                    // The step is added to the current position, not to an earlier destination.
                    destination = this.transform.localPosition + new Vector3(0, 0, puzzle.caseSize);
                }
                break;
            case Direction.Down:
                if (y > 0 && !puzzle.grid[(x * puzzle.gridSize) + y - 1].isOccupied)
                {
                    puzzle.grid[(x * puzzle.gridSize) + y].isOccupied = false;
                    puzzle.grid[(x * puzzle.gridSize) + y - 1].isOccupied = true;

                    y--;

                    destination = this.transform.localPosition - new Vector3(0, 0, puzzle.caseSize);
                }
                break;
            case Direction.Left:
                if (x > 0 && !puzzle.grid[((x - 1) * puzzle.gridSize) + y].isOccupied)
                {
                    puzzle.grid[(x * puzzle.gridSize) + y].isOccupied = false;
                    puzzle.grid[((x - 1) * puzzle.gridSize) + y].isOccupied = true;

                    x--;

                    destination = this.transform.localPosition - new Vector3(puzzle.caseSize, 0, 0);
                }
                break;
            case Direction.Right:
                if (x < puzzle.gridSize - 1 && !puzzle.grid[((x + 1) * puzzle.gridSize) + y].isOccupied)
                {
                    puzzle.grid[(x * puzzle.gridSize) + y].isOccupied = false;
                    puzzle.grid[((x + 1) * puzzle.gridSize) + y].isOccupied = true;

                    x++;

                    destination = this.transform.localPosition + new Vector3(puzzle.caseSize, 0, 0);
                }
                break;
        }

        // Outside play mode the piece and its copy jump straight to the destination instead of
        // waiting for the glide in Update.
        if (!Application.isPlaying)
        {
            this.transform.localPosition = destination;
            scaledPiece.transform.localPosition = this.transform.localPosition;
        }
    }


}
