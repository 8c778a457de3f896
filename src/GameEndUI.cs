using UnityEngine;

/// <summary>
/// The end-of-round panel.
/// </summary>
public class GameEndUI : MonoBehaviour
{
    public void ShowPanel()
    {
        GetComponent<FadeGroup>().UnFade(0.1f);
    }
}
