/*
 * Turns mouse input into selection and placement. Fire1 places the selected object when the cursor
 * is over the floor grid, or selects the environment object under the cursor when nothing is
 * selected, and Fire2 clears the selection. Both static raycast helpers cast from the main camera
 * through the cursor, and EnvironmentObject also calls the grid helper to follow and snap to the
 * cursor.
 */
using UnityEngine;

public class MouseHandler : MonoBehaviour
{
    void Update ()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            if (UIHandler.Instance.SelectedObject != null)
            {
                Vector3 closestPosition = Vector3.zero;
                // The snapped position is not used here; the call only checks that the cursor is
                // over the grid, and Place snaps again by itself.
                if (GetClosestGridPositionToMouseCursor(out closestPosition))
                {
                    var envobj = UIHandler.Instance.SelectedObject.GetComponent<EnvironmentObject>();
                    if (envobj != null)
                    {
                        envobj.Place();
                    }
                }
            }
            else
            {
                GameObject hitObject;
                if (GetEnvironmentObjectHit(out hitObject))
                {
                    UIHandler.Instance.SelectedObject = hitObject;
                }
            }
        }

        if (Input.GetButtonDown("Fire2"))
        {
            UIHandler.Instance.SelectedObject = null;
        }
    }

    public static bool GetClosestGridPositionToMouseCursor(out Vector3 closestPosition)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // The ray hits only the Floor layer, so objects above the floor cannot hide the grid; the
        // hit collider also needs a FloorGrid to give a cell.
        int layerMask = LayerMask.GetMask(new[] { "Floor" });

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) 
        {
            var floorGrid = hit.collider.gameObject.GetComponent<FloorGrid>();
            if (floorGrid != null)
            {
                closestPosition = floorGrid.GetNearestGridPosition(hit.point);
                return true;
            }
        }

        closestPosition = Vector3.zero;
        return false;
    }

    public static bool GetEnvironmentObjectHit(out GameObject hitObject)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Only the first collider hit is checked, so an environment object behind some other
        // collider is not found.
        if (Physics.Raycast(ray, out hit))
        {
            var envObj = hit.collider.gameObject.GetComponent<EnvironmentObject>();
            if (envObj != null)
            {
                hitObject = envObj.gameObject;
                return true;
            }

        }

        hitObject = null;
        return false;
    }
}
