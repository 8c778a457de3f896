using UnityEngine;

/// <summary>
/// Switches the simulation of the fighter's ragdoll parts on and off.
/// </summary>
public class PhysicsController : MonoBehaviour
{
    public void EnablePhysics()
    {
        SetSimulated(true);
    }

    public void DisablePhysics()
    {
        SetSimulated(false);
    }

    private void SetSimulated(bool simulated)
    {
        foreach (var body in GetComponentsInChildren<Rigidbody2D>())
        {
            body.simulated = simulated;
        }
    }

    public void Move(Vector3 offset)
    {
        transform.position += offset;
    }
}
