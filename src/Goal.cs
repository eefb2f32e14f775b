/*
 * Receiver that collects signal time. Each segment whose head has entered its trigger, and whose
 * end has not, adds deltaTime times the segment's value to timeReceived every frame. A slider
 * created on the canvas in Start follows the object on screen and shows progress toward the
 * LevelResources target. Its own clip plays while segments arrive and pauses when none do, until
 * the clip length is reached. LevelResources reads timeReceived to judge completion, and
 * PackageTransceiver drains it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Goal : MonoBehaviour {
    public string CodeAudioSampleName = string.Empty;

    private AudioSource codeAudioSource;

    /// <summary>
    /// Seconds of weighted signal collected so far; raised here, read by LevelResources and lowered
    /// by PackageTransceiver.
    /// </summary>
    public float timeReceived;
    public List<SignalSegment> receiving = new List<SignalSegment>();

    private Slider mySlider;

    public Vector3 sliderDistanceVector = Vector3.forward;

    public float ClipFullTime {
        // Falls back to 2 seconds when no clip is loaded, and LevelGoal.TargetTime uses this value
        // for negative targets.
        get { return codeAudioSource.clip != null ? codeAudioSource.clip.length : 2f; }
    }

    LevelResources resources;
    private static GameObject sliderPrefab = null;
    public static GameObject GoalSlider {
        get {
            // Loaded once and shared by every Goal through the static field.
            if (sliderPrefab == null) {
                sliderPrefab = Resources.Load<GameObject>("Prefabs/GoalSlider");                
            }
            return sliderPrefab;
        }
    }

    private Canvas canvas;
    private RectTransform canvasRect;
    void Start() {
        canvas = FindObjectOfType<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
        var sliderObject = Instantiate(GoalSlider, Vector3.zero, Quaternion.identity, canvas.transform);
        mySlider = sliderObject.GetComponent<Slider>();

        resources = FindObjectOfType<LevelResources>();
    }

    /// <summary>
    /// Runs before Start, so the audio source exists before Update or LevelResources call the
    /// message methods.
    /// </summary>
    private void Awake() {
        codeAudioSource = GetComponent<AudioSource>();
        if (codeAudioSource == null) {
            codeAudioSource = gameObject.AddComponent<AudioSource>();
            codeAudioSource.playOnAwake = false;
            codeAudioSource.loop = false;
            var clip = (AudioClip)Resources.Load("Sounds/" + CodeAudioSampleName);
            codeAudioSource.clip = clip;
        }
    }

    // Update is called once per frame
    void Update() {
        float maxTime = 2;
        // LevelGoal is a struct, so with no matching entry FirstOrDefault yields a default whose
        // receiver is null, and maxTime stays 2.
        var levelGoal = resources.receivers.FirstOrDefault(x => x.receiver == this);
        if (levelGoal.receiver != null) {
            maxTime = levelGoal.TargetTime;
        }

        mySlider.value = timeReceived / maxTime;
        // update slider position
        Vector2 objectPos = Camera.main.WorldToViewportPoint(this.transform.position + sliderDistanceVector);

        // Turns 0 to 1 viewport coordinates into an offset from the canvas centre; for example, x
        // 0.75 on an 800 wide canvas gives 600 minus 400, which is 200.
        Vector2 WorldObject_ScreenPosition = new Vector2(((objectPos.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f)),
            ((objectPos.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)));
        var rectTrans = mySlider.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = WorldObject_ScreenPosition;

        foreach (var sig in receiving) {
            if(sig != null) {
                // Destroyed segments compare equal to null and add nothing; two live segments of
                // value 1 fill twice as fast as one.
                timeReceived += Time.deltaTime * sig.value;
            }
        }
        // Once timeReceived reaches the clip length, the clip is no longer started or paused here.
        if(timeReceived < ClipFullTime) {
            if (HasValidSegments() && !codeAudioSource.isPlaying) {
                PlayMessage();
            }
            else if (!HasValidSegments() && codeAudioSource.isPlaying) {
                PauseMessage();
            }
        }
    }

    private void OnTriggerEnter(Collider other) {

        var otherSignal = other.GetComponent<SignalHead>();
        var signalEnd = other.GetComponent<SignalEnd>();
        // Segments from a Transmitter on this same object are ignored, and Contains keeps each
        // segment listed only once.
        if (otherSignal != null && otherSignal.Signal.Transmitter != GetComponent<Transmitter>()) {
            if(receiving != null && !receiving.Contains(otherSignal.Signal)) {
                receiving.Add(otherSignal.Signal);
            }
        }
        if (signalEnd != null && signalEnd.Signal != null && signalEnd.Signal.Transmitter != GetComponent<Transmitter>()) {
            if (receiving != null && receiving.Contains(signalEnd.Signal)) {
                receiving.Remove(signalEnd.Signal);
            }
        }
    }

    public void StopMessage() {
        codeAudioSource.Stop();
    }

    public void PlayMessage() {
        codeAudioSource.Play();
    }

    public void PauseMessage() {
        codeAudioSource.Pause();
    }

    private bool HasValidSegments() {
        if(receiving.Count <= 0) {
            return false;
        }
        foreach(var signal in receiving) {
            if(signal != null) {
                return true;
            }
        }
        return false;
    }
}
