/*
 * Drives the game's scene frame by frame through Host.Step and checks what a player would see:
 * running and steering limits, gates, arrow volleys, flying swords, plates, chests, score, the end
 * panels, the object pool and upgrade cards. Each test gets a new GameTests instance, whose
 * constructor registers and loads scene 0 and calls GameManager.Restart. The helpers place objects
 * directly by transform, set the player's speed to 0 so positions stay put, and advance time in
 * 0.05 s steps, and every expected number below is traced from those steps. Where a gate or card
 * is chosen at random, the test re-rolls until the wanted one appears.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game's statics (GameManager.Instance, the sword and bow statics) are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scene, reloaded through GameManager.Restart.</summary>
public class GameTests
{
    private readonly PlayerInteraction player;
    private readonly PlayerMovement movement;
    private readonly PlateControl[] plates;

    public GameTests()
    {
        Host.RegisterScene(0, Program.BuildScene);
        SceneManager.LoadScene(0);
        // Restart after loading puts the shared statics, such as the sword damage and bowClass,
        // back to their starting values (the game-end test checks this), so a test does not see
        // what an earlier one changed.
        GameManager.Instance.Restart();
        player = Object.FindObjectOfType<PlayerInteraction>();
        movement = player.GetComponent<PlayerMovement>();
        // Bosses are left out here; the tests reach the boss through player.bossControl instead.
        plates = Object.FindObjectsOfType<PlateControl>().Where(p => !p.isBoss).ToArray();
    }

    private static void Frames(float seconds)
    {
        // The 0.001 margin keeps float drift in t from adding a step: Frames(1) takes exactly 20
        // steps of 0.05 s, Frames(0.25) five and Frames(0.6) twelve.
        for (float t = 0; t < seconds - 0.001f; t += 0.05f)
        {
            Host.Step(0.05f);
        }
    }

    private static void Place(Component component, float x, float z) => component.transform.position = new Vector3(x, 0, z);

    private static void Arrow(PlateControl plate, float damage)
    {
        // Spawned one unit short of the plate on the player's side, so the following 0.25 s is
        // enough for the hit to be seen.
        GameObject arrow = ObjectPooler.Instance.SpawnFromPool("Projectile", plate.transform.position - Vector3.forward, Quaternion.identity);
        arrow.GetComponent<ProjectileControl>().Initialize(0, 2, 6, damage);
        Frames(0.25f);
    }

    /// <summary>The player stands at z -50; the first plate, with isTest's health of 1530, stands ahead.</summary>
    private PlateControl StandingBeforeTestPlate(float playerX, float plateX, float plateZ)
    {
        plates[0].isTest = true;
        // One frame with isTest set comes before the plate is moved; speed 0 then keeps the player
        // at z -50, so every distance in the calling test stays fixed.
        Frames(0.05f);
        movement.speed = 0;
        Place(player, playerX, -50);
        Place(plates[0], plateX, plateZ);
        return plates[0];
    }

    private ProjectileControl[] Volley()
    {
        // This counts every active projectile, so a volley's size is exact only when no earlier
        // arrow is still in the scene.
        Object.FindObjectOfType<PlayerAnimControl>().Shoot();
        return Object.FindObjectsOfType<ProjectileControl>();
    }

    private void Open(ChestControl chest)
    {
        // Moving the chest onto the player is enough for one frame to open it.
        chest.transform.position = player.transform.position;
        Frames(0.05f);
    }

    [Fact]
    public void Player_runs_forward_and_steers_up_to_the_edges()
    {
        // Twenty steps bring z to 4, a forward speed of 4 a second; steering left for a second
        // then moves x by 1.
        Frames(1);
        Assert.Equal(4, player.transform.position.z, 2);
        Host.SetAxis("Horizontal", -1);
        Frames(1);
        Assert.Equal(-1, player.transform.position.x, 2);
        // x -2 is the left edge: holding left keeps it there, and steering right for half a second
        // gives -1.5.
        Place(player, -2, 0);
        Frames(0.5f);
        Assert.Equal(-2, player.transform.position.x, 2);
        Host.SetAxis("Horizontal", 1);
        Frames(0.5f);
        Assert.Equal(-1.5, player.transform.position.x, 2);
    }

    [Fact]
    public void Held_on_screen_buttons_steer_until_released()
    {
        // Half a second held gives x -0.5, and the player stops when the button is released; from
        // x 2, the right edge, holding right changes nothing.
        movement.PressLeftKey();
        Frames(0.5f);
        movement.ReleaseLeftKey();
        Frames(0.5f);
        Assert.Equal(-0.5, player.transform.position.x, 2);
        Place(player, 2, 0);
        movement.PressRightKey();
        Frames(0.5f);
        Assert.Equal(2, player.transform.position.x, 2);
    }

    [Fact]
    public void A_gate_applies_its_upgrade_once_on_its_side_and_locks_out_the_other()
    {
        GateControl gate = Object.FindObjectsOfType<GateControl>().First(g => g.firstGate && g.transform.position.x > 0);
        GateControl other = Object.FindObjectsOfType<GateControl>().First(g => g.firstGate && g.transform.position.x < 0);
        Frames(0.05f);
        // The gate's upgrade is random, so it is re-rolled until it shows the label whose gate
        // raises player.health, checked below against the starting health of 10.
        while (!gate.gateText.text.StartsWith("生命值"))
        {
            gate.Initialize();
        }
        Assert.Equal("生命值\n+" + gate.amount, gate.gateText.text);
        // Just 0.1 before the gate on the right, so half a second carries the player through it;
        // popText then shows the gate text on one line.
        Place(player, 1, gate.transform.position.z - 0.1f);
        Frames(0.5f);
        Assert.Equal(10 + (int)gate.amount, player.health);
        Assert.Equal(1, GameManager.Instance.gateCleared);
        Assert.Equal(gate.gateText.text.Replace("\n", ""), player.popText.text);
        // The player is put on the left at the other first gate's z plus 0.5; gateCleared and
        // health staying as they were shows that gate gives nothing once its pair was taken.
        Place(player, -1, other.transform.position.z + 0.5f);
        Frames(0.5f);
        Assert.Equal(1, GameManager.Instance.gateCleared);
        Assert.Equal(10 + (int)gate.amount, player.health);

        GateControl swords;
        // Restart until some first gate shows the label this loop looks for; its amount is 3 or 6,
        // and passing it makes the static sword index equal that amount.
        do
        {
            GameManager.Instance.Restart();
            Frames(0.05f);
            swords = Object.FindObjectsOfType<GateControl>().FirstOrDefault(g => g.firstGate && g.gateText.text.StartsWith("御剑数量"));
        } while (swords == null);
        Assert.Contains(swords.amount, new[] { 3f, 6f });
        // The player is looked up again because Restart builds a new player object.
        Place(Object.FindObjectOfType<PlayerInteraction>(), swords.transform.position.x, swords.transform.position.z - 0.1f);
        Frames(0.5f);
        Assert.Equal((int)swords.amount, FlySwordParentControl.index);
    }

    [Fact]
    public void A_volley_fans_out_hits_a_plate_and_vanishes_after_its_duration()
    {
        // Player at z -50 in the middle lane, with the plate six units ahead at -44.
        PlateControl plate = StandingBeforeTestPlate(0, 0, -44);
        ProjectileControl[] arrows = Volley();
        // Seven arrows: one straight ahead and six with different sideways directions, compared
        // rounded to four places so float noise does not split or merge them.
        Assert.Equal(7, arrows.Length);
        Assert.Single(arrows, a => a.transform.forward.x == 0);
        Assert.Equal(6, arrows.Select(a => Math.Round(a.transform.forward.x, 4)).Where(x => x != 0).Distinct().Count());
        Frames(1);
        // After 20 steps the fan has taken 14 from the test health of 1530.
        Assert.Equal("1516", plate.healthText.text);

        // x 5 lies outside the lanes, so the straight arrow meets nothing.
        Place(plate, 5, 0);
        SpeedPowerup powerup = ScriptableObject.CreateInstance<SpeedPowerup>();
        powerup.amount = 1;
        powerup.ActivatePowerup();
        ProjectileControl straight = Volley().Single(a => a.transform.forward.x == 0);
        Frames(0.5f);
        // Starting at z -49.2, the arrow covers 6 in half a second after the speed powerup of 1.
        Assert.Equal(-49.2 + 6, straight.transform.position.z, 2);
        // At 1.85 s after the shot all seven arrows still exist; by 2.05 s, four steps later, all
        // are gone, so their lifetime falls between the two.
        Frames(1.35f);
        Assert.Equal(7, Object.FindObjectsOfType<ProjectileControl>().Length);
        Frames(0.2f);
        Assert.Empty(Object.FindObjectsOfType<ProjectileControl>());
    }

    [Fact]
    public void A_sword_waits_its_cooldown_hits_a_plate_in_range_and_comes_back()
    {
        // Player at x -1 and plate at x 1.1, three units ahead at z -47.
        PlateControl plate = StandingBeforeTestPlate(-1, 1.1f, -47);
        // From the damage of 3 that Restart sets, 0.1 gives 3.3, a tenth more; the cooldown
        // becomes 0.7.
        FlySwordParentControl.AddSwordProperties(0.1f, -0.9f, 0);
        Assert.Equal(3.3f, FlySwordParentControl.damage, 3);
        Assert.Equal(0.7f, FlySwordParentControl.cooldown, 3);
        player.GetComponent<SwordsManager>().GenerateSword();
        FlySwordParentControl sword = Object.FindObjectOfType<FlySwordParentControl>();
        Assert.Same(player.transform, sword.transform.parent);
        Assert.Equal(1, FlySwordParentControl.index);
        // At 0.6 s, before the 0.7 s cooldown, no damage yet; by 2 s the sword has struck (1530 to
        // 1526) and is back at the local position it had.
        Frames(0.6f);
        Vector3 home = sword.transform.localPosition;
        Assert.Equal("1530", plate.healthText.text);
        Frames(1.4f);
        Assert.Equal("1526", plate.healthText.text);
        Assert.Equal(home, sword.transform.localPosition);
        // Ten units ahead of the player the plate is no longer hit: two more seconds pass with no
        // damage, and the sword stays home.
        Place(plate, 1.1f, -40);
        Frames(2);
        Assert.Equal(home, sword.transform.localPosition);
        Assert.Equal("1526", plate.healthText.text);
    }

    [Fact]
    public void A_plate_falls_below_one_and_fights_the_player_by_health()
    {
        PlateControl plate = plates[0], strong = plates[1], weak = plates[2];
        plate.isTest = strong.isTest = true;
        Frames(0.05f);
        // Plates sit at local x of plus or minus 1.1.
        Assert.All(plates, p => Assert.Equal(1.1, Math.Abs(p.transform.localPosition.x), 3));
        Place(plate, 0, -50);
        // 1529.05 leaves less than one: the text reads 0 while the plate stays active, and only
        // the next hit of 0.1 disables it.
        Arrow(plate, 1529.05f);
        Assert.Equal("0", plate.healthText.text);
        Assert.True(plate.gameObject.activeSelf);
        Arrow(plate, 0.1f);
        Assert.False(plate.gameObject.activeSelf);

        movement.speed = 0;
        // Touching the weak plate costs the player that plate's health and disables it; the strong
        // plate's test health of 1530 is more than what is left, and the player's health ends at
        // 0, not below.
        player.health = 1000;
        int weakHealth = int.Parse(weak.healthText.text);
        weak.transform.position = player.transform.position;
        Frames(0.05f);
        Assert.Equal(1000 - weakHealth, player.health);
        Assert.False(weak.gameObject.activeSelf);
        strong.transform.position = player.transform.position;
        Frames(0.05f);
        Assert.Equal(0, player.health);
        // The two collisions played the hurt sound once each.
        Assert.Equal(2, AudioManager.Instance.hurtAudio.playCount);
    }

    [Fact]
    public void Chests_open_the_panel_a_ride_or_a_sword_and_bosses_count()
    {
        Frames(0.05f);
        movement.speed = 0;
        Place(player, 0, -50);
        Place(plates[0], 0, -40);
        // Destroying this plate leaves a chest of type 0, whose opening shows the upgrade panel
        // and disables the chest.
        Arrow(plates[0], 1000);
        ChestControl chest = Object.FindObjectOfType<ChestControl>();
        Assert.Equal(0, chest.chestType);
        Open(chest);
        Assert.True(player.upgradePanel.activeSelf);
        Assert.False(chest.gameObject.activeSelf);

        PlateControl boss = player.bossControl;
        // The first boss's chest puts the player on a sword, which also adds the first sword.
        Arrow(boss, 1000);
        Assert.Equal(1, GameManager.Instance.bossDefeated);
        Open(Object.FindObjectOfType<ChestControl>());
        Assert.True(movement.GetRidingSword());
        Assert.Equal(1, FlySwordParentControl.index);

        // After one defeat, a renewed boss's animator runs at 0.7.
        boss.Initialize();
        Assert.Equal(0.7f, boss.transform.GetChild(2).GetChild(1).GetComponent<Animator>().speed, 3);
        Arrow(boss, 1000);
        Assert.Equal(2, GameManager.Instance.bossDefeated);
        // Two boss defeats give 1.11 + 2 × 0.0016 = 1.1132, and the second boss leaves a type 2
        // chest that adds one more sword.
        Assert.Equal(1.11f + 2 * 0.0016f, GameManager.healthMultiplier, 4);
        ChestControl swordChest = Object.FindObjectOfType<ChestControl>();
        Assert.Equal(2, swordChest.chestType);
        Open(swordChest);
        Assert.Equal(2, FlySwordParentControl.index);
        // Three chests opened, three chest sounds.
        Assert.Equal(3, AudioManager.Instance.chestAudio.playCount);
    }

    [Fact]
    public void Score_follows_the_distance_and_the_boss_renews_at_multiples_of_120()
    {
        Frames(0.05f);
        GameManager.Instance.gateCleared = 3;
        // At z 132.5 the score reads 120, and the boss health is renewed from three gates:
        // (int)(1.11³ × 20) = (int)27.35 = 27.
        Place(player, 0, 132.5f);
        Frames(0.1f);
        Assert.Equal("分数:120", player.scoreText.text);
        Assert.Equal(((int)(Mathf.Pow(1.11f, 3) * 20)).ToString(), player.bossControl.healthText.text);
        // At z 140 no new multiple of 120 is reached, so raising gateCleared to 6 leaves the boss
        // at 27.
        GameManager.Instance.gateCleared = 6;
        Place(player, 0, 140);
        Frames(0.1f);
        Assert.Equal(((int)(Mathf.Pow(1.11f, 3) * 20)).ToString(), player.bossControl.healthText.text);
    }

    [Fact]
    public void The_game_ends_in_a_loss_or_a_win_and_restarts_afresh()
    {
        Frames(0.05f);
        player.health = 0;
        Frames(0.05f);
        Assert.True(GameManager.Instance.gameOverPanel.activeSelf);
        Assert.Equal(player.score + "分", GameManager.Instance.gameOverScoreText.text);
        Assert.Equal(0, Time.timeScale);

        // Restart puts the static damage back to 3 and bowClass to -1 and builds a new player.
        FlySwordParentControl.damage = 50;
        PlayerInteraction.bowClass = 2;
        GameManager.Instance.Restart();
        Assert.Equal(3, FlySwordParentControl.damage);
        Assert.Equal(-1, PlayerInteraction.bowClass);
        PlayerInteraction fresh = Object.FindObjectOfType<PlayerInteraction>();
        Assert.NotSame(player, fresh);
        Frames(0.05f);
        Assert.Equal(1, Time.timeScale);
        // Reaching z 1012.5 shows the win panel and stops time; with the panel hidden,
        // ContinueGame lets the player run on past that point.
        Place(fresh, 0, 1012.5f);
        Frames(0.1f);
        GameObject win = GameManager.Instance.gameWinPanel;
        Assert.True(win.activeSelf);
        Assert.Equal(0, Time.timeScale);
        win.SetActive(false);
        GameManager.Instance.ContinueGame();
        Frames(0.1f);
        Assert.False(win.activeSelf);
        Assert.True(fresh.transform.position.z > 1012.5f);
    }

    [Fact]
    public void Riding_the_sword_speeds_up_adds_a_sword_and_tilts_with_steering()
    {
        Frames(0.05f);
        Transform mesh = player.transform.GetChild(0);
        Host.SetAxis("Horizontal", 1);
        Frames(0.1f);
        // Without the sword, steering does not tilt the mesh.
        Assert.Equal(0, mesh.rotation.eulerAngles.z);
        // Riding sets speed 5.5 and sideways speed 3, adds a sword and shows child 3.
        movement.RideSword();
        Assert.Equal(5.5f, movement.speed);
        Assert.Equal(3, movement.horizontalSpeed);
        Assert.Equal(1, FlySwordParentControl.index);
        Assert.True(player.transform.GetChild(3).gameObject.activeSelf);
        Frames(0.1f);
        // Steering right tilts z to 348, that is -12 wrapped into 0 to 360 by Quaternion; left
        // gives 12, and the on-screen right key tilts the same as the axis.
        Assert.Equal(348, mesh.rotation.eulerAngles.z, 2);
        Host.SetAxis("Horizontal", -1);
        Frames(0.1f);
        Assert.Equal(12, mesh.rotation.eulerAngles.z, 2);
        Host.SetAxis("Horizontal", 0);
        movement.PressRightKey();
        Frames(0.1f);
        Assert.Equal(348, mesh.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void The_pool_hands_out_its_objects_round_robin()
    {
        Frames(0.05f);
        // Forty-one requests get 40 distinct objects, and the 41st is the first again; an unknown
        // tag gives null.
        GameObject[] spawned = Enumerable.Range(0, 41).Select(_ => ObjectPooler.Instance.SpawnFromPool("Projectile", Vector3.zero, Quaternion.identity)).ToArray();
        Assert.Equal(40, spawned.Distinct().Count());
        Assert.Same(spawned[0], spawned[40]);
        Assert.Null(ObjectPooler.Instance.SpawnFromPool("Nothing", Vector3.zero, Quaternion.identity));
    }

    private FrameDisplay Deal(string awardName)
    {
        FrameDisplay card;
        do
        {
            // Hiding the panel first lets EnableUpgradePanel run again; the loop re-deals until
            // one of the first three children carries the wanted award.
            player.upgradePanel.SetActive(false);
            player.EnableUpgradePanel();
            card = Enumerable.Range(0, 3).Select(i => player.upgradePanel.transform.GetChild(i).GetComponent<FrameDisplay>()).FirstOrDefault(c => c.award.name == awardName);
        }
        while (card == null);
        Frames(0.05f);
        return card;
    }

    [Fact]
    public void A_potion_card_heals_what_it_shows()
    {
        Frames(0.05f);
        movement.speed = 0;
        // (int) binds to Pow alone: 1.11²⁰ is about 8.06, so heal = 8 × 10 = 80 and health goes
        // from 10 to 90.
        GameManager.Instance.gateCleared = 20;
        FrameDisplay potion = Deal("potion");
        int heal = int.Parse(Regex.Match(potion.description.text, @"\d+").Value);
        Assert.Equal((int)Mathf.Pow(1.11f, 20) * 10, heal);
        // Lit stars use starPreset[1]; a potion shows two.
        Assert.Equal(2, potion.stars.Count(s => s.sprite == potion.starPreset[1]));
        potion.chooseButton.onClick.Invoke();
        Assert.Equal(10 + heal, player.health);
        Assert.False(player.upgradePanel.activeSelf);
    }

    [Fact]
    public void A_bow_card_shows_its_bow_and_marks_the_next_arrows()
    {
        Frames(0.05f);
        movement.speed = 0;
        FrameDisplay bow = Deal("bow");
        Assert.Equal(bow.award.description, bow.description.text);
        Assert.Equal(bow.award.star, bow.stars.Count(s => s.sprite == bow.starPreset[1]));
        bow.chooseButton.onClick.Invoke();
        // Index of the chosen bow's child: 1 + award index × 4 + star - 1, so award 1 with 2 stars
        // gives 6; it must equal bowClass × 4 + bowLevel + 1, and the same single child shows on
        // the next arrow.
        int shown = 1 + Array.IndexOf(bow.transform.parent.GetComponent<AwardManager>().awards, bow.award) * 4 + bow.award.star - 1;
        Assert.Equal(shown, PlayerInteraction.bowClass * 4 + PlayerInteraction.bowLevel + 1);
        Assert.True(player.bowParent.GetChild(shown).gameObject.activeSelf);
        Assert.Single(Enumerable.Range(0, player.bowParent.childCount), i => player.bowParent.GetChild(i).gameObject.activeSelf);
        Transform arrow = Volley()[0].transform;
        Assert.True(arrow.GetChild(shown).gameObject.activeSelf);
        Assert.Single(Enumerable.Range(0, arrow.childCount), i => arrow.GetChild(i).gameObject.activeSelf);
        Assert.False(player.upgradePanel.activeSelf);
    }
}
