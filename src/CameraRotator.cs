using UnityEngine;

public class CameraRotator : MonoBehaviour
{
    public int currentAngle;
    [SerializeField]
    private float rotationSpeed;
    public Vector3[] rotationAngles = new Vector3[] { Vector3.zero };

    void LateUpdate()
    {
        // Uses the fixed step length rather than the frame time, so the turn rate is tied to the
        // physics step, not the frame rate.
        base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.Euler(rotationAngles[currentAngle]), Time.fixedDeltaTime * rotationSpeed);
    }
}
