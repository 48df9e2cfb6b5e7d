/*
 * Runs the example scene frame by frame on the stub engine and checks the game's scripts, reading
 * and setting their fields by name through Engine.Get and Engine.Set. The constructor resets the
 * engine's lists and clock, the saved settings, the static level, the active-enemy count and the
 * random seed, then builds a new scene, so every test starts alike. That state is static, which is
 * why parallel runs are turned off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene; the grid's column 2 stands in the player's line of fire.
public class GameTests
{
    readonly DistributeData data;
    readonly Shoot shoot;
    readonly GameManager manager;

    public GameTests()
    {
        Engine.Clear();
        VirusAttributes.currentLevel = 1;
        DistributeData.virusesActive = 0;
        Random.InitState(1);
        Example.Build();
        data = Find<DistributeData>("Data");
        shoot = Find<Shoot>("Player");
        manager = Find<GameManager>("GameManager");
    }

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Counts only components on live objects, so hidden enemies and templates are left out.
    /// </summary>
    static int Shown<T>() => Object.FindObjectsOfType<T>().Length;
    static float Integrity => Find<Slider>("Integrity").value;
    static Color Shade(Decoy enemy) => enemy.GetComponent<MeshRenderer>().material.GetColor("Color_C84FE271");
    /// <summary>
    /// A single step of 1/60 s, in which every scene behaviour gets its Start.
    /// </summary>
    static void FirstFrame() => Engine.Step(1 / 60f);
    GameObject Enemy(string kind, int i, int j) => Engine.Get<GameObject[,]>(data, kind)[i, j];

    // Shows an enemy as a wave does.
    Decoy Show(string kind, int i, int j)
    {
        Enemy(kind, i, j).SetActive(true);
        DistributeData.virusesActive++;
        return Enemy(kind, i, j).GetComponent<Decoy>();
    }

    [Fact]
    public void RoundStartsOnTheFirstFrameAndAttacksTwoSecondsLater()
    {
        FirstFrame();
        // Expects 250 - 100 = 150 once Start has run.
        Assert.Equal(5 * 5 * 10 - 100, Integrity);
        Assert.Equal(10, ShootingAttributes.damage);
        GameObject fireWall = Engine.Get<GameObject>(shoot, "fireWall");
        Assert.False(fireWall.activeSelf);
        Assert.Equal(GameObject.Find("InteruptQueue").transform, fireWall.transform.parent);
        Assert.Equal(1, Shown<Send>());
        // 1/60 + 1.9 is about 1.92 s, still before the attack; another 0.2 s takes it past 2 s.
        Engine.Run(1.9f);
        Assert.Equal(0, Shown<Decoy>());
        Engine.Run(0.2f);
        Assert.Equal(1, Shown<Decoy>());
    }

    [Fact]
    public void WaveSendsAnEnemyOnATakenCellToAFreeNeighbour()
    {
        FirstFrame();
        Engine.Set(data, "activeNodes", 1); // only cells (0, 0) and (0, 1) can be drawn
        Engine.Run(3);
        Assert.True(Enemy("viruses", 0, 0).activeSelf || Enemy("decoys", 0, 0).activeSelf);
        Assert.True(Enemy("viruses", 0, 1).activeSelf || Enemy("decoys", 0, 1).activeSelf);
        Assert.Equal(2, Shown<Decoy>());
        Assert.Equal(2, DistributeData.virusesActive);
    }

    [Fact]
    public void WaveShowsNothingWhileMoreThanAttackStrengthAreActive()
    {
        FirstFrame();
        DistributeData.virusesActive = 7;
        Engine.Run(5);
        Assert.Equal(0, Shown<Decoy>());
    }

    [Fact]
    public void VirusEatsItsNodeUntilItIsDownThenMovesToADiagonalNeighbour()
    {
        FirstFrame();
        Decoy virus = Show("viruses", 1, 1);
        DataIntegrity node = Example.Nodes[6].GetComponent<DataIntegrity>();
        // At the virus's 2 per second, 3 health leaves 1 after one second and integrity falls from
        // 150 to 148. The red part is then 1 - 1/10 = 0.9.
        Engine.Set(node, "health", 3f);
        Engine.Run(1);
        float health = Engine.Get<float>(node, "health");
        Assert.Equal(1, health, 1);
        Assert.Equal(148, Integrity, 1);
        Assert.Equal(1 - health / 10, node.GetComponent<SpriteRenderer>().color.r, 3);
        // The remaining 1 health lasts another half second. The test expects activeNodes, the last
        // drawable index, to fall from 24 to 23, with cell (1, 1) moved into slot 24.
        Engine.Run(0.6f);
        Assert.False(node.gameObject.activeSelf);
        Assert.Equal(23, Engine.Get<int>(data, "activeNodes"));
        Assert.Equal(new Vector2 { x = 1, y = 1 }, Engine.Get<Vector2[]>(data, "activeNodesList")[24]);
        Assert.False(virus.gameObject.activeSelf);
        Assert.True(Engine.Get<GameObject>(virus, "blowUp").activeSelf);
        Assert.True(Enemy("viruses", 0, 0).activeSelf);
        Assert.Equal(1, DistributeData.virusesActive);
    }

    [Fact]
    public void AutoFireSendsInterruptsUpAtTheFireRateThatAreGoneAfterTwoSeconds()
    {
        // Sixty frames at a fire rate of 2 give two shots, and a speed of 8 gives velocity 8 * 50
        // * 0.02 / mass 1 = 8.
        Engine.Run(1);
        Send[] shots = Object.FindObjectsOfType<Send>();
        Assert.Equal(2, shots.Length);
        Assert.Equal(8, shots[0].GetComponent<Rigidbody>().velocity.y, 3);
        Engine.Run(1.2f);
        Assert.DoesNotContain(shots[0], Object.FindObjectsOfType<Send>());
    }

    [Fact]
    public void InterruptWithPunchThroughTwoShadesTheFirstTwoEnemiesAndStops()
    {
        Engine.Set(manager, "damage", 1f);
        Engine.Set(manager, "punchThrough", 2f);
        Engine.Set(shoot, "clickToShoot", true);
        FirstFrame();
        // Counted from the bottom of column 2, (2, 0) at y -2.4 is met first and (2, 1) second, so
        // health 3 less 1 twice leaves 2, 2, 3.
        Decoy[] enemies = { Show("decoys", 2, 0), Show("decoys", 2, 1), Show("decoys", 2, 2) };
        Engine.Press("Fire1");
        Engine.Run(1);
        Assert.Equal(new[] { 2f, 2f, 3f }, enemies.Select(e => Engine.Get<float>(e, "health")));
        // Green runs from 1 to 0, so a third of the way leaves 2/3.
        Assert.Equal(2 / 3f, Shade(enemies[1]).g, 3); // a third of the way from yellow to red
        Assert.Equal(0, Shown<Send>());
    }

    [Fact]
    public void UpgradesAreAddedToTheBaseAtInitShooting()
    {
        // The expected values fit 1 damage, 0.4 fire rate and 0.2 punch-through per upgrade level:
        // 10 + 3, 2 + 0.8 and 1 + 0.2.
        PlayerPrefs.SetInt("DamageUpgrade", 3);
        PlayerPrefs.SetInt("FireRateUpgrade", 2);
        PlayerPrefs.SetInt("PunchThroughUpgrade", 1);
        FirstFrame();
        Assert.Equal(13, ShootingAttributes.damage, 3);
        Assert.Equal(2.8f, ShootingAttributes.fireRate, 3);
        Assert.Equal(1.2f, ShootingAttributes.punchThrough, 3);
    }

    [Fact]
    public void ClickToShootFiresOnceAPress()
    {
        Engine.Set(shoot, "clickToShoot", true);
        Engine.Run(1);
        Assert.Equal(0, Shown<Send>());
        // The press lasts one frame only, because Step clears pressed buttons at its end.
        Engine.Press("Fire1");
        Engine.Run(0.1f);
        Assert.Equal(1, Shown<Send>());
    }

    [Fact]
    public void KilledEnemyBlowsUpGivesXpAndFiresStraightDown()
    {
        FirstFrame();
        Decoy decoy = Show("decoys", 4, 0);
        // 10 exceeds the decoy's 3 health, and the 10 XP it gives stays under the 20 needed for a
        // level.
        decoy.TakeDamage(10);
        Assert.False(decoy.gameObject.activeSelf);
        Assert.True(Engine.Get<GameObject>(decoy, "blowUp").activeSelf);
        Assert.Equal(0, DistributeData.virusesActive);
        Assert.Equal(10, Engine.Get<int>(manager, "xp"));
        TargetPlayer shot = Object.FindObjectsOfType<TargetPlayer>().Single();
        Assert.Equal(-1, shot.transform.up.y, 3);
        // Falling straight down from x 2.4, the shot's 0.3 radius plus the player's 1.5 makes 1.8,
        // less than the 2.4 gap, so they never touch.
        Engine.Run(2.1f); // it misses the player
        Assert.Equal(0, Shown<TargetPlayer>());
    }

    [Fact]
    public void CounterShotAimsAtThePlayerOnEitherSideFromLevelTen()
    {
        FirstFrame();
        VirusAttributes.currentLevel = 10;
        // Cells (0, 4) and (4, 4) sit at x -2.4 and x 2.4, one on each side of the player at x 0.
        Show("decoys", 0, 4).TakeDamage(10);
        Show("decoys", 4, 4).TakeDamage(10);
        Vector3 player = GameObject.Find("Player").transform.position;
        TargetPlayer[] shots = Object.FindObjectsOfType<TargetPlayer>();
        Assert.Equal(2, shots.Length);
        Assert.All(shots, s => Assert.True(Vector3.Angle(s.transform.up, player - s.transform.position) < 0.01f));
    }

    [Fact]
    public void CounterShotHitsThePlayerAndShakesTheCamera()
    {
        FirstFrame();
        // Cell (2, 4) is straight above the player, and 950 means the test expects a counter shot
        // to deal 50.
        Show("decoys", 2, 4).TakeDamage(10);
        Engine.Run(1);
        Assert.Equal(950, Find<Slider>("Health").value);
        Assert.True(Find<AudioSource>("Player").isPlaying);
        Assert.Equal(0, Shown<TargetPlayer>());
        Assert.True(GameObject.Find("Camera").transform.position.magnitude > 0.1f);
        Engine.Run(1.2f);
        // The shaker returns the camera exactly to its rest at the origin once every shake has
        // faded.
        Assert.Equal(0, GameObject.Find("Camera").transform.position.magnitude);
    }

    [Fact]
    public void FireWallIsShownAtItsMuzzleAndGivesXpForCounterShots()
    {
        // A high xpPerLevel keeps the 20 XP below one level, so no level-up changes the scene.
        Engine.Set(manager, "xpPerLevel", 100);
        FirstFrame();
        shoot.FireWall();
        GameObject wall = Engine.Get<GameObject>(shoot, "fireWall");
        Assert.True(wall.activeSelf);
        Assert.Equal(-4, wall.transform.position.y);
        Show("decoys", 2, 4).TakeDamage(10);
        Engine.Run(1);
        // This is 10 for the decoy plus, as the test expects, 10 for the counter shot the wall
        // stopped; health stays full.
        Assert.Equal(20, Engine.Get<int>(manager, "xp"));
        Assert.Equal(1000, Find<Slider>("Health").value);
    }

    [Fact]
    public void XpRaisesTheLevelAndTheAttackUpToTenAttackers()
    {
        FirstFrame();
        // 25 XP makes one level with 5 left over. Level 2 is even, so LevelUp(true) adds an
        // attacker and one strength. Then 5 + 15 = 20 makes level 3, which is odd, so only
        // strength rises.
        manager.playerEarnedXp(25);
        Assert.Equal(2, VirusAttributes.currentLevel);
        Assert.Equal(7, Engine.Get<int>(data, "attackStrength"));
        Assert.Equal(3, Engine.Get<int>(data, "numberOfAttackers"));
        manager.playerEarnedXp(15);
        Assert.Equal(3, VirusAttributes.currentLevel);
        Assert.Equal(8, Engine.Get<int>(data, "attackStrength"));
        Assert.Equal(3, Engine.Get<int>(data, "numberOfAttackers"));
        Engine.Set(data, "numberOfAttackers", 10);
        data.LevelUp(true);
        Assert.Equal(10, Engine.Get<int>(data, "numberOfAttackers"));
    }

    [Fact]
    public void PatchRestoresNodesAndIntegrityPlusRepair()
    {
        FirstFrame();
        data.AttackNode(1, 1, 4);
        // 150 - 4 = 146. The patch is expected to give back the 4 plus the core's repairAmount of
        // 20.
        Assert.Equal(146, Integrity, 3);
        data.PatchNodes();
        Engine.Run(0.5f);
        Assert.Equal(146 + 4 + 20, Integrity, 3);
        Assert.Equal(10, Engine.Get<float>(Example.Nodes[6].GetComponent<DataIntegrity>(), "health"));
        Assert.Equal(new Color(0, 1, 0), Example.Nodes[6].GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void FreezeHoldsTheAttackDamagesAndColoursEnemiesAndStopsCounterShots()
    {
        FirstFrame();
        shoot.StopShooting();
        Decoy decoy = Show("decoys", 1, 1), virus = Show("viruses", 3, 3);
        data.FreezeViruses(3);
        Engine.Run(0.5f);
        // The test expects 3 to drop to 2 within 0.5 s while frozen, with freezeDamage set to 1 by
        // GameManager.
        Assert.Equal(2, Engine.Get<float>(virus, "health"));
        Assert.Equal(new Color(0, 1, 1), Shade(virus));
        decoy.TakeDamage(10);
        Assert.Equal(0, Shown<TargetPlayer>());
        // At about 2.92 s, inside the freeze, only the virus is counted, since Virus is a Decoy.
        Engine.Run(2.4f); // the attack would have started at 2 s
        Assert.Equal(1, Shown<Decoy>());
        // By about 3.22 s the freeze is over: the virus is magenta again and the attack has shown
        // more enemies.
        Engine.Run(0.3f);
        Assert.Equal(new Color(1, 0, 1), Shade(virus));
        Assert.True(Shown<Decoy>() > 1);
    }

    [Fact]
    public void MultiGunAndSpreadFirePairsOfFireWallInterrupts()
    {
        Engine.Set(shoot, "clickToShoot", true);
        FirstFrame();
        shoot.MultiGunPower(1);
        // The four shots sit at x -1.2 and x 1.2, the muzzleLeft and muzzleRight positions. Bodies
        // move only by their velocity, which has no x part here.
        Engine.Run(1.2f);
        Send[] shots = Object.FindObjectsOfType<Send>();
        Assert.Equal(4, shots.Length);
        Assert.All(shots, s => Assert.True(s.gameObject.CompareTag("FireWall")));
        Assert.All(shots, s => Assert.Equal(1.2f, System.Math.Abs(s.transform.position.x), 3));
        shoot.SpreadPower(0.1f);
        Send[] spread = Object.FindObjectsOfType<Send>().Except(shots).ToArray();
        // muzzleLeftSpread is turned +15°, so a shot pushed along its up axis moves toward
        // negative x, and the right spread moves the other way.
        Assert.Equal(new[] { true, false }, spread.Select(s => s.GetComponent<Rigidbody>().velocity.x < 0));
    }

    [Fact]
    public void StopEndsTheAttackAndAllShooting()
    {
        FirstFrame();
        shoot.MultiGunPower(10);
        Engine.Run(3);
        data.StopAttack();
        shoot.StopShooting();
        int shown = DistributeData.virusesActive;
        Engine.Run(3);
        Assert.Equal(0, Shown<Send>());
        // The count may fall as enemies go, but it must not rise once the attack has stopped.
        Assert.True(DistributeData.virusesActive <= shown);
    }

    [Fact]
    public void AudioSettingsSetTheMixerAndAreSavedAndRestoredWithDefaults()
    {
        AudioManager audio = Find<AudioManager>("Audio");
        // With nothing saved, the expected defaults are -20 for effects, -10 for music and both
        // toggles on.
        audio.SetVolumeSliders();
        audio.SetVolumeToggles();
        Assert.Equal(-20, Find<Slider>("SFXSlider").value);
        Assert.Equal(-10, Find<Slider>("MusicSlider").value);
        Assert.True(Find<Toggle>("SFXToggle").isOn && Find<Toggle>("MusicToggle").isOn);
        audio.SetSFXVolume(-30);
        audio.SetMusicVolume(-40);
        audio.SetVolumeSliders();
        Assert.Equal(-30, Find<Slider>("SFXSlider").value);
        Assert.Equal(-40, Find<Slider>("MusicSlider").value);
        audio.MuteSFX(true);
        audio.MuteMusic(false);
        audio.SetVolumeToggles();
        Assert.True(Find<Toggle>("SFXToggle").isOn);
        Assert.False(Find<Toggle>("MusicToggle").isOn);
        // -80 is the bottom of the volume sliders' range.
        Assert.True(Example.Mixer.GetFloat("MusicVolume", out float music) && music == -80);
        Assert.Equal(0, PlayerPrefs.GetFloat("SFXVolume", -1));
    }

    [Fact]
    public void DestructableLosesTheDamageAHitAndIsFullWhenShownAgain()
    {
        // The block stands at y -3.5 in column 2, between the muzzle at y -5 and the grid. It has
        // no body, but shots carry one, so the overlaps are still checked.
        GameObject block = new GameObject("Block");
        block.transform.position = new Vector3(0, -3.5f, 0);
        block.AddComponent<Collider>();
        Engine.Set(block.AddComponent<Destructable>(), "maxHealth", 15); // two hits of 10
        FirstFrame();
        DistributeData.virusesActive = 1;
        // The first shot fires at once and, at 8 per second, reaches within 0.5 + 0.2 of the block
        // well inside 0.4 s. The second, about half a second later, is the one that breaks it.
        Engine.Run(0.4f);
        Assert.True(block.activeSelf);
        Engine.Run(0.5f);
        Assert.False(block.activeSelf);
        Assert.Equal(0, DistributeData.virusesActive);
        block.SetActive(true);
        // Half a second allows at most one more 10-point hit, so the block stays up only if it
        // came back with its full 15.
        Engine.Run(0.5f);
        Assert.True(block.activeSelf);
    }
}
