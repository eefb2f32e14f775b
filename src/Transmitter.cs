/*
 * Emits signals. Each StartTransmitting call creates a new child segment, sends it along the
 * object's forward axis at SIGNAL_SPEED, appends it to signals and starts the looping sound.
 * StopTransmitting ends only the newest segment's emission and stops that sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Transmitter : MonoBehaviour {

    public const float SIGNAL_SPEED = 5f;

    public List<SignalSegment> signals;

    public void StartTransmitting() {

        var seg = Instantiate(SignalSegment.LinePrototype, transform).GetComponent<SignalSegment>();
        seg.Initialize(this, transform.forward, SIGNAL_SPEED);

        signals.Add(seg);
        AudioPlayer.Instance.PlayTransmission();
    }

    public void StopTransmitting() {
        if(signals.Count > 0) {
            var lastSignal = signals[signals.Count - 1];
            if(lastSignal != null)
                lastSignal.StopEmitting();
            AudioPlayer.Instance.StopTransmission();
        }
    }

    void OnDrawGizmos() {

        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, Vector3.one);

        Gizmos.color = Color.white;
    }
}
