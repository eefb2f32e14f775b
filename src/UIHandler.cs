using System;
using UnityEngine;

public class UIHandler
{
    private static UIHandler instance;

    public static UIHandler Instance
    {
        get
        {
            // Created lazily on first access.
            if (instance == null)
            {
                instance = new UIHandler();
            }

            return instance;
        }
    }

    private GameObject selectedGameObject;

    public GameObject SelectedObject
    {
        get => selectedGameObject;
        // Replacing the selection destroys the old object only while it is unplaced; placed
        // objects survive deselection, and so does an object selected again. Setting null just
        // clears the selection.
        set
        {
            //only unplaced objets get destroyed
            if (selectedGameObject != null && selectedGameObject != value)
            {
                EnvironmentObject current = selectedGameObject.GetComponent<EnvironmentObject>();
                if (current != null && !current.isPlaced)
                {
                    current.PlayDeletedSound();
                    UnityEngine.Object.Destroy(current.gameObject);
                }
            }
            selectedGameObject = value;
            if (selectedGameObject != null)
            {
                EnvironmentObject newSelection = selectedGameObject.GetComponent<EnvironmentObject>();
                // Objects without EnvironmentObject, or not selectable, are still stored as the
                // selection, only without effect or sound.
                if (newSelection != null && newSelection.canBeSelected)
                {
                    newSelection.SpawnPlacementEffect();
                    newSelection.PlaySelectedSound();
                }
            }
        }
    }
}
