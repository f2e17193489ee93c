// A game instance's scenes: LoadServer's (index 0), then the room scene s<N>_server (index N = room id);
// the rooms' places, which the client's room scenes share; the network prefabs, registered in Resources
// under their names on both sides.
using System.Collections.Generic;
using UnityEngine;

public static class GameScenes
{
    public static readonly int[] Rooms = { 1, 2, 3, 4 };
    static readonly List<GameObject> made = new List<GameObject>();
    static GameObject door;
    static readonly string[] pnjs = { "gaspard", "colette", "laurence" };
    static readonly Dictionary<string, GameObject> pnjPrefabs = new Dictionary<string, GameObject>();

    public static void Register()
    {
        Prefabs();
        Engine.RegisterScene(0, "LoadServer", () => new GameObject("LoadServer").AddComponent<LoadServer>());
        foreach (int n in Rooms)
            Engine.RegisterScene(n, "s" + n + "_server", () =>
            {
                var g = new GameObject("GameServer");
                GameServer server = g.AddComponent<GameServer>();
                g.AddComponent<PorteLegendeManager>().modelePorte = door;
                g.AddComponent<InteractiveObjectManager>();
                g.AddComponent<PathFindManager>();
                foreach (string pnj in n == 1 ? new[] { "gaspard", "colette" } : n == 2 ? new[] { "laurence" } : new string[0])
                    server.PNJNameList.Add(new PNJ { name = pnj, ownerPrefab = pnjPrefabs[pnj + "@Owner"], proxyPrefab = pnjPrefabs[pnj + "@Proxy"] });
                Layout(n);
            });
    }

    // Ground on layer 8, the start point, and the objects the database names in the room; gives back
    // those a player acts on (details, exits, PNJ spots, legend door).
    public static GameObject[] Layout(int room)
    {
        GameObject ground = Put("Sol", 0, -0.5f, 0, 40, 1, 40);
        ground.layer = 8;
        ground.AddComponent<Collider>();
        Put("Entree", 0, 0, 0).tag = "Entrance";
        if (room != 1)
        {
            Put("Entree_Place", 0, 0, 10);
            Put("Arrivee_Legende", 5, 0, 0);
            Put("ZonePorte_Bibliotheque", 5, 0.5f, 0, 4, 2, 4).AddComponent<Collider>();
            // Laurence's scripted walk (StartAnimRamasseLaurence): the door she opens and her path's points.
            Put("porte_20_depart", -6, 0, 8);
            GameObject path = Put("Spline Root", 0, 0, 0);
            Child(path, "P1").transform.position = new Vector3(-5, 0, 5);
            Child(path, "P2").transform.position = new Vector3(-5, 0, 8);
            return new[] { Put("Sortie_Place", 0, 1.1f, 14, 4, 2, 1), Put("PorteLegende_Bibliotheque", 7, 0, 0), Put("PNJ_Pos_laurence", -5, 0, 5),
                           Put("Pupitre", 1.5f, 1, 11, 1, 1, 1) };
        }
        Put("Entree_Bibliotheque", 0, 0, -10);
        // The legend door's zone around where players appear, the door within reach (4) of it: a player who cannot walk can say its keyword and cross it.
        Put("ZonePorte_Place", 0, 0.5f, 0, 4, 2, 4).AddComponent<Collider>();
        // The two details and the PNJ within reach (2.5) of the entrance, and the exit's zone around it: a player who cannot walk can click them.
        // Within reach too: the chest, its open lid (hidden), the lantern and the statue.
        Child(Put("Coffre_Ouvert", 0, 1, 2), "Couvercle", false);
        return new[] { Put("PNJ_Pos_gaspard", 0, 0, 2), Put("Fontaine", -1.5f, 1, 1, 2, 2, 2), Put("Affiche", 1.5f, 1, 1, 1, 2, 0.2f),
                       Put("Sortie_Bibliotheque", 0, 1.1f, -1.2f, 4, 2, 2), Put("PorteLegende_Place", 3, 0, 0),
                       Put("Coffre", 0, 1, 2), Put("Lanterne", -2, 1, 0, 0.5f, 0.5f, 0.5f), Put("Statue", 2, 1, 0, 0.5f, 2, 0.5f),
                       Put("PNJ_Pos_colette", -6, 0, 6) };
    }

    // The avatars (server: Creator, clients: Owner and Proxy, with their clothes' Customizer), the PNJs and the legend door.
    public static void Prefabs()
    {
        foreach (string sex in new[] { "Homme", "Femme" })
        {
            GameObject creator = Body(sex + "@Creator");
            creator.AddComponent<PlayerOnServer>().animController = creator.GetComponent<Animator>();
            creator.AddComponent<LocalChatServer>();
            GameObject owner = Chat(Body(sex + "@Owner")), proxy = Chat(Body(sex + "@Proxy"));
            Dress(owner.AddComponent<Customizer>());
            Dress(proxy.AddComponent<Customizer>());
            owner.AddComponent<PlayerOwner>().animController = owner.GetComponent<Animator>();
            proxy.AddComponent<PlayerProxy>().animController = proxy.GetComponent<Animator>();
        }
        foreach (string pnj in pnjs)
        {
            (pnjPrefabs[pnj + "@Owner"] = Body(pnj + "@Owner")).AddComponent<PNJOnServer>();
            GameObject proxy = pnjPrefabs[pnj + "@Proxy"] = Body(pnj + "@Proxy");
            proxy.AddComponent<AudioSource>();
            proxy.AddComponent<PNJOnProxy>().animController = proxy.GetComponent<Animator>();
        }
        made.Add(door = new GameObject("porte_de_legende"));
        door.AddComponent<AudioSource>();
        foreach (GameObject p in made) Engine.RegisterResource(p.name, p);
        made.Clear();
    }

    // Blank clothes, 8 of each piece; the Customizer shows the one worn.
    static void Dress(Customizer c)
    {
        GameObject[][] pieces = { c.tops = new GameObject[8], c.pants = new GameObject[8], c.shoes = new GameObject[8] };
        foreach (GameObject[] piece in pieces)
            for (int i = 0; i < piece.Length; i++) piece[i] = Child(c.gameObject, "Habit" + i, false);
    }

    static GameObject Body(string name)
    {
        var g = new GameObject(name);
        g.AddComponent<CharacterController>();
        g.AddComponent<Animator>();
        made.Add(g);
        return g;
    }

    // LocalChat, with its speech bubble's anchor and icon.
    static GameObject Chat(GameObject g)
    {
        LocalChat chat = g.AddComponent<LocalChat>();
        chat.dummyBulle = Child(g, "Bulle");
        chat.dummyBulle.transform.localPosition = new Vector3(0, 2, 0);
        chat.iconeToDisplay = Child(g, "Icone", false).AddComponent<UIBitmap>();
        return g;
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.SetActive(active);
        return g;
    }

    static GameObject Put(string name, float x, float y, float z, float sx = 1, float sy = 1, float sz = 1)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, z);
        g.transform.localScale = new Vector3(sx, sy, sz);
        return g;
    }
}
