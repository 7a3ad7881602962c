using System;
using UnityEngine;

/// <summary>
/// Jitters the local position and rotation around a captured pose, restarting at random intervals.
/// </summary>
public class CartWobble : MonoBehaviour {

    Vector3 originPosition;
    Quaternion originRotation;

    public float shake_decay = 0.002f;
    public float shake_intensity = 0.01f;

    bool isShaking = false;
    float temp_shake_intensity = 0;
    float randomShakeTimer = 0;

    // Called on some random interval generated
    private void Shake() {
        // The current pose becomes the centre of the jitter. Each frame's offset is taken from it,
        // not added to the last frame.
        originPosition = transform.localPosition;
        originRotation = transform.localRotation;
        temp_shake_intensity = shake_intensity;
    }

    /// <summary>
    /// Gets a random interval for the shake to help add some variation.
    /// </summary>
    private void Timer() {
        // A new interval of 0.25 to 0.75 s is drawn each time. A shake starts only if none is
        // running.
        if ( randomShakeTimer <= 0 ) {
            randomShakeTimer = UnityEngine.Random.Range( 0.25f, 0.75f );

            if ( !isShaking ) {
                Shake();
            }
        } else {
            randomShakeTimer -= Time.deltaTime;
        }
    }

    void Update() { 
        // Call our timer 
        Timer();

        // Shake
        if ( temp_shake_intensity > 0 ) {
            isShaking = true;
           
            // Sets our position and adds a random inside offset unit sphere.
            transform.localPosition = originPosition + UnityEngine.Random.insideUnitSphere * temp_shake_intensity;
           
            // Creates a new rotation independant of main body and adds some rotation
            transform.localRotation = new Quaternion(
                   originRotation.x + UnityEngine.Random.Range( -temp_shake_intensity, temp_shake_intensity ) * .2f,
                   originRotation.y + UnityEngine.Random.Range( -temp_shake_intensity, temp_shake_intensity ) * .2f,
                   originRotation.z + UnityEngine.Random.Range( -temp_shake_intensity, temp_shake_intensity ) * .2f,
                    originRotation.w + UnityEngine.Random.Range( -temp_shake_intensity, temp_shake_intensity ) * .2f);

            // Decay is per frame, not per second. Example: 0.01 intensity with 0.002 decay lasts
            // about five frames.
            temp_shake_intensity -= shake_decay;
        } else {
            isShaking = false;
        }
    }
}
