// The lobby's scene: one object with the lobby's managers, linked as its inspector links them.
using UnityEngine;

/// <summary>
/// Registers scene 0 as "lobby". Each load of that scene runs its build, which puts every manager
/// on one GameObject and gives them references to one another.
/// </summary>
public static class LobbyScene
{
    public static void Register()
    {
        Engine.RegisterScene(0, "lobby", () =>
        {
            var g = new GameObject("Lobby");
            LobbyManager lobby = g.AddComponent<LobbyManager>();
            AccountManager accounts = g.AddComponent<AccountManager>();
            g.AddComponent<RoomManager>().firstRoomId = 1;
            GroupManager groups = g.AddComponent<GroupManager>();
            QuestManager quests = g.AddComponent<QuestManager>();
            ObjectManager objects = g.AddComponent<ObjectManager>();
            g.AddComponent<InternMailManager>();
            g.AddComponent<PartageManager>();
            PNJManager pnj = g.AddComponent<PNJManager>();
            // The engine holds back Awake and OnEnable until the scene's build is done, so these
            // links are set before any manager's Awake runs.
            lobby.objMan = accounts.objMan = objects;
            accounts.groupMan = groups;
            objects.lobbyManager = lobby;
            objects.questMan = pnj.questMan = quests;
            pnj.accounts = accounts;
        });
    }
}
