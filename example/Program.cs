using System;
using System.Globalization;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the scene that Unity would load, runs frames of 1/60 s and reads typed commands.
/// </summary>
public class Program : IPunPrefabPool
{
    public const float Frame = 1 / 60f;
    public const string Help = "mouse X Y | move X Y | shoot | stop | dash | ult | wait N | upgrade TEXT | enemy X Y [ghost] [range] [boss] | boost DAMAGE HP | player X Y | show";

    private GameObject bulletPrefab;

    /// <summary>
    /// Builds the scene, makes the local Ranger through PhotonNetwork.Instantiate and runs the first frame.
    /// </summary>
    public static GameObject BuildScene()
    {
        PlayerLoop.Clear();
        PhotonNetwork.IsConnected = true;
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        GameObject border = new GameObject("Border");
        border.transform.SetParent(new GameObject("Map").transform);
        border.AddComponent<BoxCollider2D>().size = new Vector2(50, 36);

        // Road across the middle, snow in the north, grass elsewhere but for unpainted cells in the east.
        GameObject grid = new GameObject("Grid");
        GridManager gridManager = grid.AddComponent<GridManager>();
        gridManager.strasse = Paint(grid, (x, y) => y >= -2 && y < 2);
        gridManager.schnee = Paint(grid, (x, y) => y >= 8);
        gridManager.gras = Paint(grid, (x, y) => (y < -2 || y >= 2 && y < 8) && x < 15);
        new GameObject("Fog").AddComponent<CalculateFog>();
        new GameObject("Creature").AddComponent<EyeCandyMovement>();

        Program pool = new Program { bulletPrefab = new GameObject("Bullet") };
        pool.bulletPrefab.SetActive(false);
        PhotonNetwork.PrefabPool = pool;
        GameObject player = PhotonNetwork.Instantiate("Ranger", Vector3.zero, Quaternion.identity);
        GameObject panel = new GameObject("StatusPanel");
        for (int i = 0; i < 12; i++)
        {
            GameObject child = new GameObject("Status " + i);
            child.transform.SetParent(panel.transform);
            if (i >= 3)
                child.AddComponent<Text>();
        }
        player.GetComponent<Player>().SetStatusPanel(panel);
        PlayerLoop.RunFrame(Frame);
        return player;
    }

