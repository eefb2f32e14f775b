using UnityEngine;

/// <summary>
/// Currently has no behaviour, and nothing here updates the buttons.
/// </summary>
public class UIController : MonoBehaviour
{

	void Start ()
    {
        
	}

    public void UpdateUIButtons()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {

	}

}
