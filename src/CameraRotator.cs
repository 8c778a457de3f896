using UnityEngine;

public class CameraRotator : MonoBehaviour
{
    public int currentAngle;
    [SerializeField]
    private float rotationSpeed;
    public Vector3[] rotationAngles = new Vector3[] { Vector3.zero };

    void LateUpdate()
    {
        // Scaled by the frame time, so the turn rate doesn't depend on the frame rate.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rotationAngles[currentAngle]), Time.deltaTime * rotationSpeed);
    }
}