    private static Tilemap Paint(GameObject grid, Func<int, int, bool> painted)
    {
        GameObject layer = new GameObject("Tilemap");
        layer.transform.SetParent(grid.transform);
        Tilemap tilemap = layer.AddComponent<Tilemap>();
        TileBase tile = new TileBase();
        for (int x = -25; x < 25; x++)
            for (int y = -18; y < 18; y++)
                if (painted(x, y))
                    tilemap.SetTile(new Vector3Int(x, y, 0), tile);
        return tilemap;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// The prefabs "Ranger", "Enemy" and "Bullet", with the components and children that the scripts use.
    /// </summary>
    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        GameObject g = new GameObject(prefabId);
        g.transform.position = position;
        g.AddComponent<PhotonView>();
        Rigidbody2D body = g.AddComponent<Rigidbody2D>();
        BoxCollider2D collider = g.AddComponent<BoxCollider2D>();
        if (prefabId == "Bullet")
        {
            collider.size = new Vector2(0.5f, 0.5f);
            collider.isTrigger = true;
            for (int i = 0; i < 5; i++)
                Child(g, "Sprite " + i).AddComponent<SpriteRenderer>().enabled = i < 2;
            g.AddComponent<Bullet>();
            return g;
        }
        g.AddComponent<HP>();
        if (prefabId == "Ranger")
        {
            g.tag = "Player";
            Ranger ranger = g.AddComponent<Ranger>();
            ranger.body = body;
            ranger.animator = g.AddComponent<Animator>();
            ranger.bulletPrefab = bulletPrefab;
            ranger.bulletSpawn = Child(g, "BulletSpawn").transform;
            return g;
        }
        g.tag = "Enemy";
        g.GetComponent<HP>().hp = 10;
        Enemy enemy = g.AddComponent<Enemy>();
        enemy.attention = g.AddComponent<PolygonCollider2D>();
        enemy.attention.points = new[] { new Vector2(-6, 0), new Vector2(0, 6), new Vector2(6, 0), new Vector2(0, -6) };
        enemy.attention.isTrigger = true;
        enemy.Licht = Child(g, "Licht");
        enemy.Licht.SetActive(false);
        enemy.bulletPrefab = bulletPrefab;
        return g;
    }

    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        GameObject player = BuildScene();
        GameObject enemy = null;
        Console.WriteLine(Help);
        string line;
        while (PhotonNetwork.IsConnected && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
            try
            {
                switch (w[0])
                {
                    case "mouse": InputSystem.Set("<Mouse>/position", At(w)); break;
                    case "move": InputSystem.Set("<Gamepad>/leftStick", At(w)); break;
                    case "shoot": InputSystem.Set("<Mouse>/leftButton", 1f); break;
                    case "stop": InputSystem.Set("<Mouse>/leftButton", 0f); break;
                    case "dash": Press("<Keyboard>/space"); break;
                    case "ult": Press("<Mouse>/rightButton"); break;
                    case "wait":
                        for (int i = int.Parse(w[1]); i > 0 && PhotonNetwork.IsConnected; i--)
                            PlayerLoop.RunFrame(Frame);
                        break;
                    case "upgrade": player.GetComponent<Player>().upgradePlayer(line.Trim().Substring(8)); break;
                    case "enemy":
                        enemy = PhotonNetwork.Instantiate("Enemy", At(w), Quaternion.identity);
                        enemy.GetComponent<Enemy>().setStartParams(w.Contains("ghost"), w.Contains("range"), w.Contains("boss"));
                        break;
                    case "boost": enemy.GetComponent<Enemy>().boostEnemy(int.Parse(w[1]), int.Parse(w[2])); break;
                    case "player": OtherPlayer(At(w)); break;
                    case "show": Show(player); break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                Console.WriteLine(Help);
            }
        }
        if (!PhotonNetwork.IsConnected)
            Console.WriteLine("Die Verbindung ist getrennt: kein Spieler mehr am Leben.");
    }

    private static Vector2 At(string[] w) => new Vector2(float.Parse(w[1]), float.Parse(w[2]));

    /// <summary>
    /// A Ranger of another client, as the network brings it through the prefab pool.
    /// </summary>
    public static GameObject OtherPlayer(Vector3 position)
    {
        GameObject other = PhotonNetwork.PrefabPool.Instantiate("Ranger", position, Quaternion.identity);
        other.GetComponent<PhotonView>().IsMine = false;
        return other;
    }

    public static void Press(string path)
    {
        InputSystem.Set(path, 1f);
        InputSystem.Set(path, 0f);
    }

    private static void Show(GameObject localPlayer)
    {
        GridManager gridManager = GameObject.Find("Grid").GetComponent<GridManager>();
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
        {
            Animator animator = p.GetComponent<Animator>();
            Console.WriteLine($"Spieler{(p.GetComponent<PhotonView>().IsMine ? " (lokal)" : "")} {p.transform.position} {gridManager.GetTerrain(p.transform.position)} HP {p.GetComponent<HP>().getHp()} Walking {animator.GetBool("Walking")} Dashing {animator.GetBool("Dashing")}");
        }
        if (localPlayer != null)
        {
            Transform panel = GameObject.Find("StatusPanel").transform;
            Console.WriteLine("  " + string.Join(" | ", Enumerable.Range(3, 9).Select(i => panel.GetChild(i).GetComponent<Text>().text)));
            Console.WriteLine("Nebel beim Spieler: " + GameObject.Find("Fog").GetComponent<CalculateFog>().GetFogValue(localPlayer.transform.position.x, localPlayer.transform.position.y));
        }
        foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
            Console.WriteLine($"Gegner {e.transform.position} HP {e.GetComponent<HP>().getHp()}");
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("friendlyBullet").Concat(GameObject.FindGameObjectsWithTag("enemyBullet")))
            Console.WriteLine($"{b.tag} {b.transform.position}");
        Console.WriteLine("Kreatur " + GameObject.Find("Creature").transform.position);
    }
}
