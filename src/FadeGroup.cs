using UnityEngine;

/// <summary>
/// Moves the alpha of the CanvasGroup on its object by a step each frame, not each second, so a
/// fade still runs while time is slowed to a stop. A new call replaces one under way.
/// </summary>
public class FadeGroup : MonoBehaviour
{
    private float step;

    public void Fade(float step)
    {
        this.step = -step;
    }

    public void UnFade(float step)
    {
        this.step = step;
    }

    public void Update()
    {
        if (step == 0f)
        {
            return;
        }
        var group = GetComponent<CanvasGroup>();
        group.alpha = Mathf.Clamp01(group.alpha + step);
        if (group.alpha <= 0f)
        {
            // Faded out: the group is hidden until it is shown and unfaded again.
            step = 0f;
            gameObject.SetActive(false);
        }
        else if (group.alpha >= 1f)
        {
            step = 0f;
        }
    }
}
