/*
 * Surface whose forward axis is the reflection normal. While any live segment is registered, its
 * TransformAnimator is paused. Update re-enables the animator once the list is empty or holds only
 * destroyed segments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SignalReflector : MonoBehaviour
{
    public SignalReflector()
    {

    }

    public Vector3 Direction
    {
        get
        {
            return transform.forward;
        }
    }

    private List<SignalSegment> segments = new List<SignalSegment>();

    public void AddSegment(SignalSegment seg) {
        segments.Add(seg);
        var anim = GetComponent<TransformAnimator>();
        if(anim != null) {
            anim.enabled = false;
        }
    }

    public void Update() {
        var anim = GetComponent<TransformAnimator>();
        if(anim != null) {
            // Destroyed segments compare equal to null, so motion resumes even without a call to
            // RemoveSegment.
            if(segments.Count == 0 || segments.TrueForAll(x => x == null)) {
                anim.enabled = true;
            }
        }
    }

    public void RemoveSegment(SignalSegment seg) {
        if(segments.Contains(seg)) {
            segments.Remove(seg);
        }
    }

}
