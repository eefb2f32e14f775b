/*
 * Trigger volume for an object being placed. It records other EnvironmentObjects that overlap it,
 * ignoring the object itself. After every enter or exit it asks objectToPlace to recompute its
 * state, which isPlaceable reports as true only when no overlaps remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlacementController : MonoBehaviour {

    public EnvironmentObject objectToPlace;
    private List<EnvironmentObject> intersectingObjects = new List<EnvironmentObject>();

    public PlacementController() {
		
	}

    public bool isPlaceable() {
        return intersectingObjects.Count == 0;
    }

	private void OnTriggerEnter(Collider other) {
        var otherObject = other.gameObject.GetComponent<EnvironmentObject>();
        if (otherObject != null && otherObject != objectToPlace && !intersectingObjects.Contains(otherObject)) {
            intersectingObjects.Add(otherObject);
        }
        objectToPlace.UpdateIsPlaceable();
    }

    void OnTriggerExit(Collider other) {
        var otherObject = other.gameObject.GetComponent<EnvironmentObject>();
        if (otherObject != null && otherObject != objectToPlace && intersectingObjects.Contains(otherObject)) {
            intersectingObjects.Remove(otherObject);
        }
        objectToPlace.UpdateIsPlaceable();
    }
}
