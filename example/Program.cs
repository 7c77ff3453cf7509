// The host's part that Unity would play, and no game logic: it builds the game's scene in code as the
// editor would set it up, runs its frames, takes typed commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Each frame lasts 0.05 s, so a quarter-second command runs 5 frames.
    /// </summary>
    private const float FrameSeconds = 0.05f;
    /// <summary>
    /// Seconds of shot animation, summed across Play calls and scaled by the animator's speed; it
    /// is static, so a scene reload keeps any remainder.
    /// </summary>
    private static float beat;
    /// <summary>
    /// Whether the upgrade, game-over and win panels, in that order, were open at the previous
    /// Screen call, so a panel's contents print only on the call where it opens.
    /// </summary>
    private static readonly bool[] wasOpen = new bool[3];

    public static void Main()
    {
        // Registered before LoadScene, which runs the builder stored for index 0.
        Host.RegisterScene(0, BuildScene);
        SceneManager.LoadScene(0);
        Console.WriteLine("l r . : a quarter second steering left, right, straight; L R : the same on the on-screen buttons;");
        Console.WriteLine("1 2 3 : choose that award card; c : continue; x : restart; q : quit");
        string line;
        // Stops when the quit flag is set or input ends, where ReadLine returns null.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Every non-space character is its own command followed by a printed screen, so "ll1"
            // steers left for two quarter seconds, printing after each, then picks card 1.
            foreach (char command in line.Where(c => !char.IsWhiteSpace(c)))
            {
                Run(command);
                Console.WriteLine(Screen());
                // Characters after a quit in the same line are dropped.
                if (Host.quitRequested) break;
            }
        }
    }

    private static void Run(char command)
    {
        // Looked up anew for every command, because a scene load replaces every object and a kept
        // reference would point at an object no longer in the scene.
        PlayerMovement movement = Object.FindObjectOfType<PlayerMovement>();
        GameManager game = GameManager.Instance;
        switch (command)
        {
            case 'l': case 'r': case '.':
                // The axis keeps this value until the next l, r or . or until a scene load clears
                // it, so the frames that L and R run still steer by it.
                Host.SetAxis("Horizontal", command == 'l' ? -1 : command == 'r' ? 1 : 0);
                Play(0.25f);
                break;
            case 'L':
                // Holds the on-screen left button for the quarter second, then lets go.
                movement.PressLeftKey(); Play(0.25f); movement.ReleaseLeftKey();
                break;
            case 'R':
                movement.PressRightKey(); Play(0.25f); movement.ReleaseRightKey();
                break;
            case '1': case '2': case '3':
                GameObject panel = Object.FindObjectOfType<PlayerInteraction>().upgradePanel;
                // Acts only while the upgrade panel is open; '1' to '3' map to children 0 to 2,
                // the three cards in the order BuildScene made them, and invoking the button runs
                // whatever listeners were added to it.
                if (panel.activeSelf) panel.transform.GetChild(command - '1').GetComponent<FrameDisplay>().chooseButton.onClick.Invoke();
                break;
            case 'c': game.ContinueGame(); break;
            case 'x': game.Restart(); break;
            case 'q': game.QuitGame(); break;
        }
    }

    /// <summary>Runs frames; the shot animation's event fires once a second times the animator's speed.</summary>
    public static void Play(float seconds)
    {
        // The 0.001 margin absorbs float drift in t: for 0.25 s, t after four steps can sit a hair
        // under 0.2, and one more step a hair under 0.25, which would add a sixth frame; against
        // 0.249 the loop stops at exactly 5.
        for (float t = 0; t < seconds - 0.001f; t += FrameSeconds)
        {
            Host.Step(FrameSeconds);
            // Play reads the Animator on the same object as this component, so both must sit
            // together.
            PlayerAnimControl shooter = Object.FindObjectOfType<PlayerAnimControl>();
            // Time.deltaTime is the step times Time.timeScale, so with time scale 0 the beat
            // stands still; at speed 1 a shot fires every 20 frames, and at speed 2 every 10.
            beat += Time.deltaTime * shooter.GetComponent<Animator>().speed;
            if (beat >= 1)
            {
                // Subtracting rather than zeroing keeps the overshoot: 0.98 + 0.05 leaves 0.03
                // toward the next shot.
                beat -= 1;
                shooter.Shoot();
            }
        }
    }

    private static string Screen()
    {
        PlayerInteraction player = Object.FindObjectOfType<PlayerInteraction>();
        GameManager game = GameManager.Instance;
        Vector3 p = player.transform.position;
        // Gates ahead of the player with a visible label, the nearest two by z, then sorted by x;
        // because gates come in pairs at one z and x ±1.2, this prints the coming pair as left /
        // right.
        var gates = Object.FindObjectsOfType<GateControl>().Where(g => g.transform.position.z > p.z && g.gateText.gameObject.activeInHierarchy).OrderBy(g => g.transform.position.z).Take(2).OrderBy(g => g.transform.position.x);
        // Plates from 1 unit behind the player to 20 ahead, nearest first, with a boss prefixed by
        // BOSS.
        var plates = Object.FindObjectsOfType<PlateControl>().Where(c => c.transform.position.z > p.z - 1 && c.transform.position.z < p.z + 20).OrderBy(c => c.transform.position.z);
        // Gate labels lose their newlines to keep the status on one line. Chests are listed at any
        // distance ahead, and FindObjectsOfType skips inactive ones, such as the template.
        string screen = $"x {p.x:0.00} z {p.z:0.00} | {player.scoreText.text} | health {player.healthText.text} | {(player.popText.gameObject.activeSelf ? player.popText.text : "")}"
            + " | gates " + string.Join(" / ", gates.Select(g => g.gateText.text.Replace("\n", "")))
            + " | plates " + string.Join(" ", plates.Select(c => $"{(c.isBoss ? "BOSS" : "")}({c.transform.position.x:0.0},{c.transform.position.z:0.0}):{c.healthText.text}"))
            + string.Concat(Object.FindObjectsOfType<ChestControl>().Where(c => c.transform.position.z > p.z - 1).Select(c => $" CHEST({c.transform.position.x:0.0},{c.transform.position.z:0.0})"));
        // The order must match wasOpen: 0 upgrade, 1 game over, 2 win.
        GameObject[] panels = { player.upgradePanel, game.gameOverPanel, game.gameWinPanel };
        for (int i = 0; i < 3; i++)
        {
            // Prints only on a change from closed to open, so a panel that stays open is not
            // repeated.
            if (panels[i].activeSelf && !wasOpen[i])
            {
                screen += i == 1 ? "\nGAME OVER: " + game.gameOverScoreText.text + "  (x restarts)"
                    : i == 2 ? "\nYOU WIN! (c continues, x restarts)"
                    : "\nAWARDS:" + string.Concat(Enumerable.Range(0, 3).Select(n => Card(panels[0].transform.GetChild(n).GetComponent<FrameDisplay>(), n + 1)));
            }
            // Refreshed on every call, so a panel that closes and reopens prints again.
            wasOpen[i] = panels[i].activeSelf;
        }
        return screen;
    }

    /// <summary>
    /// Counts the card's star images that show the second preset sprite and prints one asterisk for
    /// each.
    /// </summary>
    private static string Card(FrameDisplay card, int number) =>
        $"  {number}) {card.description.text} {new string('*', card.stars.Count(s => s.sprite == card.starPreset[1]))}";

    /// <summary>Scene 0: what the editor holds, with blank placeholders for sprites, icons and clips.</summary>
    public static void BuildScene()
    {
        GameObject manager = Make("Game Manager", null, 0, 0, 0);
        GameManager game = manager.AddComponent<GameManager>();
        ObjectPooler pooler = manager.AddComponent<ObjectPooler>();
        AudioManager audio = manager.AddComponent<AudioManager>();
        // Four separate sources on one object, each kept in its own field.
        audio.upgradeAudio = manager.AddComponent<AudioSource>();
        audio.rideSwordAudio = manager.AddComponent<AudioSource>();
        audio.chestAudio = manager.AddComponent<AudioSource>();
        audio.hurtAudio = manager.AddComponent<AudioSource>();

        Transform canvas = Make("Canvas", null, 0, 0, 0).transform;
        Text popText = Make("Pop Text", canvas, 0, 0, 0).AddComponent<Text>();
        // Hidden at the start; Screen prints the pop text only while its object is active.
        popText.gameObject.SetActive(false);
        game.gameOverPanel = Make("Game Over Panel", canvas, 0, 0, 0);
        game.gameOverScoreText = Make("Score", game.gameOverPanel.transform, 0, 0, 0).AddComponent<Text>();
        // The panels start closed; Screen notices when something opens them.
        game.gameOverPanel.SetActive(false);
        game.gameWinPanel = Make("Win Panel", canvas, 0, 0, 0);
        game.gameWinPanel.SetActive(false);
        GameObject upgradePanel = Make("Upgrade Panel", canvas, 0, 0, 0);
        AwardManager awards = upgradePanel.AddComponent<AwardManager>();
        // The order matters: ChosenAward makes a bow's index here its class (0, 1, 2) and its star
        // minus one its level (0, 1, 2), and it treats the name "potion" as a heal instead.
        awards.awards = new[] { NewAward("bow", "猎弓", 1), NewAward("bow", "长弓", 2), NewAward("bow", "神弓", 3), NewAward("potion", "生命", 1) };
        // Two blank sprites shared by all three cards; Card counts the stars that show the second
        // one.
        Sprite[] starPreset = { new Sprite(), new Sprite() };
        for (int i = 0; i < 3; i++)
        {
            FrameDisplay card = Make("Card", upgradePanel.transform, 0, 0, 0).AddComponent<FrameDisplay>();
            card.starPreset = starPreset;
            card.stars = Enumerable.Range(0, 4).Select(n => Make("Star", card.transform, 0, 0, 0).AddComponent<Image>()).ToArray();
            card.iconImage = Make("Icon", card.transform, 0, 0, 0).AddComponent<Image>();
            card.description = Make("Description", card.transform, 0, 0, 0).AddComponent<Text>();
            card.chooseButton = Make("Choose", card.transform, 0, 0, 0).AddComponent<Button>();
        }
        // Deactivated during the load, so AwardManager's Awake and OnEnable wait until the panel
        // is first shown; from then on each showing deals fresh cards.
        upgradePanel.SetActive(false);

        // Inactive templates for the pools; each pool's tag must match the name that spawning code
        // asks for, as SwordsManager asks for "FlySword".
        GameObject arrow = Prefab("Arrow", "Projectile", 0.1f);
        arrow.AddComponent<ProjectileControl>();
        GameObject sword = Prefab("Fly Sword", "FlySword", 0.3f);
        sword.AddComponent<FlySwordParentControl>();
        // Not pooled: every plate gets this template as its chestPrefab.
        GameObject chest = Prefab("Chest", "Untagged", 1f);
        chest.AddComponent<ChestControl>();
        pooler.pools = new List<ObjectPooler.Pool>
        {
            new ObjectPooler.Pool { tag = "Projectile", prefab = arrow, size = 40 },
            new ObjectPooler.Pool { tag = "FlySword", prefab = sword, size = 10 },
        };

        GameObject player = Make("Player", null, 0, 0, 0);
        // ChestControl opens only for an object tagged Player.
        player.tag = "Player";
        player.AddComponent<Collider>();
        GameObject mesh = Make("Mesh", player.transform, 0, 0, 0);
        // Play reaches this Animator through the PlayerAnimControl beside it, so both sit on Mesh.
        mesh.AddComponent<Animator>();
        PlayerAnimControl animControl = mesh.AddComponent<PlayerAnimControl>();
        animControl.shootAudio = mesh.AddComponent<AudioSource>();
        animControl.shootAudioClip = new AudioClip();
        Transform bows = Make("Bows", player.transform, 0, 0, 0).transform;
        // Thirteen bows and thirteen arrow meshes, where index i names the same bow in both lists,
        // since ProjectileControl shows arrow child i; only Bow 0 starts visible. The arrow meshes
        // hang under the Arrow template, so every pooled copy carries them.
        for (int i = 0; i < 13; i++)
        {
            Make("Bow " + i, bows, 0, 0, 0).SetActive(i == 0);
            Make("Arrow Mesh " + i, arrow.transform, 0, 0, 0);
        }
        Make("Shoot Point", player.transform, 0, 0, 0.8f);
        GameObject rideSword = Make("Ride Sword", player.transform, 0, -0.3f, 0);
        rideSword.SetActive(false);
        // A child of the player, 6 up and 7 behind, so it follows the player; Camera.main finds
        // it.
        Make("Main Camera", player.transform, 0, 6, -7).AddComponent<Camera>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.speed = 4;
        movement.androidUI = Make("Touch Controls", canvas, 0, 0, 0);
        // The rideSword field is not public, so reflection sets it.
        typeof(PlayerMovement).GetField("rideSword", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(movement, rideSword);
        PlayerInteraction interaction = player.AddComponent<PlayerInteraction>();
        interaction.health = 10;
        interaction.healthText = Make("Health Text", canvas, 0, 0, 0).AddComponent<TMP_Text>();
        interaction.scoreText = Make("Score Text", canvas, 0, 0, 0).AddComponent<Text>();
        interaction.popText = popText;
        interaction.bowParent = bows;
        interaction.upgradePanel = upgradePanel;
        player.AddComponent<SwordsManager>();

        // The boss stands alone at z 150, outside the stretches, and the player holds its
        // PlateControl.
        interaction.bossControl = Plate(null, chest, 0, 150, true);
        // 34 rows 30 units apart: row i has a gate pair at x ±1.2 and z 20 + 30i, then a stretch
        // at z 33 + 30i with two plates. Row 0 sits at z 20 and 33, and row 33 at z 1010 and 1023.
        for (int i = 0; i < 34; i++)
        {
            for (int side = -1; side <= 1; side += 2)
            {
                GameObject gate = Make("Gate", null, side * 1.2f, 0, 20 + 30 * i);
                Make("Frame", gate.transform, 0, 0, 0);
                GateControl gateControl = gate.AddComponent<GateControl>();
                gateControl.gateText = Make("Label", gate.transform, 0, 1, 0).AddComponent<Text>();
                // Only the two gates of row 0 are marked as first.
                gateControl.firstGate = i == 0;
            }
            Transform stretch = Make("Stretch", null, 0, 0, 33 + 30 * i).transform;
            // Both plates start at the stretch's own position.
            Plate(stretch, chest, 0, 0, false);
            Plate(stretch, chest, 0, 0, false);
        }
    }

    /// <summary>
    /// Sets the parent first and the local position after, so x, y and z are relative to the
    /// parent, or world coordinates when the parent is null.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x, float y, float z)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    /// <summary>
    /// Kept inactive so the template neither updates nor collides; copies made by Instantiate come
    /// out active.
    /// </summary>
    private static GameObject Prefab(string name, string tag, float radius)
    {
        GameObject prefab = Make(name, null, 0, 0, 0);
        prefab.tag = tag;
        prefab.AddComponent<Collider>().radius = radius;
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>
    /// ChosenAward tests this name for "potion", so all three bows share the name "bow".
    /// </summary>
    private static Award NewAward(string name, string description, int star)
    {
        Award award = ScriptableObject.CreateInstance<Award>();
        award.name = name;
        award.description = description;
        award.star = star;
        award.icon = new Sprite();
        return award;
    }

    private static PlateControl Plate(Transform parent, GameObject chest, float x, float z, bool isBoss)
    {
        GameObject plate = Make(isBoss ? "Boss" : "Plate", parent, x, 0, z);
        // The boss's trigger radius is 1, and other plates have 0.5.
        plate.AddComponent<Collider>().radius = isBoss ? 1 : 0.5f;
        plate.AddComponent<AudioSource>();
        PlateControl control = plate.AddComponent<PlateControl>();
        control.isBoss = isBoss;
        control.chestPrefab = chest;
        control.hitSound = new AudioClip();
        // The health label sits 1.5 above the plate and turns toward the camera.
        GameObject label = Make("Health Text", plate.transform, 0, 1.5f, 0);
        control.healthText = label.AddComponent<TMP_Text>();
        label.AddComponent<LookAtCamera>();
        Make("Base", plate.transform, 0, 0, 0);
        Transform meshes = Make("Meshes", plate.transform, 0, 0, 0).transform;
        Make("Small", meshes, 0, 0, 0);
        Make("Big", meshes, 0, 0, 0).AddComponent<Animator>();
        return control;
    }
}
