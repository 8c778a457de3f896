using UnityEngine;

/// <summary>
/// Shows the next of its levels in turn and hides the others.
/// </summary>
public class LevelChanger : MonoBehaviour
{
    [SerializeField]
    private GameObject[] levels;
    private int currentLevel;

    public void ChangeLevel()
    {
        currentLevel = (currentLevel + 1) % levels.Length;
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].SetActive(i == currentLevel);
        }
    }
}
