/*
 * Keeps the last woken instance statically, and Show copies GameController's winName into its
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinText : MonoBehaviour
{
    public static WinText instance;

    private void Awake()
    {
        instance = this;
    }

    public void Show()
    {
        GetComponent<Text>().text = GameController.instance.winName;
    }
}
