/*
 * Lazily created audio singleton that survives scene loads. The first read of Instance builds a
 * GameObject, and its Awake loads every clip from Resources/Sounds. Transmission and receive
 * sounds have their own looping sources that callers start and stop in pairs. Deflect, delay,
 * block, countdown, game-over and success sounds are fire-and-forget one-shots. SignalHead and
 * Transmitter reach it only through Instance.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour {

    public static string AmbientClipName = string.Empty;
    public static string TransmissionClipName = "EmitSignal";
    public static string DeflectClipName = "SignalDeflect";
    public static string DelayClipName = "SignalDelay";
    public static string BlockClipName = "SignalHitWall";
    public static string ReceiveClipName = "SignalReceive";
    public static string CountdownClipName = "CountDownWarning";
    public static string GameOverClipName = "GameOver";
    public static string SuccessClipName = "Success";

    /// <summary>
    /// Volume for each one-shot played through PlayClipAtPoint, on Unity's 0 to 1 scale.
    /// </summary>
    private static float oneShotVolumes = 0.6f;

    private AudioSource AmbientSource;
    private AudioSource TransmissionSource;
    private AudioSource ReceiveSource;
    private AudioClip DeflectClip;
    private AudioClip DelayClip;
    private AudioClip BlockClip;
    private AudioClip CountdownClip;
    private AudioClip GameOverClip;
    private AudioClip SuccessClip;

    private static AudioPlayer instance = null;
    /// <summary>
    /// Instance only remembers the object it creates here, because Awake never stores itself, so an
    /// AudioPlayer placed in a scene by hand is not what Instance returns.
    /// </summary>
    public static AudioPlayer Instance {
        get {
            if (instance == null) {
                var go = new GameObject();
                // AddComponent runs Awake immediately, so the sources and clips are ready before
                // the getter returns.
                instance = go.AddComponent<AudioPlayer>();
            }
            return instance;
        }
    }

    private void Awake() {
        // Keeps the object alive across SceneManager.LoadScene calls, and with it the ambient loop
        // and any transmission that is playing.
        DontDestroyOnLoad(this);
        // An AudioSource already on the object is taken as the ambient source and left as it is;
        // only a newly added one gets the ambient clip and starts looping.
        AmbientSource = GetComponent<AudioSource>();
        if (AmbientSource == null) {
            AmbientSource = gameObject.AddComponent<AudioSource>();
            var clip = (AudioClip)Resources.Load("Sounds/" + AmbientClipName);
            AmbientSource.clip = clip;
            AmbientSource.loop = true;
            AmbientSource.Play();
        }
        // On a fresh component these fields are null, so each of the two looping sources is added
        // and configured but not started.
        if (TransmissionSource == null) {
            TransmissionSource = gameObject.AddComponent<AudioSource>();
            var clip = (AudioClip)Resources.Load("Sounds/" + TransmissionClipName);
            TransmissionSource.loop = true;
            TransmissionSource.clip = clip;
            TransmissionSource.volume = 0.5f;
        }
        if (ReceiveSource == null) {
            ReceiveSource = gameObject.AddComponent<AudioSource>();
            var clip = (AudioClip)Resources.Load("Sounds/" + ReceiveClipName);
            ReceiveSource.loop = true;
            ReceiveSource.clip = clip;

        }
        // Resources.Load returns null for a missing asset, which the one-shot methods check before
        // playing.
        DeflectClip = (AudioClip)Resources.Load("Sounds/" + DeflectClipName);
        DelayClip = (AudioClip)Resources.Load("Sounds/" + DelayClipName);
        BlockClip = (AudioClip)Resources.Load("Sounds/" + BlockClipName);
        CountdownClip = (AudioClip)Resources.Load("Sounds/" + CountdownClipName);
        GameOverClip = (AudioClip)Resources.Load("Sounds/" + GameOverClipName);
        SuccessClip = (AudioClip)Resources.Load("Sounds/" + SuccessClipName);
    }

    public void PlayTransmission() {
        TransmissionSource.Play();
    }

    public void StopTransmission() {
        TransmissionSource.Stop();
    }

    public void PlaySignalDeflect() {
        if (DeflectClip != null) {
            // PlayClipAtPoint spawns a temporary source at the world origin that removes itself
            // when the clip ends, so overlapping calls each get their own sound.
            AudioSource.PlayClipAtPoint(DeflectClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlaySignalDelay() {
        if (DelayClip != null) {
            AudioSource.PlayClipAtPoint(DelayClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlaySignalBlock() {
        if (BlockClip != null) {
            AudioSource.PlayClipAtPoint(BlockClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlayCountdown() {
        if (CountdownClip != null) {
            AudioSource.PlayClipAtPoint(CountdownClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlayGameOver() {
        if (GameOverClip != null) {
            AudioSource.PlayClipAtPoint(GameOverClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlaySuccess() {
        if (SuccessClip != null) {
            AudioSource.PlayClipAtPoint(SuccessClip, Vector3.zero, oneShotVolumes);
        }
    }

    public void PlayReceive() {
        // Calling Play on a source that is already playing restarts the clip from the beginning.
        ReceiveSource.Play();
    }

    public void StopReceive() {
        ReceiveSource.Stop();
    }

}
