/*
 * Clicking the attached button creates the prefab named by ObjectName from Resources/Prefabs and
 * makes the new instance the selected object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectSelectorButton : MonoBehaviour
{
    Button button;
    public string ObjectName;
    
    void Start ()
    {
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(ButtonClicked);
        }
	}

    void ButtonClicked()
    {
        var obj = Instantiate(Resources.Load("Prefabs/" + ObjectName) as GameObject);
        if (obj != null)
        {
            UIHandler.Instance.SelectedObject = obj;
        }
    }
}
