/*
 * Moves an object along one local axis according to how fast a tracked rigidbody moves.
 * FixedUpdate maps the speed to a target coordinate, and UpdatePosition stores it in
 * manipulationVector. LateUpdate then eases the local position toward that target each frame.
 */
using UnityEngine;

public class TranslateFromVelocity : MonoBehaviour {

    public LocalSpin.Axis axis = LocalSpin.Axis.Vertical;
    private Vector3 translationAxis;
    public float minPosition;
    public float maxPosition;
    public float minVelocity;
    public float maxVelocity;
    public Rigidbody rigidbodyToTrack;
    public float velocityTracked;
    private Vector3 manipulationVector;
    public float softFactor;

	void FixedUpdate () {
		if(rigidbodyToTrack != null) {
            // sqrMagnitude is the speed squared, so minVelocity and maxVelocity are compared
            // against squared speed. With min 0, max 100 and positions 0 to 1, a speed of 5 gives
            // 25 and a target of 0.25.
            velocityTracked = rigidbodyToTrack.velocity.sqrMagnitude;
            if (velocityTracked < minVelocity) {
                UpdatePosition(0f);
            } else if (velocityTracked > maxVelocity) {
                UpdatePosition(maxPosition);
            } else {
                UpdatePosition(((velocityTracked - minVelocity) / (maxVelocity - minVelocity)) * (maxPosition - minPosition) + minPosition);
            }
        }
	}

    #region UPDATERS
    public void UpdatePosition(float newValue) {
        // Only the chosen axis is overwritten. The other two keep their current local values.
        manipulationVector = transform.localPosition;
        if (axis == LocalSpin.Axis.Front) {
            manipulationVector.z = newValue;
        } else if (axis == LocalSpin.Axis.Horizontal) {
            manipulationVector.x = newValue;
        } else if (axis == LocalSpin.Axis.Vertical) {
            manipulationVector.y = newValue;

        }
    }

    public void LateUpdate() {
        // softFactor sets the easing rate, and larger values reach the target sooner.
        transform.localPosition = Vector3.Lerp(transform.localPosition, manipulationVector, Time.deltaTime * softFactor);
    }

    #endregion
}
