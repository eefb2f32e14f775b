/*
 * Manages a buildable scene object. While unplaced, it follows the snapped floor-grid cell under
 * the mouse, is drawn half transparent and carries a placement particle effect whose color shows
 * whether the spot is allowed. Place fixes the object, restores full opacity, removes the effect
 * and clears the UI selection. While the object is selected, horizontal input turns it about the
 * vertical axis. Awake builds a pool of audio sources before Start runs, and each sound takes a
 * free voice from that pool so that short clips can overlap.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentObject : MonoBehaviour {
    /// <summary>
    /// Index into AudioVoices of the voice last chosen; UpdateCurrentVoice moves it forward and
    /// wraps it around the pool.
    /// </summary>
    private int currentVoice = 0;

    private GameObject PlacementEffect;

    /// <summary>
    /// Read in Awake to size the pool and again in UpdateCurrentVoice as the pool length, so it has
    /// to keep the value it had when Awake ran.
    /// </summary>
    public int NumAudioVoices = 5;
    public bool isPlaced = false;
    public bool isMoveable = false;
    private List<AudioSource> AudioVoices = new List<AudioSource>();

    public string SelectedAudioClipName = "ObjectSelect";
    public string PlacedAudioClipName = "ObjectPlace";
    public string RotatedAudioClipName = "ObjectRotate";
    public string DeletedAudioClipName = string.Empty;
    public string prefabName = string.Empty;

    public float RotationIncrement = 45.0f;

    public bool canBeSelected = true;
    public bool isRotatable = true;
    public bool canBePlaced = true;

    /// <summary>
    /// Written only in UpdateIsPlaceable from the effect's controller; Place does nothing while
    /// this is false.
    /// </summary>
    bool isPlaceable = true;

    private void OnDestroy()
    {
        if(PlacementEffect != null)
            Destroy(PlacementEffect);
    }

    void Start ()
    {
        // Alpha follows the isPlaced value set on the prefab, so an already placed object starts
        // opaque and gets no effect.
        UpdateAlpha();
        if (!isPlaced)
            SpawnPlacementEffect();
    }

    void Awake ()
    {
        for (int i = 0; i < NumAudioVoices; i++)
        {
            var audio = gameObject.AddComponent<AudioSource>();
            audio.playOnAwake = false;
            audio.volume = 0.6f;
            AudioVoices.Add(audio);
        }
    }

    /// <summary>
    /// The effect is created at most once; its controller receives this object as objectToPlace.
    /// </summary>
    public void SpawnPlacementEffect()
    {
        if (PlacementEffect == null)
        {
            PlacementEffect = Instantiate(Resources.Load("Prefabs/PlacementEffect")) as GameObject;
            var placementController = PlacementEffect.GetComponent<PlacementController>();
            if (placementController != null)
                placementController.objectToPlace = this;
        }
    }

    /// <summary>
    /// Asks the effect's controller whether the current spot is allowed, then tints new particles
    /// red when it is not and blue when it is.
    /// </summary>
    public void UpdateIsPlaceable()
    {
        var placementController = PlacementEffect.GetComponent<PlacementController>();
        if (placementController != null)
            isPlaceable = placementController.isPlaceable();

        if (PlacementEffect != null)
        {
            var particles = PlacementEffect.GetComponent<ParticleSystem>();
            var mainModule = particles.main;
            
            if (!isPlaceable)
                mainModule.startColor = Color.red;
            else
                mainModule.startColor = new Color(0.2f, 0.3f, 1, 1);
        }
    }
	
	void Update ()
    {
        if (!isPlaced)
        {
            Vector3 closestPosition = Vector3.zero;
            // When the cursor is off the floor grid the object stays at its last snapped cell.
            if(MouseHandler.GetClosestGridPositionToMouseCursor(out closestPosition))
            {
                this.transform.position = closestPosition;
            }
        }

        if (PlacementEffect != null)
        {
            PlacementEffect.transform.position = this.transform.position;
        }

        // GetButtonDown is true only on the frame of the press, so each press turns one
        // RotationIncrement step: a positive axis turns +45 degrees about Y, anything else turns
        // -45.
        if (UIHandler.Instance.SelectedObject == this.gameObject && Input.GetButtonDown("Horizontal") && isRotatable)
        {
            if (Input.GetAxisRaw("Horizontal") > 0)
            {
                this.transform.Rotate(new Vector3(0, RotationIncrement, 0));
            }
            else
            {
                this.transform.Rotate(new Vector3(0, -RotationIncrement, 0));
            }
            PlayRotatedSound();
        }
	}

    public void Place()
    {
        if (isPlaceable)
        {
            // An object that is already placed and not moveable skips the snap and sound, but it
            // still gets the alpha update, loses its effect and is deselected.
            if (!isPlaced || isMoveable)
            {
                Vector3 closestPosition = Vector3.zero;
                if (MouseHandler.GetClosestGridPositionToMouseCursor(out closestPosition))
                {
                    this.transform.position = closestPosition;
                }
                isPlaced = true;
                PlayPlacedSound();
            }

            UpdateAlpha();

            if (PlacementEffect != null)
            {
                Destroy(PlacementEffect);
            }

            UIHandler.Instance.SelectedObject = null;
        }
    }

    public void UpdateAlpha()
    {
        var renderer = GetComponent<Renderer>();
        if(renderer != null)
        {
            var color = renderer.material.color;
            // Unplaced objects show at alpha 0.5, placed ones at 1.
            color.a = isPlaced ? 1 : 0.5f;
            renderer.material.color = color;
        }
    }

    public void UpdateCurrentVoice()
    {
        // Scans at most one full lap for an idle voice. For example, with 5 voices, currentVoice 2
        // and voices 2 and 3 playing, the scan stops at 4. If every voice is busy, five steps
        // bring it back to 2, which is then cut in on.
        for (int i = 0; i < NumAudioVoices; i++)
        {
            if (!AudioVoices[currentVoice].isPlaying)
            {
                break;
            }

            currentVoice = (currentVoice + 1) % NumAudioVoices;
        }
    }

    public void PlaySelectedSound()
    {
        UpdateCurrentVoice();
        // The clip is loaded from Resources/Sounds by name on each call, and the same pattern
        // serves all four sounds.
        var clip = Resources.Load("Sounds/" + SelectedAudioClipName) as AudioClip;
        AudioVoices[currentVoice].PlayOneShot(clip);
    }

    public void PlayPlacedSound()
    {
        UpdateCurrentVoice();
        var clip = Resources.Load("Sounds/" + PlacedAudioClipName) as AudioClip;
        AudioVoices[currentVoice].PlayOneShot(clip);
    }

    public void PlayRotatedSound()
    {
        UpdateCurrentVoice();
        var clip = Resources.Load("Sounds/" + RotatedAudioClipName) as AudioClip;
        AudioVoices[currentVoice].PlayOneShot(clip);
    }

    public void PlayDeletedSound()
    {
        UpdateCurrentVoice();
        var clip = Resources.Load("Sounds/" + DeletedAudioClipName) as AudioClip;
        AudioVoices[currentVoice].PlayOneShot(clip);
    }
}
