/*
 * Holds one flag telling whether a fighter is AI: in the scene, all but the first.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    public bool isAI;
}
