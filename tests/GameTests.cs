/*
 * Checks the game's rules end to end by loading the scene and driving it through GameController
 * calls, killed fighters and elapsed time. xUnit builds a fresh GameTests for each test, so each
 * test starts from its own Scene.Load, which resets the static engine state. Tests run one at a
 * time because that state is shared. Helpers start and play rounds by waiting real seconds at 60
 * frames a second. Assertions read texts, panels, PlayerPrefs, Social reports, ad counters and
 * body velocities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using State = GameController.GameState;

// The engine's stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private readonly Scene scene = Scene.Load();

    private static bool Simulated(GameObject fighter) => fighter.GetComponentsInChildren<Rigidbody2D>().All(body => body.simulated);
    private CharacterParts Parts(string name) => scene.Fighter(name).GetComponent<CharacterParts>();
    private CharacterWeapons Weapons(string name) => scene.Fighter(name).GetComponent<CharacterWeapons>();

    private void Kill(params string[] names)
    {
        foreach (var name in names)
        {
            scene.Fighter(name).GetComponent<CharacterParams>().isDeath = true;
        }
    }

    /// <summary>
    /// The default of 3 s is past the 2.5 s mark, by which the start test finds the game UI shown
    /// and all ragdolls simulated.
    /// </summary>
    private void StartRound(float seconds = 3f)
    {
        scene.game.StartGame();
        scene.Wait(seconds);
    }

    /// <summary>
    /// Kills the three AI fighters so that the living Player wins, then waits 3 s. That is long
    /// enough for the slowdown to end and the end panel to reach full alpha, as the end-of-round
    /// test checks.
    /// </summary>
    private void PlayRound()
    {
        StartRound();
        Kill("Red", "Green", "Blue");
        scene.Wait(3f);
    }

    [Fact]
    public void LaunchSignsInRequestsAdsParksFightersAndShowsStoredCounts()
    {
        // Loading alone is expected to sign in and load both kinds of ad without showing the
        // banner.
        Assert.True(Social.localUser.authenticated && scene.ads.bannerLoaded && scene.ads.adLoaded && !scene.ads.bannerShown);
        Assert.Equal(new Vector3(0, 30, 0), scene.fighters[0].transform.position);
        Assert.Equal(new Vector3(-2, 30, 0), scene.fighters[1].transform.position);
        Assert.True(Simulated(scene.fighters[0]) && !Simulated(scene.fighters[1]));
        Assert.Equal("0", scene.roundsText.text);
        // Stored counts are read by MainMenu, so setting PlayerPrefs after load changes the labels
        // only once MainMenu runs.
        PlayerPrefs.SetInt("Rounds", 7);
        PlayerPrefs.SetInt("Kills", 12);
        scene.game.MainMenu();
        Assert.Equal("7 12", scene.roundsText.text + " " + scene.killsText.text);
    }

    [Fact]
    public void PlayGamesIsInitialisedWithDebugLogAndActivated()
    {
        // PlayGamesPlatform's static fields are not reset by Scene.Load. They are cleared first so
        // that the assertion shows the second load set them.
        PlayGamesPlatform.active = PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.configuration = null;
        Scene.Load();
        Assert.True(PlayGamesPlatform.configuration != null && PlayGamesPlatform.DebugLogEnabled && PlayGamesPlatform.active);
    }

    [Fact]
    public void StartGameChangesLevelRevivesCountsDownThenShowsTheGame()
    {
        Kill("Green");
        // With 0 seconds no frame runs, so these checks see only what StartGame does at once.
        StartRound(0f);
        Assert.Equal(State.LevelChanging, scene.game.currentState);
        Assert.False(scene.roundsText.gameObject.activeSelf || scene.killsText.gameObject.activeSelf || scene.levels[0].activeSelf);
        Assert.True(scene.levels[1].activeSelf && !scene.Fighter("Green").GetComponent<CharacterParams>().isDeath);
        // 1.5 s (90 frames) later the level change is over and the countdown shows 3.
        scene.Wait(1.5f);
        Assert.Equal(State.InGame, scene.game.currentState);
        Assert.Equal("3", scene.countdown.text);
        Assert.False(scene.gameUI.activeSelf || Simulated(scene.fighters[1]));
        scene.Wait(1f);
        Assert.Equal("2", scene.countdown.text);
        Assert.True(scene.gameUI.activeSelf && scene.pauseButton.activeSelf && scene.ads.bannerShown && scene.fighters.All(Simulated));
        Assert.InRange(scene.gameUI.GetComponent<CanvasGroup>().alpha, 0.1f, 1f);
        // The head is moved off its pose while the countdown runs, and the test expects it to be
        // left there, not eased back.
        Parts("Red").head.transform.localPosition = Vector3.zero;
        scene.Wait(2f);
        Assert.Equal(Vector3.zero, Parts("Red").head.transform.localPosition);
        Assert.Equal(string.Empty, scene.countdown.text);
    }

    [Fact]
    public void RoundEndsAtThirtySecondsOrTheThirdDeathAndTheLivingPlayerElseTheLastFighterWins()
    {
        // 13.5 s in, the timer reads 0:17. The round still runs 17 s later and is over 1 s after
        // that, with the living Player named winner.
        StartRound(13.5f);
        Assert.Equal("0:17", scene.gameTimer.text);
        scene.Wait(17f);
        Assert.Equal(State.InGame, scene.game.currentState);
        scene.Wait(1f);
        Assert.Equal(State.EndLevel, scene.game.currentState);
        Assert.Equal("Player", scene.winText.text);
        StartRound();
        // Two deaths of four do not end the round; the third does. With the Player dead, the last
        // fighter alive, Red, wins.
        Kill("Player", "Green");
        scene.Wait(0.1f);
        Assert.Equal(State.InGame, scene.game.currentState);
        Kill("Blue");
        scene.Wait(0.1f);
        Assert.Equal(State.EndLevel, scene.game.currentState);
        Assert.Equal("Red", scene.winText.text);
    }

    [Fact]
    public void EndOfRoundCountsReportsSlowsToAStopAndShowsTheEndPanel()
    {
        PlayerPrefs.SetInt("Rounds", 49);
        PlayerPrefs.SetInt("Kills", 50);
        StartRound();
        Kill("Red", "Green", "Blue");
        scene.Wait(0.2f);
        Assert.Equal("Player", scene.winText.text);
        Assert.Equal(50, PlayerPrefs.GetInt("Rounds"));
        // 0.2 s after the last death, time is slowed but neither stopped nor back to 1; 3 s later
        // it is 1 again.
        Assert.InRange(Time.timeScale, 0.01f, 0.99f);
        Assert.False(scene.endPanel.activeSelf);
        scene.Wait(3f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(scene.fighters.Any(Simulated) || scene.gameUI.activeSelf);
        Assert.Equal(1f, scene.endPanel.GetComponent<CanvasGroup>().alpha);
        // The reports are expected in exactly this order, because Social.reports keeps them in the
        // order they were made.
        Assert.Equal(new[] { "ACHIEVEMENT_ID_ROUNDS_10 100", "ACHIEVEMENT_ID_ROUNDS_50_A 100", "ACHIEVEMENT_ID_ROUNDS_50_B 100", "ACHIEVEMENT_ID_KILLS_10 100", "ACHIEVEMENT_ID_KILLS_50 100", "LEADERBOARD_ID_KILLS 50", "ACHIEVEMENT_ID_FIRST_ROUND 100" }, Social.reports);
    }

    [Fact]
    public void AchievementThresholds()
    {
        // Rounds goes 9 → 10 and passes only the 10-round threshold. Kills stays 9, so apart from
        // the first-round achievement only the leaderboard is reported.
        PlayerPrefs.SetInt("Rounds", 9);
        PlayerPrefs.SetInt("Kills", 9);
        PlayRound();
        Assert.Equal(new[] { "ACHIEVEMENT_ID_ROUNDS_10 100", "LEADERBOARD_ID_KILLS 9", "ACHIEVEMENT_ID_FIRST_ROUND 100" }, Social.reports);
        PlayerPrefs.SetInt("Rounds", 99);
        PlayerPrefs.SetInt("Kills", 100);
        PlayRound();
        // The total is 3 reports from the first round plus 9 from the second, where Rounds
        // reaching 100 and Kills at 100 pass several thresholds at once.
        Assert.Equal(12, Social.reports.Count);
        Assert.Subset(Social.reports.ToHashSet(), new[] { "ROUNDS_50_A", "ROUNDS_50_B", "ROUNDS_100", "KILLS_100" }.Select(id => "ACHIEVEMENT_ID_" + id + " 100").ToHashSet());
    }

    [Fact]
    public void FullScreenAdOnEveryFourthRoundEnd()
    {
        for (int round = 1; round <= 4; round++)
        {
            PlayRound();
            // round / 4 is integer division, so 0 ads are expected after rounds 1 to 3 and 1 after
            // round 4.
            Assert.Equal(round / 4, scene.ads.adsShown);
        }
        Assert.True(scene.ads.adLoaded);
    }

    [Fact]
    public void PauseStopsTimeAndStartIsRefusedWhilePausedOrInGame()
    {
        StartRound();
        scene.game.Pause();
        Assert.True(Time.timeScale == 0f && scene.pausePanel.activeSelf);
        // Time is stopped while paused, so the frames run here pass no game time and the state
        // stays Paused.
        StartRound(1f);
        Assert.Equal(State.Paused, scene.game.currentState);
        scene.game.UnPause();
        Assert.True(Time.timeScale == 1f && !scene.pausePanel.activeSelf);
        // A start while in game is refused; with 0 seconds no frame runs, so the state read is
        // straight after the call.
        StartRound(0f);
        Assert.Equal(State.InGame, scene.game.currentState);
    }

    [Fact]
    public void StopGameReturnsToStartingAndRevivesTheFighters()
    {
        StartRound();
        Kill("Red");
        scene.game.Pause();
        scene.game.StopGame();
        Assert.Equal(State.Starting, scene.game.currentState);
        Assert.True(Time.timeScale == 1f && !scene.Fighter("Red").GetComponent<CharacterParams>().isDeath);
        Assert.False(scene.pausePanel.activeSelf || scene.pauseButton.activeSelf || scene.ads.bannerShown);
        scene.Wait(1f);
        Assert.False(scene.gameUI.activeSelf);
    }

    [Fact]
    public void FighterTargetsTheClosestLivingOpponentsHeadAndDropsADeadOne()
    {
        // The Player stands at (0, 30) after load, so Green at (1, 30) is closer to it than Red at
        // (-2, 30).
        scene.Fighter("Green").transform.position = new Vector3(1, 30, 0);
        // One 0.02 s frame runs exactly one FixedUpdate, since 0 + 0.02 <= 0.02 + 1E-06.
        Engine.Frame(0.02f);
        Assert.Same(Parts("Green").head.transform, Weapons("Player").target);
        Kill("Green");
        Engine.Frame(0.02f);
        Assert.Same(Parts("Red").head.transform, Weapons("Player").target);
        Assert.Null(Weapons("Player").FindClosest(new List<GameObject>()));
        Kill("Player", "Blue");
        // With Player, Green and Blue dead and Red armed, no opponent is left, so the target stays
        // null.
        Weapons("Red").usedWeapon = true;
        Weapons("Red").target = null;
        Weapons("Red").FixedUpdate();
        Assert.Null(Weapons("Red").target);
    }

    [Fact]
    public void AIWithoutAWeaponGoesHalfTheTimeForTheClosestUnusedOne()
    {
        var weapons = Weapons("Red");
        scene.weapons[0].used = true;
        int forWeapon = 0;
        // Weapon 0 is used, so in each trial Red either heads for weapon 1 or targets the Player's
        // head. Accepting 60 to 140 of 200 allows for roughly a coin toss.
        for (int i = 0; i < 200; i++)
        {
            weapons.target = null;
            weapons.findWeapon = false;
            weapons.FixedUpdate();
            forWeapon += weapons.findWeapon ? 1 : 0;
            Assert.Same(weapons.findWeapon ? scene.weapons[1].transform : Parts("Player").head.transform, weapons.target);
        }
        Assert.InRange(forWeapon, 60, 140);
        // With both weapons used, every trial targets the Player's head.
        scene.weapons[1].used = true;
        for (int i = 0; i < 20; i++)
        {
            weapons.target = null;
            weapons.FixedUpdate();
            Assert.Same(Parts("Player").head.transform, weapons.target);
        }
    }

    [Fact]
    public void AIGivesUpAWeaponAfterThreeSeconds()
    {
        var weapons = Weapons("Red");
        weapons.target = scene.weapons[0].transform;
        weapons.findWeapon = true;
        scene.weapons.ForEach(weapon => weapon.used = true);
        // 2.9 s is 174 frames and Red is still after the weapon. The extra 0.2 s takes it to 3.1
        // s, past the 3 s limit.
        scene.Wait(2.9f);
        Assert.True(weapons.findWeapon);
        scene.Wait(0.2f);
        Assert.False(weapons.findWeapon || weapons.target == scene.weapons[0].transform);
    }

    [Fact]
    public void ArmedFighterPushesItsArmTowardTheTargetAndItsSpineAway()
    {
        // By 2.5 s every ragdoll is simulated, so the forces added by the weapons show up in
        // velocities.
        StartRound(2.5f);
        foreach (var name in new[] { "Player", "Red" })
        {
            Weapons(name).usedWeapon = true;
            Weapons(name).target = null;
        }
        scene.Wait(0.1f);
        // Red at x = -2 has the Player to its right, so its arm is pushed +x and its spine -x; the
        // Player at x = 0 mirrors that.
        Assert.True(Parts("Red").rightHandUpper.velocity.x > 0 && Parts("Red").spineUpper.velocity.x < 0);
        Assert.True(Parts("Player").rightHandUpper.velocity.x < 0 && Parts("Player").spineUpper.velocity.x > 0);
    }

    [Fact]
    public void PoseEasesBackTheShortWayUntilStopReset()
    {
        var parts = Parts("Player");
        var arm = parts.rightHandUpper.transform;
        var saved = arm.localPosition;
        // Index 5 is rightHandUpper in the scene's part order, and its z holds the 10° start angle
        // rather than a depth.
        Assert.Equal(new Vector3(arm.position.x, arm.position.y, 10).ToString(), parts.GetTransforms()[5].ToString());
        arm.localPosition = saved + new Vector3(2, 0, 0);
        // 350° is -10°. Easing the short way toward 10° climbs through 360 to 0, so after one
        // fixed step z reads 351 to 353 rather than dropping below 350.
        arm.localRotation = Quaternion.Euler(new Vector3(0, 0, 350));
        parts.Reset();
        Engine.Frame(0.02f);
        Assert.InRange(arm.localEulerAngles.z, 351f, 353f);
        scene.Wait(1f);
        Assert.InRange(arm.localEulerAngles.z, 9.5f, 10f);
        Assert.InRange(arm.localPosition.x - saved.x, 0f, 0.02f);
        // After StopReset the arm is set back by hand and must stay exactly there.
        parts.StopReset();
        arm.localPosition = saved;
        arm.localRotation = Quaternion.identity;
        scene.Wait(0.5f);
        Assert.True(arm.localPosition.Equals(saved) && arm.localEulerAngles.z == 0f);
    }

    [Fact]
    public void CameraEasesToItsTargetAndAShakeFadesBackToRest()
    {
        var camera = scene.gameCamera;
        var rest = camera.transform.position;
        // moveToPos makes the camera ease to movePos; clearing it makes the camera ease back to
        // where it rested.
        camera.movePos = new Vector3(5, 5, -10);
        camera.moveToPos = true;
        scene.Wait(2f);
        Assert.InRange(Vector3.Distance(camera.transform.position, camera.movePos), 0f, 0.01f);
        camera.moveToPos = false;
        scene.Wait(3f);
        Assert.InRange(Vector3.Distance(camera.transform.position, rest), 0f, 0.01f);
        // A shake moves the camera off rest for a moment and dies out within 4 s.
        camera.Shake();
        scene.Wait(0.1f);
        Assert.True(Vector3.Distance(camera.transform.position, rest) > 0.01f);
        scene.Wait(4f);
        Assert.InRange(Vector3.Distance(camera.transform.position, rest), 0f, 0.01f);
    }

    [Fact]
    public void CameraRotatorTurnsToTheChosenAngle()
    {
        // Index 1 selects the 10° tilt that the scene put in rotationAngles.
        scene.cameraRotator.currentAngle = 1;
        scene.Wait(3f);
        Assert.InRange(scene.cameraRotator.transform.rotation.eulerAngles.z, 9.99f, 10.01f);
    }

    [Fact]
    public void TargetGizmoIsABlueLineFromTheHeadToTheTarget()
    {
        Engine.Frame(0.02f);
        var output = new StringWriter();
        var console = Console.Out;
        // OnDrawGizmos prints through Debug.Log to Console, so the output is captured and Console
        // is put back before asserting.
        Console.SetOut(output);
        Weapons("Player").OnDrawGizmos();
        Console.SetOut(console);
        Assert.Equal($"Gizmos.DrawLine {(Vector3)Parts("Player").head.position} -> {Weapons("Player").target.position} {Color.blue}", output.ToString().Trim());
    }
}
