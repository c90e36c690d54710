/*
 * Plain data for one grid cell: its walkable and wall flags, world centre and column and row
 * indices.
 */
using UnityEngine;

public class Node
{

    public bool walkable;
    public bool wall;
    public Vector3 worldPosition;
    public int gridX;
    public int gridY;


    public Node(bool _walkable, bool _wall, Vector3 _worldPos, int _gridX, int _gridY)
    {
        walkable = _walkable;
        wall = _wall;
        worldPosition = _worldPos;
        gridX = _gridX;
        gridY = _gridY;
    }
}
