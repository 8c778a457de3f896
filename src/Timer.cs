using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down on its Text, one number a second, then clears it.
/// </summary>
public class Timer : MonoBehaviour
{
    public void Play(int seconds)
    {
        StopAllCoroutines();
        StartCoroutine(ICountDown(seconds));
    }

    private IEnumerator ICountDown(int seconds)
    {
        var text = GetComponent<Text>();
        for (int i = seconds; i > 0; i--)
        {
            text.text = i + string.Empty;
            yield return new WaitForSeconds(1f);
        }
        text.text = string.Empty;
    }
}
