/*
 * Runs a round-based match of four characters, the player among them, and exposes itself through a
 * static instance. Awake gathers each character's CharacterParams and parks the characters before
 * showing the main menu. StartGame runs a coroutine that changes the level, resets the characters
 * and hands control back after two seconds. Update then counts down a 30-second round and ends it
 * when time runs out or three characters are dead. EndLevel stores stats in PlayerPrefs, reports
 * achievements, slows time to a stop and shows the end panel, while currentState decides which of
 * these steps may run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Update counts the round only in InGame, and StartGame runs only from EndLevel or Starting.
    /// </summary>
    public enum GameState
    {
        Paused,
        InGame,
        EndLevel,
        LevelChanging,
        Starting,

        Ended
    }

    public GameObject player;
    public static GameController instance;
    [SerializeField]
    private LevelChanger levelChanger;
    [SerializeField]
    private Timer timer;

    [SerializeField]
    private FadeGroup GameUI;
    [SerializeField]
    private GameObject pauseButton;
    [SerializeField]
    private Text gameTimer;
    [SerializeField]
    private Text roundsText;
    [SerializeField]
    private Text killsText;
    [SerializeField]
    private GameObject pausePanel;
    public GameEndUI gameEndUI;
    public GameState currentState = GameState.Starting;
    public Stick androidJoystick;
    public Stick androidJoystickAim;
    public List<GameObject> characters = new List<GameObject>();
    private List<CharacterParams> charParams = new List<CharacterParams>();
    private int playedLevels = 0;
    [HideInInspector]
    public float gameTime = 0f;
    [HideInInspector]
    public CharacterParams lastAlived;
    [HideInInspector]
    public string winName;
    public void Awake()
    {
        instance = this;
        //Connect to social platform auth
        Social.localUser.Authenticate(delegate (bool success)
        {
            Debug.Log("Auth complete");
        });
        PostEffects.instance.RequestBanner(false);
        PostEffects.instance.RequestAD(false);
        // Exceptions are swallowed, so fewer than four characters leaves charParams short, but
        // later loops read indexes 0 to 3 and need all four entries.
        try
        {
            for (int i = 0; i < 4; i++)
            {
                var charParam = characters[i].GetComponent<CharacterParams>();
                charParams.Add(charParam);
            }
        }
        catch (System.Exception) { }
        for (int i = 0; i < 4; i++)
        {
            var charPhysics = characters[i].GetComponent<PhysicsController>();
            charPhysics.DisablePhysics();
            charPhysics.Move(Vector3.up * 30f);
        }
        player.transform.position = new Vector3(0, 30, 0);
        player.GetComponent<PhysicsController>().EnablePhysics();
        this.MainMenu();
    }
    public void StopGame()
    {
        PostEffects.instance.HideBanner();
        // Returning to Starting lets StartGame run again; timeScale goes back to 1 in case the
        // game was paused.
        currentState = GameState.Starting;
        Time.timeScale = 1f;
        pausePanel.SetActive(false);
        GameUI.Fade(0.02f);
        pauseButton.SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            var charParam = charParams[i];
            charParam.Reset();
        }
    }
    public void MainMenu()
    {
        player.transform.position = new Vector3(0, 30, 0);
        player.GetComponent<CharacterParts>().StopReset();
        player.GetComponent<PhysicsController>().EnablePhysics();
        // GetInt returns 0 for a key never written, so a fresh install shows 0 for both.
        roundsText.text = PlayerPrefs.GetInt("Rounds") + string.Empty;
        killsText.text = PlayerPrefs.GetInt("Kills") + string.Empty;
        roundsText.gameObject.SetActive(true);
        killsText.gameObject.SetActive(true);
        PostEffects.instance.HideBanner();
    }
    public void Update()
    {
        if (this.currentState == GameState.InGame)
        {
            this.gameTime += Time.deltaTime;
            // Counts down from 30: with gameTime 12.4, 30 - 12.4 = 17.6, which truncates to 17 and
            // shows 0:17.
            gameTimer.text = string.Format("{0}:{1:00}", (int)(30 - gameTime) / 60, (int)(30 - gameTime) % 60);
            if (this.gameTime >= 30)
            {
                this.EndLevel();
            }
            int deathCount = 0;
            for (int i = 0; i < 4; i++)
            {
                var charParam = charParams[i];
                if (charParam.isDeath)
                {
                    deathCount++;
                }
                else
                {
                    this.lastAlived = charParam;
                }
            }
            // Three of the four dead leaves at most one alive, which ends the round.
            if (deathCount >= 3)
            {
                this.EndLevel();
            }
        }
        else
        {
            gameTimer.text = string.Empty;
        }
    }

    public void StartGame()
    {
        // Refuses while a level is changing, a round is running or the game is paused, so a second
        // call cannot run IStartGame twice.
        if (this.currentState == GameState.EndLevel || this.currentState == GameState.Starting)
        {
            StartCoroutine(IStartGame());
        }
    }

    private IEnumerator IStartGame()
    {
        roundsText.gameObject.SetActive(false);
        killsText.gameObject.SetActive(false);
        this.gameTime = 0f;
        currentState = GameState.LevelChanging;
        levelChanger.ChangeLevel();
        for (int i = 0; i < 4; i++)
        {
            var charParam = charParams[i];
            charParam.Reset();
        }
        // WaitForSeconds uses scaled time, so this relies on timeScale being 1, which StopGame and
        // IEndLevel restore.
        yield return new WaitForSeconds(1f);
        timer.Play(3);
        // The round clock in Update starts here, one second before the characters get their
        // physics back below.
        currentState = GameState.InGame;
        yield return new WaitForSeconds(1f);
        GameUI.gameObject.SetActive(true);
        pauseButton.SetActive(true);
        gameTimer.gameObject.SetActive(true);
        GameUI.UnFade(0.1f);
        for (int i = 0; i < 4; i++)
        {
            characters[i].gameObject.SetActive(true);
            var charPhysics = characters[i].GetComponent<PhysicsController>();
            charPhysics.EnablePhysics();
            // Ends any pose easing started by CharacterParts.Reset, leaving the limbs to physics.
            characters[i].GetComponent<CharacterParts>().StopReset();
        }
        PostEffects.instance.ShowBanner();
    }

    public void EndLevel()
    {
        // Stopping all coroutines first cuts off a pending IStartGame or an earlier IEndLevel, so
        // only this ending sequence runs.
        StopAllCoroutines();
        StartCoroutine(IEndLevel());
    }

    private IEnumerator IEndLevel()
    {
        var playerParams = player.GetComponent<CharacterParams>();
        // If the player died, the winner is lastAlived, the survivor Update last saw; otherwise
        // the player wins.
        if(playerParams.isDeath)
        {
            this.winName = lastAlived.GetComponent<Nickname>().nickName;
        } else
        {
            this.winName = player.GetComponent<Nickname>().nickName;
        }
        PlayerPrefs.SetInt("Rounds", PlayerPrefs.GetInt("Rounds") + 1);
        var rounds = PlayerPrefs.GetInt("Rounds");
        // Each threshold is reported again on every later round, not only the first time it is
        // reached.
        if (rounds >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_ROUNDS_10", 100.0f, delegate (bool success)
            {
            });
        }
        if (rounds >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_ROUNDS_50_A", 100.0f, delegate (bool success)
            {
            });
            Social.ReportProgress("ACHIEVEMENT_ID_ROUNDS_50_B", 100.0f, delegate (bool success)
            {
            });
        }
        if (rounds >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_ROUNDS_100", 100.0f, delegate (bool success)
            {
            });
        }
        int adCount = PlayerPrefs.GetInt("AD");
        // The stored counter goes 0, 1, 2, 3 across rounds; the round that finds 3 shows an ad and
        // sets it back to 0, so an ad appears every fourth round.
        if (adCount >= 3)
        {
            PlayerPrefs.SetInt("AD", 0);
            PostEffects.instance.ShowAD();
            PostEffects.instance.RequestAD(false);
        }
        else
        {
            adCount++;
            PlayerPrefs.SetInt("AD", adCount);
        }
        // Everything above runs in the same frame as EndLevel, so the state changes before the
        // next Update and the round clock stops.
        currentState = GameState.EndLevel;
        GameUI.Fade(0.1f);
        WinText.instance.Show();
        // Lowers timeScale by 0.02 each frame, about 50 frames from 1 toward 0; yield return null
        // waits one frame whatever the scale.
        for (float i = 1.0f; i > 0f; i -= 0.02f)
        {
            Time.timeScale = i;
            yield return null;
        }
        // Realtime waits are needed here because scaled time has almost stopped.
        yield return new WaitForSecondsRealtime(1f);
        for (int i = 0; i < 4; i++)
        {
            var charPhysics = characters[i].GetComponent<PhysicsController>();
            charPhysics.DisablePhysics();
        }
        // Time is fully frozen while the end panel appears, then set back to 1 at the end so later
        // scaled waits can run.
        Time.timeScale = 0f;
        yield return new WaitForSecondsRealtime(0.3f);
        gameEndUI.gameObject.SetActive(true);
        gameEndUI.ShowPanel();
        int kills = PlayerPrefs.GetInt("Kills");
        if (kills >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_KILLS_10", 100.0f, delegate (bool success)
            {
            });
        }
        if (kills >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_KILLS_50", 100.0f, delegate (bool success)
            {
            });
        }
        if (kills >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_KILLS_100", 100.0f, delegate (bool success)
            {
            });
        }
        // Submits the stored lifetime kill total, not this round's kills.
        Social.ReportScore(PlayerPrefs.GetInt("Kills"), "LEADERBOARD_ID_KILLS" ,delegate(bool success)
        {

        });
        Social.ReportProgress("ACHIEVEMENT_ID_FIRST_ROUND", 100.0f, delegate(bool success)
            {
            });
        Time.timeScale = 1f;

    }
    public void Pause()
    {
        currentState = GameState.Paused;
        // With timeScale 0, deltaTime is 0, so the round clock holds; UnPause always returns to
        // InGame whatever state came before.
        Time.timeScale = 0f;
        pausePanel.SetActive(true);
    }
    public void UnPause()
    {
        currentState = GameState.InGame;
        Time.timeScale = 1f;
        pausePanel.SetActive(false);
    }
}
