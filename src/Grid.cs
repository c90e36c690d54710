/*
 * Builds a fixed five-by-five grid of Node cells over the scene and answers movement queries
 * against it. Awake sizes the grid and CreateGrid tests physics at each cell centre. UpdateGrid
 * repeats those tests so later moves see current colliders. NodeFromWorldPoint maps a world
 * position to a cell, and both movement methods step by 10 units along x or 14 along z, reading
 * each cell's flags.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
    /// <summary>
    /// Set in Awake without a check, so with several Grid objects the last one to wake wins.
    /// </summary>
    public static Grid Instance;

    public Transform player;
    public LayerMask unwalkableMask;
    public LayerMask wallMask;
    public Vector2 gridWorldSize;
    public float nodeRadius;
    public float offset;
    Node[,] grid;

    float nodeDiameter;
    int gridSizeX, gridSizeY;
    void Awake()
    {
        Instance = this;
        nodeDiameter = nodeRadius * 2;
        // The cell count is fixed at five each way; gridWorldSize and nodeRadius set placement and
        // spacing but not the count.
        gridSizeX = 5;
        gridSizeY = 5;
        CreateGrid();
    }

    void CreateGrid()
    {
        grid = new Node[gridSizeX, gridSizeY];
        // The corner is the transform position, moved back half the width in x and half the depth
        // in z, then forward by half the offset in z.
        Vector3 worldBottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.forward * (gridWorldSize.y / 2 - offset / 2);
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeX; y++)
            {
                // Cell centres sit one diameter apart in x and 1.4 diameters apart in z, each one
                // radius in from the corner; for example, nodeRadius 5 gives columns 10 apart and
                // rows 14 apart.
                Vector3 worldPoint = worldBottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.forward * (y * (nodeDiameter * 1.4f) + nodeRadius);
                // A cell is walkable when no collider on unwalkableMask overlaps a sphere of
                // nodeRadius at its centre; wall is tested the same way on wallMask, so a cell can
                // be both.
                bool walkable = !(Physics.CheckSphere(worldPoint, nodeRadius, unwalkableMask));
                bool wall = Physics.CheckSphere(worldPoint, nodeRadius, wallMask);

                grid[x, y] = new Node(walkable, wall, worldPoint, x, y);
            }
        }
    }

    /// <summary>
    /// Replaces every Node with a freshly tested one, so Node references taken earlier keep their
    /// old flags; call it after colliders move and before the next move query.
    /// </summary>
    public void UpdateGrid()
    {
        Vector3 worldBottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.forward * (gridWorldSize.y / 2 - offset / 2);
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeX; y++)
            {
                Vector3 worldPoint = worldBottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.forward * (y * (nodeDiameter * 1.4f) + nodeRadius);
                bool walkable = !(Physics.CheckSphere(worldPoint, nodeRadius, unwalkableMask));
                bool wall = Physics.CheckSphere(worldPoint, nodeRadius, wallMask);

                grid[x, y] = new Node(walkable, wall, worldPoint, x, y);
            }
        }
    }

    /// <summary>
    /// Maps a position by its fraction across gridWorldSize, taking the world origin as the grid
    /// centre; out-of-range positions clamp to edge cells. Example: gridWorldSize.x 50 and x = -10
    /// give 0.3, and round(4 × 0.3) = column 1.
    /// </summary>
    public Node NodeFromWorldPoint(Vector3 worldPosition)

    {
        float percentX = (worldPosition.x + gridWorldSize.x / 2) / gridWorldSize.x;
        float percentY = (worldPosition.z + gridWorldSize.y / 2) / gridWorldSize.y;
        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        int x = Mathf.RoundToInt((gridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((gridSizeY - 1) * percentY);
        return grid[x, y];
    }

    /// <summary>
    /// Slides from startPosition cell by cell and returns where it stops; an unknown direction
    /// returns startPosition. A cell neither walkable nor wall is entered and ends the move, an
    /// unwalkable wall ends it one step short, and a walkable cell is entered and the slide goes
    /// on.
    /// </summary>
    public Vector3 MoveToNode(Vector3 startPosition, string direction)
    {
        Vector3 endPos = startPosition;

        switch (direction)
        {
            case "left":
                float moveDistLeft = 10f;
                // dist counts from the start, so the number of steps depends on it: from x = 0 it
                // checks 10 and 20 left; from x = -15 only 10; from x = -20 none.
                for (float dist = startPosition.x; dist > -19f; dist -= 10)
                {
                    Node leftNode = NodeFromWorldPoint(new Vector3(startPosition.x - moveDistLeft, startPosition.y, startPosition.z));
                    if (leftNode.walkable == false && leftNode.wall == false)
                    {
                        endPos = new Vector3(startPosition.x - moveDistLeft, startPosition.y, startPosition.z);
                        break;
                    }
                    else if(leftNode.wall==true && leftNode.walkable == false)
                    {
                        endPos = new Vector3(startPosition.x - moveDistLeft+10, startPosition.y, startPosition.z);
                        break;
                    }
                    else
                    {
                        // A walkable cell is the landing spot for now; the next step may still
                        // move past it.
                        endPos = new Vector3(startPosition.x - moveDistLeft, startPosition.y, startPosition.z);
                    }
                    moveDistLeft += 10f;
                }
                break;
            case "right":
                float moveDistRight = 10f;
                for (float dist = startPosition.x; dist < 19f; dist += 10)
                {
                    Node rightNode = NodeFromWorldPoint(new Vector3(startPosition.x + moveDistRight, startPosition.y, startPosition.z));
                    if (rightNode.walkable == false && rightNode.wall == false)
                    {
                        endPos = new Vector3(startPosition.x + moveDistRight, startPosition.y, startPosition.z);
                        break;
                    }
                    else if (rightNode.wall == true && rightNode.walkable == false)
                    {
                        endPos = new Vector3(startPosition.x + moveDistRight-10, startPosition.y, startPosition.z);
                        break;
                    }
                    else
                    {
                        endPos = new Vector3(startPosition.x + moveDistRight, startPosition.y, startPosition.z);
                    }
                    moveDistRight += 10f;
                }
                break;
            case "up":
                float moveDistUp = 14f;
                // From z = 0 this checks 14 and 28 ahead, since dist 0 and 14 pass and 28 fails.
                for (float dist = startPosition.z; dist < 27f; dist += 14f)
                {
                    Node upNode = NodeFromWorldPoint(new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp));
                    if (upNode.walkable == false && upNode.wall == false)
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp);
                        break;
                    }
                    else if (upNode.wall == true && upNode.walkable == false)
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp-14);
                        break;
                    }
                    else
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp);
                    }
                    moveDistUp += 14f;
                }
                break;
            case "down":
                float moveDistDown = 14f;
                for (float dist = startPosition.z; dist > -27f; dist -= 14f)
                {
                    Node downNode = NodeFromWorldPoint(new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown));
                    if (downNode.walkable == false && downNode.wall == false)
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown);
                        break;
                    }
                    else if (downNode.wall == true && downNode.walkable == false)
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown+14);
                        break;
                    }
                    else
                    {
                        endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown);
                    }
                    moveDistDown += 14f;
                }
                break;
        }

        return endPos;
    }


    /// <summary>
    /// Moves an enemy one cell only when the target cell is walkable and the start lies inside that
    /// direction's bound; otherwise startPosition comes back. Walls are not read and nothing
    /// slides.
    /// </summary>
    public Vector3 EnemyShiftNode(Vector3 startPosition, string direction)
    {
        Vector3 endPos = startPosition;

        switch (direction)
        {
            case "left":
                float moveDistLeft = 10f;
                Node leftNode = NodeFromWorldPoint(new Vector3(startPosition.x - moveDistLeft, startPosition.y, startPosition.z));
                // The bound is on the start: from x = -10 the enemy may step to -20, from x = -20
                // it stays.
                if (leftNode.walkable == true && startPosition.x > -19)
                {
                    endPos = new Vector3(startPosition.x - moveDistLeft, startPosition.y, startPosition.z);
                }
                break;
            case "right":
                float moveDistRight = 10f;
                Node rightNode = NodeFromWorldPoint(new Vector3(startPosition.x + moveDistRight, startPosition.y, startPosition.z));
                if (rightNode.walkable == true && startPosition.x < 19)
                {
                    endPos = new Vector3(startPosition.x + moveDistRight, startPosition.y, startPosition.z);
                }
                break;
            case "up":
                float moveDistUp = 14f;
                Node upNode = NodeFromWorldPoint(new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp));
                if (upNode.walkable == true && startPosition.z < 27)
                {
                    endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z + moveDistUp);
                }
                break;
            case "down":
                float moveDistDown = 14f;
                Node downNode = NodeFromWorldPoint(new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown));
                if (downNode.walkable == true && startPosition.z > -27)
                {
                    endPos = new Vector3(startPosition.x, startPosition.y, startPosition.z - moveDistDown);
                }
                break;
        }

        return endPos;
    }

}
