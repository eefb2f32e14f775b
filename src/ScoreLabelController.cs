using UnityEngine;
using UnityEngine.UI;

public class ScoreLabelController : MonoBehaviour
{
    Text scoreLabel;
    // Use this for initialization
    void Awake ()
    {
        scoreLabel = GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The label is rebuilt every frame from the static score.
        scoreLabel.text = "Score: " + GameplayStatics.Score.ToString();
    }
}
