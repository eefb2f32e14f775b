/*
 * Animates a transform from one shared timer. Rotation either steps back and forth by fixed
 * amounts or swings along a sine around the start angles, and position always swings along a sine
 * around the start point. Update writes both absolutely each frame, so any other motion of the
 * transform is replaced, and disabling the component freezes it where it is.
 */
using UnityEngine;

public class TransformAnimator : MonoBehaviour {

    Vector3 StartEulerAngles;
    Vector3 EulerRotationValues;
    public Vector3 RotationAnimationSpeeds;
    public Vector3 RotationAnimationAmounts;

    float currentStepTime;
    public Vector3 DiscreteRotationStepAmounts = Vector3.zero;
    public float StepTime = 1;
    float direction = 1.0f;
    public int NumberOfStepsEachDirection = 1;
    float currentNumSteps;
    public bool DiscreteRotation;
    Vector3 StartPosition;
    Vector3 TranslationValues;
    public Vector3 TranslationAnimationSpeeds;
    public Vector3 TranslationAnimationAmounts;

    public float MovementSpeed = 1f;

    void Start() {
        StartEulerAngles = transform.eulerAngles;
        EulerRotationValues = StartEulerAngles;
        StartPosition = transform.position;
        TranslationValues = StartPosition;
    }

	void Update () {
        currentStepTime += Time.deltaTime;
        if (DiscreteRotation) {
            if (currentStepTime >= StepTime) {
                // Resetting the timer also restarts the translation sine, so in discrete mode the
                // position pattern repeats every StepTime.
                currentStepTime = 0;
                transform.Rotate(DiscreteRotationStepAmounts * direction);
                currentNumSteps++;
                // With steps of (0,90,0) and two steps each way, rotation goes +90, +90, then -90,
                // -90, and so on.
                if (currentNumSteps >= NumberOfStepsEachDirection) {
                    direction *= -1.0f;
                    currentNumSteps = 0;
                }
            }
        }
        else {
            // The offset on each axis is amount times sin(time times speed): amount 30 and speed 2
            // swing between -30 and +30 degrees every pi seconds.
            EulerRotationValues = StartEulerAngles + new Vector3(Mathf.Sin(currentStepTime * RotationAnimationSpeeds.x) * RotationAnimationAmounts.x, 
                Mathf.Sin(currentStepTime * RotationAnimationSpeeds.y) * RotationAnimationAmounts.y, 
                Mathf.Sin(currentStepTime * RotationAnimationSpeeds.z) * RotationAnimationAmounts.z);

            transform.rotation = Quaternion.Euler(EulerRotationValues);
        }

        TranslationValues = StartPosition + new Vector3(Mathf.Sin(currentStepTime * TranslationAnimationSpeeds.x) * TranslationAnimationAmounts.x,
            Mathf.Sin(currentStepTime * TranslationAnimationSpeeds.y) * TranslationAnimationAmounts.y,
            Mathf.Sin(currentStepTime * TranslationAnimationSpeeds.z) * TranslationAnimationAmounts.z);
        transform.position = TranslationValues;     

    }

  
}
