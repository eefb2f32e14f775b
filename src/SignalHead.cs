/*
 * Leading edge of a signal segment; on hitting a reflector it bends the segment, registers it
 * there and plays the deflect sound.
 */
using System;
using UnityEngine;

public class SignalHead : MonoBehaviour
{

    public SignalHead()
    {

    }

    public SignalSegment Signal { get; private set; }

    public void Awake()
    {
        Signal = GetComponentInParent<SignalSegment>();
        if(Signal == null)
        {
            throw new Exception("Signal head does not have a signal segment");
        }
    }

	public void OnCollisionEnter(Collision other)
	{
		var reflector = other.collider.GetComponent<SignalReflector>();
        if(reflector != null)
        {
            // Reflects about the reflector's forward axis: a heading of (1,0,0) against a forward
            // of (-1,0,0) becomes (-1,0,0).
            Signal.AddReflector(Signal.HeadPosition, Vector3.Reflect(Signal.HeadDirection, reflector.Direction));
            reflector.AddSegment(Signal);
            AudioPlayer.Instance.PlaySignalDeflect();
        }
	}
}
