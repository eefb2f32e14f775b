/*
 * Sizes and centres a floor so it covers SizeX by SizeZ cells starting at the world origin,
 * optionally draws the cell lines, and snaps world points to cell centres.
 */
using UnityEngine;

public class FloorGrid : MonoBehaviour
{
    private static float planeScale = 10f;

    public bool ShowGrid = true;
    public int SizeX = 16;
    public int SizeZ = 10;
    float GridUnitSizeX = 1f;
    float GridUnitSizeZ = 1f;

    // Start is called before the first frame update
    public void Start()
    {
        // planeScale matches the 10 unit width of Unity's built-in plane, so SizeX 16 and SizeZ 10
        // give scale (1.6, 1, 1) and a 16 by 10 unit floor.
        transform.localScale = new Vector3(SizeX / planeScale, 1, SizeZ / planeScale);

        var p = transform.position;
        var newX = SizeX * GridUnitSizeX;
        var newZ = SizeZ * GridUnitSizeZ;
        // Centring at half the size, here (8, y, 5), puts the floor's corner at the origin, where
        // the grid lines and cell indices start.
        transform.position = new Vector3(newX / 2, p.y, newZ / 2);

        if(ShowGrid)
        {
            BuildGrid();
        }
    }

    public Vector3 GetNearestGridPosition(Vector3 point)
    {
        int x = (int)Mathf.Floor(point.x / GridUnitSizeX);
        int z = (int)Mathf.Floor(point.z / GridUnitSizeZ);

        // With unit size 1, point (3.7, 0, 2.2) falls in cell (3, 2) and returns (3.5, y + 0.5,
        // 2.5).
        return new Vector3(x + GridUnitSizeX * 0.5f, transform.position.y + 0.5f, z + GridUnitSizeZ * 0.5f);
    }

    void BuildGrid()
    {
        var lineHeight = 0.1f;
        // vertical lines
        for(int i = 0; i < SizeX + 1; i++)
        {
            // SizeX cells need SizeX + 1 boundary lines, and each line spans the full depth at
            // height 0.1.
            var lineObj = Instantiate(Resources.Load<GameObject>("Prefabs/GridLineObject"));
            var lr = lineObj.GetComponent<LineRenderer>();

            var xpos = i * GridUnitSizeX;
            lr.SetPosition(0, new Vector3(xpos, lineHeight, 0));
            lr.SetPosition(1, new Vector3(xpos, lineHeight, SizeZ * GridUnitSizeZ));
        }

        // horizontal lines
        for (int i = 0; i < SizeZ + 1; i++)
        {
            var lineObj = Instantiate(Resources.Load<GameObject>("Prefabs/GridLineObject"));
            var lr = lineObj.GetComponent<LineRenderer>();

            var zpos = i * GridUnitSizeZ;
            lr.SetPosition(0, new Vector3(0, lineHeight, zpos));
            lr.SetPosition(1, new Vector3(SizeX * GridUnitSizeX, lineHeight, zpos));
        }
    }
}
