/*
 * Holds a fighter's nickname; the scene finds fighters by it.
 */
using UnityEngine;

public class Nickname : MonoBehaviour
{
    public string nickName;
}
