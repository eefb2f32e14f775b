/*
 * Relays a receiver's collected time. Once the receiver has any timeReceived, it waits interval
 * seconds, then has its transmitter emit for up to emitTime seconds while draining timeReceived at
 * one unit per second. It repeats this while enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PackageTransceiver : MonoBehaviour {
    public Goal receiver;
    public Transmitter transmitter;
    public float emitTime = 0.3f;
    public float interval = 1f;

    private Coroutine waiting;

    public void OnEnable() {
        // Disabling does not stop the loop, so one left from before is stopped and never runs
        // beside the new one.
        if (waiting != null)
            StopCoroutine(waiting);
        waiting = StartCoroutine(WaitForInterval());
    }

    private IEnumerator WaitForInterval() {
        while (enabled)
        {
            while (receiver.timeReceived == 0)
            {
                yield return null;
            }

            yield return new WaitForSeconds(interval);
            yield return StartCoroutine(EmitForTime());

        }
    } 

    private IEnumerator EmitForTime() {
        var timeToEmit = receiver.timeReceived;
        var timer = 0f;
        if (timeToEmit > 0f) {
            transmitter.StartTransmitting();
            // Stops early once drained: with timeReceived 0.1 and emitTime 0.3, emission stops
            // after about 0.1 seconds.
            while (receiver.timeReceived > 0f && timer < emitTime) {
                receiver.timeReceived -= Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
            transmitter.StopTransmitting();
        }
    }
}
