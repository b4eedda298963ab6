/*
 * Tests the game by building its scene, setting mouse, gamepad and keyboard input, and stepping
 * whole frames, then checking positions, hit points, bullets, fog values and status panel text.
 * xUnit makes a new instance for each test, so the constructor rebuilds the scene every time. The
 * scene, input, console and network are shared static state, so the assembly attribute turns off
 * parallel runs. The helpers turn grid offsets into pointer positions, spawn enemies through the
 * network and read hit points or panel lines, so each test works in world units and frame counts.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private GameObject player;
    private Ranger ranger;

    /// <summary>
    /// Seeding Random with 7 makes enemy, ghost and creature movement repeat the same way on every
    /// run. The mouse button and stick are reset because a previous test may have left them set.
    /// </summary>
    public GameTests()
    {
        Random.InitState(7);
        player = Program.BuildScene();
        ranger = player.GetComponent<Ranger>();
        InputSystem.Set("<Mouse>/leftButton", 0f);
        InputSystem.Set("<Gamepad>/leftStick", Vector2.zero);
    }

    /// <summary>
    /// Each loop step is one frame of Program.Frame, and every timing in these tests is a frame
    /// count. The speed theory treats one frame as a sixtieth of a second.
    /// </summary>
    private static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            PlayerLoop.RunFrame(Program.Frame);
    }

    private static void Stick(float x, float y) => InputSystem.Set("<Gamepad>/leftStick", new Vector2(x, y));

    /// <summary>
    /// The pointer sits at 400, 300 plus 15 per unit, so Aim(10, 0) puts it at 550, 300. The tests
    /// pair this with targets at the same offset, such as an enemy at (10, 0).
    /// </summary>
    private static void Aim(float x, float y) => InputSystem.Set("<Mouse>/position", new Vector2(400 + 15 * x, 300 + 15 * y));

    private static GameObject[] Bullets(string tag = "friendlyBullet") => GameObject.FindGameObjectsWithTag(tag);

    /// <summary>
    /// The flags go to setStartParams in the order ghost, range, boss.
    /// </summary>
    private static GameObject Spawn(float x, float y, bool ghost = false, bool range = false, bool boss = false)
    {
        GameObject enemy = PhotonNetwork.Instantiate("Enemy", new Vector3(x, y, 0), Quaternion.identity);
        enemy.GetComponent<Enemy>().setStartParams(ghost, range, boss);
        return enemy;
    }

    private static float Hp(GameObject g) => g.GetComponent<HP>().getHp();

    /// <summary>
    /// Child indexes 3 to 11 hold the stat lines checked in the upgrade test, and index 11 is the
    /// dash cooldown.
    /// </summary>
    private static string Panel(int child) => GameObject.Find("StatusPanel").transform.GetChild(child).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>
    /// Runs until the target loses hit points and gives the first loss.
    /// </summary>
    private static float FirstBlow(GameObject target, int maxFrames = 600)
    {
        float before = Hp(target);
        // The loop stops at the first change or after maxFrames, so a target that is never hit
        // gives 0. Going from 100 to 96 hit points gives 4.
        for (int i = 0; i < maxFrames && Hp(target) == before; i++)
            Run(1);
        return before - Hp(target);
    }

    [Fact]
    public void StartReadsTypedCommands()
    {
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        // Each line of the reader is one typed command, and Main reads until the input ends.
        System.Console.SetIn(new StringReader("enemy 10 0\nwait 1\nshow\nhelp\n"));
        Program.Main();
        // Console output goes back to standard output so later tests do not write into this test's
        // buffer.
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("Spieler (lokal) (0.00, 0.00, 0.00) Strasse HP 100", output.ToString());
        Assert.Contains("Gegner (", output.ToString());
        // The text after the first "Gegner" must contain the help line, which puts help after the
        // listing from show.
        Assert.Contains("wait N", output.ToString().Split("Gegner")[1]);
    }

    [Fact]
    public void StickMovesGlidesToAStopInsideTheBorderFacingItsWay()
    {
        Stick(1, 0);
        Run(120);
        // After 120 frames at full stick the player is held at the border, x = 25.
        Assert.Equal(25, player.transform.position.x);
        Assert.True(ranger.animator.GetBool("Walking"));
        Stick(-1, 0);
        Run(1);
        Assert.True(player.transform.localScale.x < 0);
        Stick(0, 0);
        // With the stick released the player still moves one frame back, so it glides instead of
        // stopping at once.
        float x = player.transform.position.x;
        Run(1);
        Assert.True(player.transform.position.x < x);
        Assert.False(ranger.animator.GetBool("Walking"));
        Run(40);
        x = player.transform.position.x;
        // After 40 more frames the glide has ended and x no longer changes.
        Run(5);
        Assert.Equal(x, player.transform.position.x);
    }

    [Theory]
    [InlineData(0, 0, 25)]
    [InlineData(0, 10, 15)]
    [InlineData(0, -10, 20)]
    [InlineData(15.5f, -10, 18)]
    public void TopSpeedFollowsTheTerrain(float x, float y, float speed)
    {
        player.transform.position = new Vector3(x, y, 0);
        Stick(1, 0);
        // At 29 frames the player is at top speed, and the next frame's step is compared to three
        // decimals. At (0, 0), 25 / 60 gives about 0.417 units per frame.
        Run(29);
        float before = player.transform.position.x;
        Run(1);
        Assert.Equal(speed / 60, player.transform.position.x - before, 3);
    }

    [Fact]
    public void DashPushesTowardThePointerForAShortTimeThenCoolsDown()
    {
        Aim(-10, 0);
        Program.Press("<Keyboard>/space");
        Run(10);
        Assert.True(ranger.animator.GetBool("Dashing"));
        Run(20);
        float x = player.transform.position.x;
        Assert.InRange(x, -9.5f, -8);
        Assert.False(ranger.animator.GetBool("Dashing"));
        // A second press during the cooldown does not move the player, and the panel shows 4
        // cooldown left.
        Program.Press("<Keyboard>/space");
        Run(30);
        Assert.Equal(x, player.transform.position.x);
        Assert.Equal("Dash Cooldown: 4", Panel(11));
    }

    [Fact]
    public void HoldingFireShootsOnceACooldownAndHurtsTheEnemy()
    {
        GameObject enemy = Spawn(10, 0);
        Aim(10, 0);
        InputSystem.Set("<Mouse>/leftButton", 1f);
        Run(10);
        Assert.Single(Bullets());
        // The panel's base damage of 3 agrees with this bullet damage.
        Assert.Equal(3, Bullets()[0].GetComponent<Bullet>().damage);
        Run(8);
        Assert.Equal(10, Hp(enemy));
        // After 100 frames the enemy has gone from 10 to 4, which is two hits of 3.
        Run(82);
        Assert.Equal(4, Hp(enemy));
        InputSystem.Set("<Mouse>/leftButton", 0f);
        Run(120);
        Assert.Equal(4, Hp(enemy));
    }

    [Fact]
    public void SpecialAttackFiresAFanThatWidensWithFaehigkeit()
    {
        Aim(10, 0);
        Program.Press("<Mouse>/rightButton");
        // Aiming along +x gives rotations spaced 7.5 degrees apart around -90.
        Assert.Equal(new[] { -97.5f, -90, -82.5f }, Bullets().Select(b => b.GetComponent<Rigidbody2D>().rotation).OrderBy(r => r));
        Assert.All(Bullets(), b => Assert.Equal(10, b.GetComponent<Bullet>().damage));
        // A second press right away adds no bullets because the special attack is cooling down.
        Program.Press("<Mouse>/rightButton");
        Assert.Equal(3, Bullets().Length);
        Run(600);
        Assert.Empty(Bullets());
        ranger.upgradePlayer("Faehigkeit + 1");
        Program.Press("<Mouse>/rightButton");
        // One more Faehigkeit point adds a bullet on each side at the same spacing.
        Assert.Equal(new[] { -105f, -97.5f, -90, -82.5f, -75 }, Bullets().Select(b => b.GetComponent<Rigidbody2D>().rotation).OrderBy(r => r));
    }

    [Fact]
    public void UpgradesShowOnTheStatusPanelAfterItsRefresh()
    {
        ranger.upgradePlayer("Schaden + 2");
        ranger.upgradePlayer("Attackspeed * 0.8");
        ranger.upgradePlayer("Faehigkeit + 1");
        ranger.upgradePlayer("Ult Schaden + 5");
        // An unknown upgrade string must not stop the test, and it does not change any listed
        // stat.
        ranger.upgradePlayer("Irgendwas");
        Run(5);
        // After 5 frames the panel still shows the old damage, because it refreshes later.
        Assert.Equal("Damage: 3", Panel(4));
        Run(10);
        // 1 / 0.8 gives 1.25 attacks per second, 3 + 2 gives damage 5, 1 + 1 gives 2 Faehigkeiten,
        // and the special attack's 10 + 5 gives ult damage 15.
        Assert.Equal(new[] { "Attacks per Sec: 1.25", "Damage: 5", "HP: 100", "Faehigkeiten: 2", "Damage: 15", "Ults per Sec: 0.125", "Autoattack Cooldown: 0", "Ult Cooldown: 0", "Dash Cooldown: 0" }, Enumerable.Range(3, 9).Select(Panel));
    }

    [Fact]
    public void FogClearsAroundThePlayerAndItsBulletsAndComesBack()
    {
        CalculateFog fog = GameObject.Find("Fog").GetComponent<CalculateFog>();
        Assert.Equal(0, fog.GetFogValue(5, 0));
        Assert.Equal(1, fog.GetFogValue(20, 10));
        Aim(20, 0);
        InputSystem.Set("<Mouse>/leftButton", 1f);
        Run(45);
        // A flying bullet clears the fog at its own position as well as the player's.
        Assert.Equal(0, fog.GetFogValue(Bullets()[0].transform.position.x, 0));
        player.transform.position = new Vector3(-20, -10, 0);
        Run(60);
        // Fog comes back gradually, so it is partial after 60 frames and full after 210.
        Assert.InRange(fog.GetFogValue(0, 0), 0.2f, 0.8f);
        Run(150);
        Assert.Equal(1, fog.GetFogValue(0, 0));
    }

    [Fact]
    public void EnemiesInFogHitHarder()
    {
        GameObject other = Program.OtherPlayer(new Vector3(-15, -10, 0));
        Spawn(-15, -12);
        // The blow here is 4, while the melee theory's plain enemy deals 3.
        Assert.Equal(4, FirstBlow(other));
    }

    [Theory]
    [InlineData(false, 0, 3)]
    [InlineData(true, 0, 6)]
    [InlineData(false, 2, 5)]
    public void MeleeBlowShowsTheLightAndDealsItsDamage(bool boss, int boost, float blow)
    {
        GameObject enemy = Spawn(2, 0, boss: boss);
        // Every case expects 15 hit points after the boost of 5, where a plain spawn has 10. A
        // boss doubles the blow from 3 to 6, and boost 2 adds 2 to make 5.
        enemy.GetComponent<Enemy>().boostEnemy(boost, 5);
        Assert.Equal(15, Hp(enemy));
        Assert.Equal(blow, FirstBlow(player));
        Assert.True(enemy.GetComponent<Enemy>().Licht.activeSelf);
        // The light is switched off again within 15 frames of the hit.
        Run(15);
        Assert.False(enemy.GetComponent<Enemy>().Licht.activeSelf);
    }

    [Fact]
    public void EnemyFollowsAFarPlayer()
    {
        GameObject enemy = Spawn(20, 0);
        Run(60);
        Assert.InRange(enemy.transform.position.x, 10, 18.5f);
        // A negative x scale means the enemy faces left, toward the player at the origin.
        Assert.True(enemy.transform.localScale.x < 0);
    }

    [Fact]
    public void RangedEnemyShootsFromAfar()
    {
        GameObject enemy = Spawn(14, 0, range: true);
        // Up to 1200 frames are allowed, and the enemy must still be more than 6 units away when
        // it hits.
        Assert.Equal(4, FirstBlow(player, 1200));
        Assert.True(Vector2.Distance(enemy.transform.position, player.transform.position) > 6);
    }

    [Fact]
    public void EnemyDodgesFriendlyBullets()
    {
        GameObject enemy = Spawn(10, 0);
        Aim(10, 0);
        InputSystem.Set("<Mouse>/leftButton", 1f);
        float maxY = 0;
        for (int i = 0; i < 300; i++)
        {
            Run(1);
            // Only the largest sideways distance is kept, since dodges may go up or down.
            maxY = System.Math.Max(maxY, Mathf.Abs(enemy.transform.position.y));
        }
        Assert.True(maxY > 0.5f);
    }

    [Fact]
    public void GhostJittersWhileThePlayerStands()
    {
        GameObject enemy = Spawn(10, 5, ghost: true);
        Run(2);
        // The stick is zero here, so the ghost moves only by its own jitter.
        Assert.NotEqual(Vector2.zero, enemy.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void DeadEnemyLeavesThePlayersListAndTheLastDeathDisconnects()
    {
        GameObject enemy = Spawn(10, 0);
        Run(1);
        Assert.Equal(new[] { enemy }, ranger.enemys);
        // The damage of 10 equals a plain enemy's hit points, so this kills it. Unity's overloaded
        // == then reports the destroyed object as null.
        enemy.GetComponent<HP>().GetDamage(10, "friendlyBullet");
        Run(1);
        Assert.Empty(ranger.enemys);
        Assert.True(enemy == null);
        Spawn(2, 0);
        // With 1 hit point, the first melee blow kills the player, which should end the network
        // connection.
        player.GetComponent<HP>().hp = 1;
        Run(300);
        Assert.True(player == null);
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void CreatureWandersInsideTheBorder()
    {
        Transform creature = GameObject.Find("Creature").transform;
        // The creature starts just inside the corner of the ±25 by ±18 area.
        creature.position = new Vector3(24.9f, 17.9f, 0);
        Run(1200);
        Assert.NotEqual(new Vector3(24.9f, 17.9f, 0), creature.position);
        Assert.InRange(creature.position.x, -25, 25);
        Assert.InRange(creature.position.y, -18, 18);
    }

    [Fact]
    public void OnlyTheOwnersInputActs()
    {
        GameObject other = Program.OtherPlayer(new Vector3(5, 5, 0));
        Run(1);
        Aim(-10, 0);
        Stick(0, 1);
        Program.Press("<Keyboard>/space");
        Program.Press("<Mouse>/rightButton");
        Run(30);
        // The other player ignores the local stick and dash. The three bullets come only from the
        // local special attack.
        Assert.Equal(new Vector3(5, 5, 0), other.transform.position);
        Assert.Equal(3, Bullets().Length);
        Assert.True(player.transform.position.y > 1);
    }
}
