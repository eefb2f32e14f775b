/*
 * Tail marker of a signal segment, found among its parents at Awake. Touching a reflector removes
 * the segment from that reflector's list, and Goal uses it to drop the segment.
 */
using System;
using UnityEngine;

public class SignalEnd : MonoBehaviour
{
    public SignalEnd()
    {

    }

    public SignalSegment Signal { get; private set; }

    public void Awake()
    {
        Signal = GetComponentInParent<SignalSegment>();
        if (Signal == null)
        {
            throw new Exception("Signal head does not have a signal segment");
        }
    }

    public void OnCollisionEnter(Collision other)     {
        var reflector = other.collider.GetComponent<SignalReflector>();
        if (reflector != null)
        {
            reflector.RemoveSegment(Signal);
        }
    }
}
