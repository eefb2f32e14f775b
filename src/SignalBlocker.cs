/*
 * Trigger that blocks a signal segment while the segment's head is inside and unblocks it when the
 * head leaves, passing itself to Block and Unblock.
 */
using UnityEngine;

public class SignalBlocker : MonoBehaviour {

	public SignalBlocker()
	{

	}

    public void OnTriggerEnter(Collider other)
    {
        var signalHead = other.GetComponent<SignalHead>();
        if(signalHead != null)
        {
            signalHead.Signal.Block(this);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        var signalHead = other.GetComponent<SignalHead>();
        if (signalHead != null)
        {
            signalHead.Signal.Unblock(this);
        }
    }
}
