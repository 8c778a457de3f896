using UnityEngine;

public class CharacterParams : MonoBehaviour
{
    public bool isDeath;

    /// <summary>
    /// Brings the fighter back for a new round: alive, and easing back to its pose.
    /// </summary>
    public void Reset()
    {
        isDeath = false;
        GetComponent<CharacterParts>().Reset();
    }
}
