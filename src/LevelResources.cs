/*
 * Runs one level. Holding Jump makes every listed transmitter emit while spending a time budget,
 * which a slider shows. Each frame it checks whether every receiver has reached its target and
 * reveals the message in proportion to average progress. On completion a coroutine replays each
 * receiver's clip in turn, then loads the next scene in build order or the menu. Start also builds
 * one placement button per PlacementObjects entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelResources : MonoBehaviour {

    [Serializable] 
    public struct LevelGoal {
        public Goal receiver;
        public float targetTime;

        public float TargetTime {
            get {
                // A negative targetTime makes the receiver's full clip length the target.
                return targetTime < 0f ? receiver.ClipFullTime : targetTime;
            }
        }
    }

    [Serializable]
    public struct ObjectPlacement {
        public string objectName;
        public int objectCountMax;
        public int objectsPlaced;
    }

    public float transmitterTime = 10f;

    public float usedTime = 0f;

    public Slider slider;

    public LevelGoal[] receivers;
    public Transmitter[] interactableTransmitters;

    public List<ObjectPlacement> PlacementObjects;

    public Canvas canvas;

    bool levelCompleted = false;
    public string message;
    public Text textObj;

    // Start is called before the first frame update
    void Start() {
        canvas = FindObjectOfType<Canvas>();
        UpdateUIButtons();

        if(textObj != null) {
            textObj.text = string.Empty;
            textObj.enabled = true;
        }
    }

    // Update is called once per frame
    void Update() {
        if(Input.GetButtonDown("Jump")) {
            // A new press starts transmitters only while budget remains, but holding the button
            // keeps adding to usedTime after that.
            if (usedTime < transmitterTime) {
                foreach (var transmitter in interactableTransmitters) {
                    transmitter.StartTransmitting();
                }
            }
        }

        if (Input.GetButton("Jump") ) 
            usedTime += Time.deltaTime;

        if(slider != null)
            slider.value = (transmitterTime - usedTime) / transmitterTime;

        // Releasing the button, or running past the budget, ends emission of each transmitter's
        // newest segment.
        if(Input.GetButtonUp("Jump") || usedTime > transmitterTime) {
            foreach(var transmitter in interactableTransmitters) {
                transmitter.StopTransmitting();
            }
        }

        // levelCompleted makes OnLevelCompleted run only once; All returns true for an empty
        // receivers array.
        if (!levelCompleted) {
            var allDone = receivers.All(x => x.receiver.timeReceived >= x.TargetTime);
            if(allDone) {
                levelCompleted = true;
                OnLevelCompleted();
            }
        }

        // Each receiver's progress is clamped to 0..1 and then averaged: at 1.0 and 0.5 the ratio
        // is 0.75, so a 20 character message shows 15 characters.
        var receiverCompletionRatio = receivers.Select(x => Mathf.Clamp01(x.receiver.timeReceived / x.TargetTime)).Sum() / receivers.Length;
        var numCharactersToShow = Mathf.FloorToInt(message.Length * receiverCompletionRatio);
        if(textObj != null)
            textObj.text = message.Substring(0, numCharactersToShow);
    }

    private void OnLevelCompleted() {
        StartCoroutine(PlayAudios());
    }

    private IEnumerator PlayAudios() {
        foreach(var receiver in receivers) {
            // Stop then Play restarts the clip from its beginning, and the wait lets it finish
            // before the next receiver starts.
            receiver.receiver.StopMessage();
            receiver.receiver.PlayMessage();

            UnityEngine.Debug.Log("Playing entire clip");
            yield return new WaitForSeconds(receiver.receiver.ClipFullTime);
        }

        var nextIndex = SceneManager.GetActiveScene().buildIndex + 1;

        UnityEngine.Debug.Log(nextIndex);
        // After the last scene in build order, the game returns to the menu instead.
        if (nextIndex < SceneManager.sceneCountInBuildSettings) {
            SceneManager.LoadScene(nextIndex);
        }
        else {
            GoToMenu();
            UnityEngine.Debug.Log("going to menu " + SceneManager.sceneCountInBuildSettings);
        }
    }

    public void UpdateUIButtons() {
        var buttonWidth = 200.0f;
        var buttonHeight = 200.0f;

        for (int i = 0; i < PlacementObjects.Count; i++) {
            var buttonObject = Instantiate(Resources.Load<GameObject>("Prefabs/EnvironmentObjectButton"));

            if(canvas != null) {
                // Setting parent keeps the world transform, which is why the scale is reset to one
                // below.
                buttonObject.transform.parent = canvas.gameObject.transform;
            }

            var controller = buttonObject.GetComponent<ObjectSelectorButton>();
            var rect = buttonObject.GetComponent<RectTransform>();
            if(controller != null)
                controller.ObjectName = PlacementObjects[i].objectName;
            if(rect != null) {
                // Buttons sit in a row 200 units apart, centred at x 100, 300, 500 and so on with
                // y 100, relative to the prefab's anchors.
                rect.anchoredPosition = new Vector3((i + 0.5f) * buttonWidth, buttonHeight * 0.5f, 0);
                rect.sizeDelta = new Vector2(buttonWidth, buttonHeight);
                rect.localScale = Vector3.one;
            }
        }
    }

    public void ReloadLevel() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void GoToMenu() {
        SceneManager.LoadScene("Menu");
    }

}
