/*
 * Loads and stores the game server's persistent data in MySQL: accounts, groups, mail, locations,
 * dialogues, events and quests, objects, doors, shared messages and major events. Most methods are
 * iterators that open their own connection, start a command with a Begin call, yield its
 * IAsyncResult, then finish with the matching End call, so they must be stepped to the end for
 * rows to be delivered. Rows reach caller delegates one at a time, and any completion delegate
 * fires after the last query. The three location lookups block instead. Multi-query methods reuse
 * one command, so earlier parameters stay attached to later statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using uLink;

using UnityEngine;

using MySql.Data.MySqlClient;

/// <summary>
/// Holds no state apart from the connection string. Each method builds its own MySqlCommand and
/// MySqlConnection inside using blocks, so the connection is disposed even when a read throws. No
/// connection or reader is shared between two calls that run at the same time.
/// </summary>
public static class MySQLAccess
{
    /// <summary>
    /// Receives one PlayerInfo per utilisateur row during GetAllPublicPlayerInfo, in the order the
    /// server returns the rows.
    /// </summary>
    public delegate void AddAccount(TeltaLor.PlayerInfo player);

    /// <summary>
    /// Called once per realise_quete row whose column 4 is non-null; the state arrives as the
    /// stored integer cast to QuestState.
    /// </summary>
    public delegate void AddQuestToPlayerDelegate(int playerId, int idQuest, GalvinorQuest.QuestState etat, bool active, bool show);

    /// <summary>
    /// Called per realise_evenement row in ascending time order; originalPlayer is the source
    /// player's id as stored in the row.
    /// </summary>
    public delegate void AddEventToPlayerDelegate(int playerId, int idEvent, int originalPlayer, DateTime date);

    public delegate void AddQuestCallback(GalvinorQuest.Quest q);

    /// <summary>
    /// Receives each but_quete pairing of a quest id with a goal event id.
    /// </summary>
    public delegate void AddQuestsGoalsCallback(int idQuest, int idEvent);
    /// <summary>
    /// Read once, when the class is first used, from the DB_CONNECTION environment variable; the
    /// inline literal applies only when that variable is unset. Every method opens its connection
    /// with this string.
    /// </summary>
    private static string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION") ?? "server=GO;uid=AWAY;pwd=CURIOUS;database=GUY;";

    public delegate void AddEventCallback(GalvinorQuest.Event e);

    public delegate void ObjectToPlayer(int idPlayer, int idObject, bool fitted);

    /// <summary>
    /// Completion callback of GetAllEventsAndQuests. That method passes BDDError.Success when it
    /// reaches its end; a failing query throws out of the enumerator instead, so the callback is
    /// not reached.
    /// </summary>
    public delegate void OnRequestEnd(BDDError error);

    public delegate void OnLoginRequestEnd(string pseudo, string idRequest, BDDError error);

    /// <summary>
    /// Result of AddUtilisateur. The PlayerInfo passed back carries the database id read after the
    /// insert, on both the success branch and the failure branch.
    /// </summary>
    public delegate void OnCreateUserRequestEnd(string idRequest, NewAccountErrorCode errorCode, TeltaLor.PlayerInfo p = null);

    public delegate void OnPlayerListRequestEnd(BDDError error);

    public delegate void OnGroupListRequestEnd(BDDError error);

    public delegate void AddGroup(TeltaLor.Group grp);

    public delegate void AddGroupInvitationRequest(int idPlayer, int idGroup);

    public delegate void AddGroupLog(string log, int idGroup);

    /// <summary>
    /// Used by GetAllMessagePlayer with the default error value; it receives each mail together
    /// with the account whose inbox is being loaded.
    /// </summary>
    public delegate void SendMessage(SelleDex.InternMail mail, GalvinorAccount account, BDDError error = BDDError.Success);

    /// <summary>
    /// Completion callback for the group edits. The request object is passed back so the caller can
    /// read the values the stored procedure wrote into it, such as parameter4.
    /// </summary>
    public delegate void EditGroupEnd(GroupSeqEvent requestEvent, BDDError error);

    /// <summary>
    /// Reports the end of SendMail to the sender; SendMail passes true whenever it reaches its end.
    /// </summary>
    public delegate void SendMailResult(GalvinorAccount sender, bool sent);

    /// <summary>
    /// Called once for each recipient the sendMail procedure accepted, with that recipient's own
    /// message reference.
    /// </summary>
    public delegate void TransferMail(GalvinorAccount dest, SelleDex.InternMail mail, int mailRef);

    public delegate void ShopObjectsLoaded(BDDError error);

    public delegate void GetGameCharacterInfosDelegate();

    public delegate void AddShopObject(TalnoNor.ShopObject obj);

    
    public delegate void PortesLoaded(BDDError error);

    public delegate void AddPorte(PorteDeLegende obj);
    
    public delegate void InteractiveObjectsLoaded(BDDError error);

    public delegate void AddInteractiveObject(InteractiveObject obj);

    public delegate void AddTeleportEv(int idEv, int idLieu);

    /// <summary>
    /// Receives one joined embranchement row. The names arrive as room French, room English,
    /// monument French, monument English, and each English value has already been replaced by the
    /// French one when it was empty.
    /// </summary>
    public delegate void AddMajorEvent(int id, int idEvenement, int idPorte, int idDepart, string salle_fr, string salle_en, string monument_fr, string monument_en, int idArrivee, string refArrivee, int idDesactive);

    /// <summary>
    /// Receives one embranchement_encours row; r1 to r4 are the four class answers in the order
    /// aventurier, erudit, technophile, reporter, as the query selects them.
    /// </summary>
    public delegate void AddMajorEventEncours(int id, int idMajorEvent, int idGroupe, int idPlayer, DateTime date, int r1, int r2, int r3, int r4, int etat);

    /// <summary>
    /// ou is the boolean third column of evenement_requis, passed through unchanged.
    /// </summary>
    public delegate void AddRequiredEvent(int idEv, int idRequis, bool ou);

    public delegate void AddEventObject(int idEv, int idObjet);

    
    public delegate void VotePartageMessageDelegate();

    public delegate void GetPartageInfosDelegate();

    public delegate void AddPartageInfosDelegate(GarmeRix.PartageMessage messageInfo);

    public delegate void GetLocationResult(bool res);

    public delegate void MajorEventLauncher(QuestManager.CurrentMajorEvent majorEvent);

    /// <summary>
    /// Streams four tables in sequence over one connection. Every utilisateur row becomes a
    /// PlayerInfo passed to addfunction. Then realise_evenement rows go to addEventFunction,
    /// realise_quete rows to addQuestFunction and possede_objet rows to addObjectToPlayer. Accounts
    /// are delivered before any event, quest or object, so those callbacks can look players up by
    /// id. response receives Success only after the last reader closes; a failing query throws out
    /// of the enumerator and response is never called.
    /// </summary>
    public static IEnumerator GetAllPublicPlayerInfo(AddAccount addfunction, AddEventToPlayerDelegate addEventFunction, AddQuestToPlayerDelegate addQuestFunction, ObjectToPlayer addObjectToPlayer, OnPlayerListRequestEnd response)
    {
        // SELECT * ties the reads below to the column order of utilisateur; columns 8 and 17 are
        // not read here.
        string query = "SELECT * FROM utilisateur";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                // The command is only started here. EndExecuteReader below waits for it if it has
                // not finished yet, so the yield lets whatever steps the enumerator do other work
                // first.
                var async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async))
                {
                    while (reader.Read())
                    {
                        TeltaLor.PlayerInfo p = new TeltaLor.PlayerInfo();
                        // Each column is read only when non-null, so a null leaves the PlayerInfo
                        // field at whatever value its constructor set.
                        if (!reader.IsDBNull(0))
                        {
                            p.PlayerId = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            p.Name = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            p.LoginDisplay = reader.GetString(2);
                        }
                        if(!reader.IsDBNull(3))
                        {
                            p.Email = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4))
                        {
                            p.ParrainId = reader.GetInt32(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            p.Prestige = reader.GetInt32(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            p.Ecus = reader.GetInt32(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            p.Type =(TeltaLor.PlayerClassType) reader.GetInt32(7);
                        }
                        // Column 9 is a boolean flag: true maps to Femme and false to Homme; a
                        // null leaves Gender untouched.
                        if (!reader.IsDBNull(9))
                        {
                            if (reader.GetBoolean(9))
                            {
                                p.Gender = TeltaLor.PlayerGender.Femme;
                            }
                            else
                            {
                                p.Gender = TeltaLor.PlayerGender.Homme;
                            }
                        }
                        if (!reader.IsDBNull(10))
                        {
                            p.Password = reader.GetString(10);
                        }
                        if (!reader.IsDBNull(11))
                        {
                            p.Description = reader.GetString(11);
                        }
                        if (!reader.IsDBNull(12))
                        {
                            p.ChangeClasseNb = reader.GetInt32(12);
                        }
                        if (!reader.IsDBNull(13))
                        {
                            p.Ip = reader.GetString(13);
                        }
                        if (!reader.IsDBNull(14))
                        {
                            p.IsChef = reader.GetBoolean(14);
                        }
                        if (!reader.IsDBNull(15))
                        {
                            p.GroupId = reader.GetInt32(15);
                        }
                        if (!reader.IsDBNull(16))
                        {
                            p.Room = reader.GetInt32(16);
                        }
                        if (!reader.IsDBNull(18))
                        {
                            p.skin = reader.GetInt32(18);
                        }
                        if (!reader.IsDBNull(19))
                        {
                            p.hair = reader.GetInt32(19);
                        }
                        if (!reader.IsDBNull(20))
                        {
                            p.top = reader.GetInt32(20);
                        }
                        if (!reader.IsDBNull(21))
                        {
                            p.pants = reader.GetInt32(21);
                        }
                        if (!reader.IsDBNull(22))
                        {
                            p.shoes = reader.GetInt32(22);
                        }
                        if (!reader.IsDBNull(23))
                        {
                            p.LastPartageVote = reader.GetDateTime(23);
                        }

                        // Called once per row, before any event, quest or object of that player is
                        // delivered.
                        addfunction(p);
                    }
                }

                //ADD EVENTS TO PLAYER
                query = "SELECT * FROM realise_evenement ORDER BY temps ASC";
                // Reusing the command keeps the same open connection; this query has no
                // parameters, so nothing carries over. Ordering by temps means each player's
                // events reach addEventFunction oldest first.
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async))
                {
                    // These ids are declared outside the loop, so a null id column keeps the value
                    // read for the previous row; for the first row they start at -1.
                    int idUser = -1;
                    int idEvent = -1;
                    int idOriginalPlayer = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            idUser = reader.GetInt32(0);
                        }

                        if (!reader.IsDBNull(1))
                        {
                            idEvent = reader.GetInt32(1);
                        }

                        if (!reader.IsDBNull(2))
                        {
                            idOriginalPlayer = reader.GetInt32(2);
                        }

                        // A row is forwarded only when its date is non-null; rows with a null date
                        // are skipped entirely.
                        if (!reader.IsDBNull(3))
                        {
                            DateTime date = reader.GetDateTime(3);
                            addEventFunction(idUser, idEvent, idOriginalPlayer, date);
                        }
                    }
                }

                //ADD QUESTS TO PLAYER
                query = "SELECT * FROM realise_quete";
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async))
                {
                    // As with events, these locals persist across rows. etat starts as Ongoing,
                    // active as false and show as true, and a null column reuses the previous
                    // row's value.
                    int idUser = -1;
                    int idQuete = -1;
                    GalvinorQuest.QuestState etat = GalvinorQuest.QuestState.Ongoing;
                    bool active = false;
                    bool show = true;
                    while (reader.Read()) 
                    {
                        if (!reader.IsDBNull(0))
                        {
                            idUser = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            idQuete = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            active = reader.GetBoolean(3);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            etat = (GalvinorQuest.QuestState)reader.GetInt32(2);
                        }
                        // Only rows with a non-null column 4 reach addQuestFunction, so a quest
                        // row whose show flag is null is dropped.
                        if (!reader.IsDBNull(4)) {
                            show = reader.GetBoolean(4);
                            addQuestFunction(idUser, idQuete, etat, active, show);
                        }
                    }
                }

                //ADD OBJECTS TO PLAYER
                query = "SELECT * FROM possede_objet";
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async))
                {
                    // Unlike the event and quest loops, every object row is forwarded, even one
                    // with null columns; those take the previous row's values or the -1 and false
                    // starting values.
                    int idUser = -1;
                    int idObject = -1;
                    bool equipe = false;

                    while (reader.Read())
                    {

                        if (!reader.IsDBNull(0))
                        {
                            idUser = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            idObject = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            equipe = reader.GetBoolean(2);
                        }

                        addObjectToPlayer(idUser, idObject, equipe);
                    }
                }

                // Closing here, before response, releases the connection before the callback runs;
                // on an exception the using block closes it instead.
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    /// <summary>
    /// Creates an account in three steps on one connection. It inserts the utilisateur row, reads
    /// its id back by login into p.PlayerId, then inserts the player's starting objects as
    /// equipped. Prestige, ecus, class-change count and chef start at 0 and id_Groupe at -1; these
    /// are fixed in the SQL, not taken from p. Success depends only on the first insert affecting
    /// exactly one row; the object insert's row count is discarded.
    /// </summary>
    public static IEnumerator AddUtilisateur(TeltaLor.PlayerInfo p, string idRequest, OnCreateUserRequestEnd response)
    {
        int rowNb = -1;
        const string query = "INSERT INTO utilisateur (login, loginDisplay, mail, parrain, prestige, ecus, classe, adn, feminin, mdp, description, nbChangementClasse, ip, chef, id_Groupe, id_lieu, skin, hair, top, pants, shoes) VALUES (@LoginClient, @loginDisplay, @mail, @parrain, 0, 0, @classe, @adn, @feminin, @mdp, @description, 0, @ip, 0, -1, @room,@skin, @hair, @top, @pants, @shoes)";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                command.Parameters.AddWithValue("@loginClient", p.Name);
                command.Parameters.AddWithValue("@loginDisplay", p.LoginDisplay);
                command.Parameters.AddWithValue("@mail", p.Email);
                command.Parameters.AddWithValue("@parrain", p.ParrainId);
                command.Parameters.AddWithValue("@classe", (int)p.Type);
                command.Parameters.AddWithValue("@adn", (int)p.Color);
                command.Parameters.AddWithValue("@feminin", (int)p.Gender);
                command.Parameters.AddWithValue("@mdp", p.Password);
                command.Parameters.AddWithValue("@description", p.Description);
                command.Parameters.AddWithValue("@ip", p.Ip);
                command.Parameters.AddWithValue("@room", p.Room);
                command.Parameters.AddWithValue("@skin", p.skin);
                command.Parameters.AddWithValue("@hair", p.hair);
                command.Parameters.AddWithValue("@top", p.top);
                command.Parameters.AddWithValue("@pants", p.pants);
                command.Parameters.AddWithValue("@shoes", p.shoes);

                // rowNb captures only this first insert, and it alone later selects Success or
                // Unknown.
                var async = command.BeginExecuteNonQuery();
                yield return async;
                rowNb = command.EndExecuteNonQuery(async);

                // Retrieve the player id created in the database
                const string queryId = "SELECT id FROM utilisateur WHERE login=@login";
                // The command is reused, so the insert's parameters stay attached while @login is
                // added; the SELECT refers only to @login. If several rows share the login,
                // p.PlayerId ends at the last one returned; if none match, p.PlayerId keeps its
                // earlier value.
                command.CommandText = queryId;
                command.Parameters.AddWithValue("@login",p.Name);
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            p.PlayerId = reader.GetInt32(0);
                        }
                    }
                }
                // Builds one multi-row INSERT IGNORE with every row marked equipped. For three
                // objects the text ends VALUES (@objPlayerId,@obj0,1), (@objPlayerId,@obj1,1),
                // (@objPlayerId,@obj2,1). INSERT IGNORE skips rows whose key already exists
                // instead of failing the whole statement.
                string queryobj = "INSERT IGNORE possede_objet (id, id_Objet_d_inventaire, equipe) VALUES (@objPlayerId,@obj0,1)";
                for(int i=1;i<p.objects.Count;i++)
                {
                    queryobj = queryobj + ", (@objPlayerId,@obj" + i + ",1)";
                }
                // p.PlayerId must already hold the id read above, because its value is captured
                // when the parameter is added.
                command.Parameters.AddWithValue("@objPlayerId", p.PlayerId);
                for (int i = 0; i < p.objects.Count; i++)
                {
                    command.Parameters.AddWithValue("@obj" + i, p.objects[i]);
                }

                command.CommandText = queryobj;
                async = command.BeginExecuteNonQuery();
                yield return async;

                command.EndExecuteNonQuery(async);

                command.Connection.Close();
            }
        }

        // response is called on both branches with p, so the caller always learns the outcome;
        // only the log level and the error code differ.
        if (rowNb == 1)
        {
            Debug.Log("User added in database.");
            response(idRequest, NewAccountErrorCode.Success, p);
        }
        else
        {
            Debug.LogWarning("User not added in database.");
            response(idRequest, NewAccountErrorCode.Unknown, p);
        }
    }
    /// <summary>
    /// Overwrites one player's description by id and only logs the outcome; there is no callback.
    /// Any count other than 1, such as 0 for an unknown id, produces the warning.
    /// </summary>
    public static IEnumerator EditDescriptionPlayer(int playerId, string desc)
    {
        string query = "UPDATE utilisateur SET description=@desc WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@desc", desc);
                command.Parameters.AddWithValue("@id", playerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User descr modified in database.");
        }
        else
        {
            Debug.LogWarning("User desc NOT modified in database. Player id : " + playerId);
        }
    }

    /// <summary>
    /// Builds a Group per groupe row in id order, passes each to addFunction, then calls response
    /// with Success.
    /// </summary>
    public static IEnumerator GetAllPublicGroups(AddGroup addFunction, OnGroupListRequestEnd response)
    {	
        const string query = "SELECT * FROM groupe ORDER BY id";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        TeltaLor.Group grp = new TeltaLor.Group();
                        if (!reader.IsDBNull(0))
                        {
                            grp.data.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            grp.data.name = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            grp.data.prestige = reader.GetInt32(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            grp.data.description = reader.GetString(3);
                        }
                        // Act and chapter are not read from this table; every loaded group starts
                        // at act 1, chapter 1.
                        grp.data.acte = 1;
                        grp.data.chapitre = 1;
                        // Column 4 is the time of the last exclusion; when it is null the field
                        // keeps its default.
                        if (!reader.IsDBNull(4))
                        {
                            grp.derniereExclusion = reader.GetDateTime(4);
                        }

                        addFunction(grp);
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    /// <summary>
    /// Forwards each pending join request as a player id and group id pair. Rows with either id
    /// null are skipped rather than passed half-filled.
    /// </summary>
    public static IEnumerator GetAllGroupeInvitationRequest(AddGroupInvitationRequest addFunction, OnGroupListRequestEnd response)
    {
        const string query = "SELECT * FROM demandeARejoindre ORDER BY id_groupe";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        if(!reader.IsDBNull(0) && !reader.IsDBNull(1))
                        {
                            int playerID = reader.GetInt32(0);
                            int grpID = reader.GetInt32(1);
                            addFunction(playerID, grpID);
                        }
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    /// <summary>
    /// Each log line joins columns 1 and 2 with " - ", so "a" and "b" give "a - b", and is tagged
    /// with the group id in column 3. Rows missing any of the three columns are skipped.
    /// </summary>
    public static IEnumerator GetAllGroupLog(AddGroupLog addFunction, OnGroupListRequestEnd response)
    {
        const string query = "SELECT * FROM log_groupe ORDER BY id_groupe";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        if(!reader.IsDBNull(1) && !reader.IsDBNull(2) && !reader.IsDBNull(3))
                        {
                            string log = reader.GetString(1);
                            log+= " - " + reader.GetString(2);
                            int grpID = reader.GetInt32(3);
                            addFunction(log, grpID);
                        }
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    public static IEnumerator CreateGroup(GroupSeqEvent request, EditGroupEnd response)
    {
        int res=-1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.Connection.Open();

                command.CommandText = "create_group";
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@idUtilisateur",request.sender.player.PlayerId);
                command.Parameters["@idUtilisateur"].Direction = System.Data.ParameterDirection.Input;

                command.Parameters.AddWithValue("@groupName", request.parameter);
                command.Parameters["@groupName"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@description", request.parameter2);
                command.Parameters["@description"].Direction = System.Data.ParameterDirection.Input;
                // The Output direction is what matters for @res: the procedure fills it, and its
                // Value is read after EndExecuteNonQuery.
                command.Parameters.AddWithValue("@res", MySqlDbType.Int32);
                command.Parameters["@res"].Direction = System.Data.ParameterDirection.Output;

                var async = command.BeginExecuteNonQuery();
                yield return async;
                command.EndExecuteNonQuery(async);
                // Convert.ToInt32 turns the returned value into the result code; a DBNull value
                // here makes the conversion throw.
                res = Convert.ToInt32(command.Parameters["@res"].Value);
                
                command.Connection.Close();
            }
        }

        request.parameter4 = res;
        // -1, -2 and -3 are failure codes reported as Unknown; the logs name them as generic
        // failure, member already in a group and name already taken. Any other value counts as
        // success, although it is also logged at error level.
        switch (res)
        {
            case -1:
                Debug.LogError("Group creation failed in database.");
                response(request, BDDError.Unknown);
                break;
            case -2:
                Debug.LogError("User already in group");
                response(request, BDDError.Unknown);
                break;
            case -3:
                Debug.LogError("Group already existing in database.");
                response(request, BDDError.Unknown);
                break;
            default:
                Debug.LogError("Group created  in database.");
                response(request, BDDError.Success);
                break;
        }
    }


    /// <summary>
    /// Overwrites a group's description by id and only logs whether exactly one row was affected;
    /// no callback is made.
    /// </summary>
    public static IEnumerator EditDescriptionGroup(int grpId, string txt)
    {
        int rowNb = -1;
        string query = "UPDATE groupe SET description=@description WHERE id=@idGroup";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@description", txt);
                command.Parameters.AddWithValue("@idGroup", grpId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Group description updated in database.");
        }
        else
        {
            Debug.LogWarning("Group description update failed in database.");
        }
    }

    public static IEnumerator QuitGroup(GroupSeqEvent request, EditGroupEnd response)
    {
        int res = 0;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.Connection.Open();

                command.CommandText = "quit_group";
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@id_group", request.grp.data.id);
                command.Parameters["@id_group"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@id_utilisateur", request.sender.player.PlayerId);
                command.Parameters["@id_utilisateur"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@res", MySqlDbType.Int32);
                command.Parameters["@res"].Direction = System.Data.ParameterDirection.Output;
                command.Parameters.AddWithValue("@newChief", MySqlDbType.Int32);
                command.Parameters["@newChief"].Direction = System.Data.ParameterDirection.Output;

                var async = command.BeginExecuteNonQuery();
                yield return async;
                command.EndExecuteNonQuery(async);
                res = Convert.ToInt32(command.Parameters["@res"].Value);
                // Logs the raw code at error level before it is interpreted.
                Debug.LogError(res);

                // Set before the switch, so the callback receives the new chief id even on
                // failure.
                request.parameter4 = Convert.ToInt32(command.Parameters["@newChief"].Value);

                command.Connection.Close();
            }
        }
        switch (res)
        {
            case 1:
                Debug.Log("Group quited  in database.");
                response(request, BDDError.Success);
                break;
            case 2:
                Debug.Log("Group quited and new chief selected in database.");
                response(request, BDDError.Success);
                break;           
            case 3:
                Debug.Log("Group quited and deleted in database.");
                response(request, BDDError.Success);
                break;
            default:
                Debug.LogWarning("Group quit failed in database.");
                response(request, BDDError.Unknown);
                break;
        }
    }

    public static IEnumerator ExcludeFromGroup(GroupSeqEvent request, EditGroupEnd response)
    {
        int res = 0;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.Connection.Open();

                command.CommandText = "exclude_from_group";
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@id_groupe", request.grp.data.id);
                command.Parameters["@id_groupe"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@id_utilisateur", request.otherUser.player.PlayerId);
                command.Parameters["@id_utilisateur"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@minDate", 7);
                command.Parameters["@minDate"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@res", MySqlDbType.Int32);
                command.Parameters["@res"].Direction = System.Data.ParameterDirection.Output;

                var async = command.BeginExecuteNonQuery();
                yield return async;
                command.EndExecuteNonQuery(async);
                res = Convert.ToInt32(command.Parameters["@res"].Value);

                command.Connection.Close();
            }
        }

        if (res == 1)
        {
            Debug.Log("Group exclusion updated in database.");
            response(request, BDDError.Success);
        }
        else
        {
            Debug.LogWarning("Group exclusion update failed in database.");
            response(request, BDDError.Unknown);
        }
    }

    public static IEnumerator JoinGroup(GroupSeqEvent request, EditGroupEnd response)
    {
        int res = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.Connection.Open();

                command.CommandText = "JoinGroup";
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@idMessage",request.parameter4);
                command.Parameters["@idMessage"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@idGroup", request.grp.data.id);
                command.Parameters["@idGroup"].Direction = System.Data.ParameterDirection.Input;
                // The target user is otherUser when one is set, else the sender; with otherUser
                // null, the sender's own id is sent.
                command.Parameters.AddWithValue("@idUtilisateur",(request.otherUser ?? request.sender).player.PlayerId);
                command.Parameters["@idUtilisateur"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@isJoining", request.type == GroupSeqEvent.EventType.AccepteGroupe || request.type == GroupSeqEvent.EventType.AccepteJoueur);
                command.Parameters["@isJoining"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@res", MySqlDbType.Int32);
                command.Parameters["@res"].Direction = System.Data.ParameterDirection.Output;

                var async = command.BeginExecuteNonQuery();
                yield return async;
                command.EndExecuteNonQuery(async);
                res = Convert.ToInt32(command.Parameters["@res"].Value);

                command.Connection.Close();
            }
        }
        if (res == 1)
        {
            Debug.Log("Join Group ok in database.");
            response(request,BDDError.Success);
        }
        else
        {
            Debug.LogWarning("Join Group failed in database.");
            response(request, BDDError.Unknown);
        }
    }

    // Demande d'adhésion de request.sender au groupe request.grp
    public static IEnumerator AddGroupRequest(GroupSeqEvent request, EditGroupEnd response)
    {
        int rowNb = -1;
        const string query = "INSERT IGNORE INTO demandeARejoindre (id_utilisateur, id_groupe) VALUES (@idUtilisateur, @idGroup)";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUtilisateur", request.sender.player.PlayerId);
                command.Parameters.AddWithValue("@idGroup", request.grp.data.id);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Group request added in database.");
            response(request, BDDError.Success);
        }
        else
        {
            Debug.LogWarning("Group request NOT added in database.");
            response(request, BDDError.Unknown);
        }
    }

    /// <summary>
    /// Loads the inbox of one account and calls sendMessage for each mail. There is no completion
    /// callback, so the end is known only when the enumerator finishes.
    /// </summary>
    public static IEnumerator GetAllMessagePlayer(GalvinorAccount account, SendMessage sendMessage)
    {
        // Returns one row per message_ref addressed to @user that is not flagged supprime. The
        // derived table destList joins every recipient of those same messages and GROUP_CONCATs
        // their logins, so destination lists all recipients, such as "a,b" for a mail sent to two
        // players. The inner join on the sender drops any message whose source id matches no
        // utilisateur row.
        string query = "SELECT ref.id, user.login As sender, destList.dest, mess.objet, mess.corps_de_texte, mess.sendDate, ref.lu, mess.id_Groupe\n" +
                        "FROM message_ref As ref \n" +
                        "LEFT JOIN messagerie As mess ON mess.id = ref.id_message\n" +
                        "LEFT JOIN (SELECT message_ref.id_message, GROUP_CONCAT(utilisateur.login) As dest \n" +
                            "\t\t\tFROM message_ref JOIN utilisateur ON utilisateur.id = id_destinataire \n" +
                            "\t\t\tWHERE id_message IN (SELECT id_message FROM message_ref WHERE id_destinataire = @user) \n" +
                            "\t\t\tGROUP BY message_ref.id_message) As destList \n" +
                        "ON destList.id_message = ref.id_message\n" +
                        "JOIN utilisateur As user ON mess.id_utilisateur_source = user.id\n" +
                        "WHERE ref.id_destinataire = @user AND NOT ref.supprime;";

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                command.Parameters.AddWithValue("@user", account.player.PlayerId);
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        // Column 0 is the message_ref id, not the message id, so mail.id
                        // identifies this recipient's copy; SetReadMailState and
                        // SetDeleteMailState select rows by this same id.
                        SelleDex.InternMail mail = new SelleDex.InternMail();
                        if (!reader.IsDBNull(0))
                        {
                            mail.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            mail.source = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            mail.destination = reader.GetString(2);
                        }

                        if (!reader.IsDBNull(3))
                        {
                            mail.mailObject = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4))
                        {
                            mail.mailText = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            mail.date = reader.GetDateTime(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            mail.read = reader.GetBoolean(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            mail.groupLinked = reader.GetInt32(7);
                        }
                        sendMessage(mail, account);
                    }
                }

                command.Connection.Close();
            }
        }
    }

    /// <summary>
    /// Sets the lu flag on one message_ref row, but only if it belongs to idUser; a mail id from
    /// another inbox matches nothing and produces the warning.
    /// </summary>
    public static IEnumerator SetReadMailState(int mailID, int idUser, bool stateMail)
    {
        int rowNb = -1;
        string query = "UPDATE message_ref SET lu = @stateMail WHERE id = @mailId AND id_destinataire = @id_dest";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@stateMail", stateMail);
                command.Parameters.AddWithValue("@mailId", mailID);
                command.Parameters.AddWithValue("@id_dest", idUser);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Mail set to read in database.");
        }
        else
        {
            Debug.LogWarning("Mail failed to set read in database.");
        }
    }

    /// <summary>
    /// Flags one recipient's copy as deleted rather than removing it; the row stays in the table,
    /// and GetAllMessagePlayer filters it out because of NOT ref.supprime. The owner check works as
    /// in SetReadMailState.
    /// </summary>
    public static IEnumerator SetDeleteMailState(int mailID, int idUser, bool deleteState)
    {
        int rowNb = 0;
        string query = "UPDATE message_ref SET supprime = @deleteState WHERE id = @mailId AND id_destinataire = @id_dest";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@deleteState", deleteState);
                command.Parameters.AddWithValue("@mailId", mailID);
                command.Parameters.AddWithValue("@id_dest", idUser);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Mail set to delete in database.");
        }
        else
        {
            Debug.LogWarning("Mail failed to set delete in database.");
        }
    }

    public static IEnumerator SendMail(List<GalvinorAccount> dest, string destStr, string obj, string mailText, int linkedGrp, GalvinorAccount sender, TransferMail sendMail, SendMailResult response)
    {
        Debug.LogError("Start to Sendmail");
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.Connection.Open();

                command.CommandText = "sendMail";
                command.CommandType = System.Data.CommandType.StoredProcedure;

                command.Parameters.AddWithValue("@inSourceMail", sender.player.PlayerId);
                command.Parameters["@inSourceMail"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@inObjet", obj);
                command.Parameters["@inObjet"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@inMail", mailText);
                command.Parameters["@inMail"].Direction = System.Data.ParameterDirection.Input;
                command.Parameters.AddWithValue("@inGroup", linkedGrp);
                command.Parameters["@inGroup"].Direction = System.Data.ParameterDirection.Input;
                // dest must hold at least ten entries, because slots 0 to 9 are indexed directly;
                // a null slot is sent as -1. Slot i becomes parameter @dest_mail(i+1), so dest[0]
                // goes to @dest_mail1.
                for (int i = 0; i < 10; i++)
                {
                    if (dest[i] != null)
                    {
                        command.Parameters.AddWithValue("@dest_mail" + (i + 1), dest[i].player.PlayerId);
                    }
                    else
                    {
                        command.Parameters.AddWithValue("@dest_mail" + (i + 1), -1);
                    }
                    // InputOutput lets the procedure replace each recipient id with that
                    // recipient's message reference, which the loop below reads back.
                    command.Parameters["@dest_mail" + (i + 1)].Direction = System.Data.ParameterDirection.InputOutput;

                }
                MySqlParameter dte = new MySqlParameter("@outDate", MySqlDbType.DateTime);
                dte.Direction = System.Data.ParameterDirection.Output;
                command.Parameters.Add(dte);

                var async = command.BeginExecuteNonQuery();
                yield return async;
                command.EndExecuteNonQuery(async);

                DateTime date = Convert.ToDateTime(command.Parameters["@outDate"].Value);
                // id stays -1 because each recipient's reference travels separately as mailRef.
                // source uses the sender's display login.
                SelleDex.InternMail mail = new SelleDex.InternMail();
                mail.date = date;
                mail.id = -1;
                mail.mailObject = obj;
                mail.mailText = mailText;
                mail.read = false;
                mail.source = sender.player.LoginDisplay;
                mail.destination = destStr;
                mail.groupLinked = linkedGrp;

                // A reference of -1 means no copy exists for that slot, either because the slot
                // was null or because the procedure returned -1; such slots get no sendMail call.
                // The same mail instance is passed to every recipient.
                for (int i = 0; i < 10; i++)
                {

                    int mailRef = Convert.ToInt32(command.Parameters["@dest_mail" + (i + 1)].Value);
                    if (mailRef != -1)
                    {
                        sendMail(dest[i], mail, mailRef);
                    }

                }
                command.Connection.Close();
            }
        }
        // Reached only if no call above threw, so true means the procedure ran, not that any
        // recipient received the mail.
        response(sender,true);
    }

    /// <summary>
    /// Rebuilds list from the lieu table, keyed by LevelID, then forwards every valid voyage_lieu
    /// pair to addTeleport and finally sets state to Success. Unlike the iterator methods it
    /// blocks, because EndExecuteReader follows BeginExecuteReader directly. list is cleared first,
    /// so a failure part-way leaves only the locations read so far, and state keeps its previous
    /// value on an exception.
    /// </summary>
    public static void GetAllGalvinorLocation(Dictionary<int, GalvinorLocation> list, ref AllLocationState state, AddTeleportEv addTeleport)
    {
        list.Clear();

        string queryLieu = "SELECT * FROM lieu";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = queryLieu;
                command.Connection.Open();
                var result = command.BeginExecuteReader();
                using (MySqlDataReader reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        GalvinorLocation ol = new GalvinorLocation();
                        if (!reader.IsDBNull(0))
                        {
                            ol.LevelID = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            ol.name[0] = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            ol.monument[0] = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            // A true flag in column 3 makes the room FREE and false makes it
                            // GROUP; a null keeps the constructed type.
                            if (reader.GetBoolean(3))
                            {
                                ol.Type = RoomType.FREE;
                            }
                            else
                            {
                                ol.Type = RoomType.GROUP;
                            }
                        }
                        if (!reader.IsDBNull(4))
                        {
                            ol.MaxPlayers = reader.GetInt32(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            ol.Mdl = reader.GetInt32(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            ol.Trigger = reader.GetInt32(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            // An empty English name falls back to the French one in name[0]; a
                            // null column leaves name[1] as constructed.
                            string nameEN = reader.GetString(7);
                            if (nameEN != string.Empty)
                            {
                                ol.name[1] = nameEN;
                            }
                            else
                            {
                                ol.name[1] = ol.name[0];
                            }
                        }
                        if (!reader.IsDBNull(8))
                        {
                            string monumentEN = reader.GetString(8);
                            if (monumentEN != string.Empty)
                            {
                                ol.monument[1] = monumentEN;
                            }
                            else
                            {
                                ol.monument[1] = ol.monument[0];
                            }
                        }
                        // Called after both languages are filled in, so the instance name is
                        // derived from the final values.
                        ol.GenerateGameInstanceName();
                        // Dictionary.Add throws on a repeated LevelID, which ends the load.
                        list.Add(ol.LevelID, ol);
                    }
                }

                // The second query reuses the open connection; it has no parameters.
                queryLieu = "SELECT * FROM voyage_lieu";
                command.CommandText = queryLieu;
                result = command.BeginExecuteReader();
                using (MySqlDataReader reader2 = command.EndExecuteReader(result))
                {
                    while (reader2.Read())
                    {
                        int idEv = -1;
                        int idLieu = -1;
                        if (!reader2.IsDBNull(0))
                        {
                            idEv = reader2.GetInt32(0);
                        }
                        if (!reader2.IsDBNull(1))
                        {
                            idLieu = reader2.GetInt32(1);
                        }
                        // Rows with either column null stay at -1 and are skipped; a stored -1 is
                        // treated as missing too.
                        if (idEv != -1 && idLieu != -1)
                        {
                            addTeleport(idEv, idLieu);
                        }
                    }
                }
                command.Connection.Close();
                state = AllLocationState.Success;
                Debug.LogError("All locations loaded");
            }
        }
    }

    /// <summary>
    /// Blocking lookup of one location: reads the lieu row whose id_lieu is idLieu and fills a new
    /// GalvinorLocation the same way GetAllGalvinorLocation does. Returns null when no row matches;
    /// if several matched, each would overwrite the fields in turn.
    /// </summary>
    public static GalvinorLocation GetGalvinorLocation (int idLieu)
    {
        bool oneLocationMatch = false;
        GalvinorLocation ret = new GalvinorLocation();
        string queryLieu = "SELECT * FROM lieu where id_lieu=@idLieu";

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = queryLieu;
                command.Connection.Open();
                command.Parameters.AddWithValue("@idLieu", idLieu);
                var result = command.BeginExecuteReader();
                using (MySqlDataReader reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            ret.LevelID = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            ret.name[0] = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            ret.monument[0] = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            if (reader.GetBoolean(3))
                            {
                                ret.Type = RoomType.FREE;
                            }
                            else
                            {
                                ret.Type = RoomType.GROUP;
                            }
                        }
                        if (!reader.IsDBNull(4))
                        {
                            ret.MaxPlayers = reader.GetInt32(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            ret.Mdl = reader.GetInt32(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            ret.Trigger = reader.GetInt32(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            string nameEN = reader.GetString(7);
                            if(nameEN != string.Empty)
                            {
                                ret.name[1] = nameEN;
                            }
                            else
                            {
                                ret.name[1] = ret.name[0];
                            }
                        }
                        if (!reader.IsDBNull(8))
                        {
                            string monumentEN = reader.GetString(8);
                            if(monumentEN != string.Empty)
                            {
                                ret.monument[1] = monumentEN;
                            }
                            else
                            {
                                ret.monument[1] = ret.monument[0];
                            }
                        }
                        ret.GenerateGameInstanceName();
                        oneLocationMatch=true;
                    }
                }
                command.Connection.Close();
                Debug.LogError("Current locations loaded");
            }
        }
        
        if (oneLocationMatch)
        {
            return ret;
        }
        return null;
    }

    /// <summary>
    /// Blocking lookup of the lieu id matching a French name, a French monument and a
    /// niveauDeLegende. state is Success only when exactly one row matches. With no match it
    /// returns -1 and Error; with two matches it still returns the last id read but sets Error, so
    /// callers must check state before using the id.
    /// </summary>
    public static int GetFirstLocationId(string name, string monument, int mdl,ref FirstRoomIdState state)
    {
        string queryLieu = "SELECT id_lieu FROM lieu WHERE nom_fr=@name AND monument_fr=@monument AND niveauDeLegende=@mdl";
        int nbMatchingLieu = 0;
        int ret = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = queryLieu;
                command.Connection.Open();
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@monument", monument);
                command.Parameters.AddWithValue("@mdl", mdl);
                var result = command.BeginExecuteReader();
                using (MySqlDataReader reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        if(!reader.IsDBNull(0))
                        {
                            ret = reader.GetInt32(0);
                        }
                        nbMatchingLieu++;
                    }
                }
                command.Connection.Close();
            }
        }
        if(nbMatchingLieu!=1)
        {
            Debug.LogError("Can't find unique location with name : " + name + ", monument : " + monument + ", mdl : " + mdl);
            state = FirstRoomIdState.Error;
        }
        else
        {
            state = FirstRoomIdState.Success;
        }
        return ret;
    }

    /// <summary>
    /// Writes player.Room into id_lieu for player.PlayerId; the outcome is only logged.
    /// </summary>
    public static IEnumerator UpdateUserLocation(TeltaLor.PlayerInfo player)
    {
        string query = "UPDATE utilisateur SET id_lieu=@lieu WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@lieu", player.Room);
                command.Parameters.AddWithValue("@id", player.PlayerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User location modified in database.");
            yield break;
        }
        Debug.LogWarning("User location NOT modified in database. Player id : " + player.PlayerId);
    }

    /// <summary>
    /// Stores pwd exactly as given in the mdp column. The affected row count is discarded, so
    /// neither outcome is logged or reported.
    /// </summary>
    public static IEnumerator SetHashPassword(int id, string pwd)
    {
        string query = "UPDATE utilisateur SET mdp=@pwd WHERE id=@id";

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@pwd", pwd);
                command.Parameters.AddWithValue("@id", id);

                var result = command.BeginExecuteNonQuery();
                yield return result;

                command.EndExecuteNonQuery(result);

                command.Connection.Close();
            }
        }
    }

    /// <summary>
    /// Adds to the stored prestige in SQL rather than writing a computed total, so the change
    /// applies to whatever value the database holds. A negative amount lowers it: stored 40 with
    /// prestige -15 becomes 25. This overload selects the row by player.PlayerId.
    /// </summary>
    public static IEnumerator AddPrestigeToPlayer(TeltaLor.PlayerInfo player, int prestige) {
        string query = "UPDATE utilisateur SET prestige=prestige+@prestige WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@prestige", prestige);
                command.Parameters.AddWithValue("@id", player.PlayerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User prestige modified in database.");
            yield break;
        }
        Debug.LogWarning("User prestige NOT modified in database. Player id : " + player.PlayerId);
    }

    /// <summary>
    /// Same relative prestige update, keyed by a bare player id.
    /// </summary>
    public static IEnumerator AddPrestigeToPlayer(int playerId, int prestige) {
        string query = "UPDATE utilisateur SET prestige=prestige+@prestige WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@prestige", prestige);
                command.Parameters.AddWithValue("@id", playerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User prestige modified in database.");
            yield break;
        }
        Debug.LogWarning("User prestige NOT modified in database. Player id : " + playerId);
    }

    /// <summary>
    /// Matches on login, the account name, not on loginDisplay; if no row has that login, the
    /// warning is logged.
    /// </summary>
    public static IEnumerator AddPrestigeToPlayer(string playerName, int prestige) {
        string query = "UPDATE utilisateur SET prestige=prestige+@prestige WHERE login=@login";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@prestige", prestige);
                command.Parameters.AddWithValue("@login", playerName);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User prestige modified in database.");
            yield break;
        }
        Debug.LogWarning("User prestige NOT modified in database. Player name : " + playerName);
    }

    public static IEnumerator AddEcusToPlayer(TeltaLor.PlayerInfo player, int ecus) {
        string query = "UPDATE utilisateur SET ecus=ecus+@ecus WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@ecus", ecus);
                command.Parameters.AddWithValue("@id", player.PlayerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User ecus modified in database.");
            yield break;
        }
        Debug.LogWarning("User ecus NOT modified in database. Player id : " + player.PlayerId);
    }

    /// <summary>
    /// Same relative ecus update, keyed by a bare player id.
    /// </summary>
    public static IEnumerator AddEcusToPlayer(int playerId, int ecus) {
        string query = "UPDATE utilisateur SET ecus=ecus+@ecus WHERE id=@id";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@ecus", ecus);
                command.Parameters.AddWithValue("@id", playerId);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User ecus modified in database.");
            yield break;
        }
        Debug.LogWarning("User ecus NOT modified in database. Player id : " + playerId);
    }

    /// <summary>
    /// Same relative ecus update, keyed by login rather than loginDisplay.
    /// </summary>
    public static IEnumerator AddEcusToPlayer(string playerName, int ecus) {
        string query = "UPDATE utilisateur SET ecus=ecus+@ecus WHERE login=@login";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@ecus", ecus);
                command.Parameters.AddWithValue("@login", playerName);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("User ecus modified in database.");
            yield break;
        }
        Debug.LogWarning("User ecus NOT modified in database. Player name : " + playerName);
    }

    /// <summary>
    /// Grants one object unequipped. INSERT IGNORE leaves an already-owned key untouched instead of
    /// raising an error, and no result is reported.
    /// </summary>
    public static IEnumerator AddObjectToPlayer(int playerId, int objId)
    {
        string query = "INSERT IGNORE possede_objet (id, id_Objet_d_inventaire, equipe) VALUES (@playerId,@objId,0);";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@playerId", playerId);
                command.Parameters.AddWithValue("@objId", objId);

                var result = command.BeginExecuteNonQuery();
                yield return result;

                command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }
    }

    public static IEnumerator AddObjectsToPlayer(int playerId, List<int> objList)
    {
        string query = "INSERT IGNORE possede_objet (id, id_Objet_d_inventaire, equipe) VALUES (@playerId,@obj0,0)";
        for (int i = 1; i < objList.Count; i++)
        {
            query = query + ",(@playerId,@obj" + i + ",0)";
        }
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@playerId", playerId);
                for (int i = 0; i < objList.Count; i++)
                {
                    command.Parameters.AddWithValue("@obj" + i, objList[i]);
                }

                var result = command.BeginExecuteNonQuery();
                yield return result;

                command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }
    }
    /// <summary>
    /// Builds one character's dialogue graph from four queries on one connection. Nodes for
    /// character.Name are sorted by type into intros, idles and Normal nodes, and the rewind nodes
    /// are stored directly on the character. Every node is also appended to nodeList. Parent-child
    /// links, rewarded events and required events are then read from whole tables and applied only
    /// to nodes loaded here.
    /// </summary>
    public static IEnumerator GetCharacterDialogue(TeltaLor.GameCharacter character, List<GalvinorDialogue.DialogueNode> nodeList) {
        string query = "SELECT * FROM dialogue WHERE PNJ_Name=@name";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@name", character.Name);
                // tmp keeps every Normal node for lookups, while roots starts as the same set and
                // loses each node that turns out to have a parent.
                List<GalvinorDialogue.DialogueNode> intros = new List<GalvinorDialogue.DialogueNode>();
                List<GalvinorDialogue.DialogueNode> roots = new List<GalvinorDialogue.DialogueNode>();
                List<GalvinorDialogue.DialogueNode> idles = new List<GalvinorDialogue.DialogueNode>();
                List<GalvinorDialogue.DialogueNode> tmp = new List<GalvinorDialogue.DialogueNode>();
                var async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async)) {
                    while (reader.Read()) {
                        GalvinorDialogue.DialogueNode node = new GalvinorDialogue.DialogueNode();
                        if (!reader.IsDBNull(0)) {
                            node.Id = reader.GetInt32(0);
                        }
                        // Columns 1 to 4 are class flags; each true flag adds that class to
                        // DispoPlayerClasses, so a node open to all four classes lists all four.
                        if (!reader.IsDBNull(1)) {
                            if (reader.GetBoolean(1)) {
                                node.DispoPlayerClasses.Add(TeltaLor.PlayerClassType.Erudit);
                            }
                        }
                        if (!reader.IsDBNull(2)) {
                            if (reader.GetBoolean(2)) {
                                node.DispoPlayerClasses.Add(TeltaLor.PlayerClassType.Aventurier);
                            }
                        }
                        if (!reader.IsDBNull(3)) {
                            if (reader.GetBoolean(3)) {
                                node.DispoPlayerClasses.Add(TeltaLor.PlayerClassType.Technophile);
                            }
                        }
                        if (!reader.IsDBNull(4)) {
                            if (reader.GetBoolean(4)) {
                                node.DispoPlayerClasses.Add(TeltaLor.PlayerClassType.Reporter);
                            }
                        }
                        if (!reader.IsDBNull(5)) {
                            node.Question[0] = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(6)) {
                            node.Answer[0] = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(13)) {
                            node.Question[1] = reader.GetString(13);
                        }
                        if (!reader.IsDBNull(14)) {
                            node.Answer[1] = reader.GetString(14);
                        }
                        // When the second text equals string.Empty after the reads, the first text
                        // is copied into it; a null value does not pass this test.
                        if (node.Question[1] == string.Empty) {
                            node.Question[1] = node.Question[0];
                        }
                        if (node.Answer[1] == string.Empty) {
                            node.Answer[1] = node.Answer[0];
                        }
                        if (!reader.IsDBNull(7)) {
                            node.VideoId = reader.GetString(7);
                        }
                        if (!reader.IsDBNull(8)) {
                            node.Type = (GalvinorDialogue.DialogueNodeType)reader.GetInt32(8);
                        }
                        if (!reader.IsDBNull(10)) {
                            node.OnlyFem = reader.GetBoolean(10);
                        }
                        if (!reader.IsDBNull(11)) {
                            node.OnlyMasc = reader.GetBoolean(11);
                        }
                        if (!reader.IsDBNull(12)) {
                            node.DeactivateId = reader.GetInt32(12);
                        }
                        // Rows of a type the switch does not list still go to nodeList but reach
                        // none of the character's lists.
                        node.CharacterName = character.Name;
                        switch (node.Type) {
                            case GalvinorDialogue.DialogueNodeType.Entree:
                                intros.Add(node);
                                break;
                            case GalvinorDialogue.DialogueNodeType.Idle:
                                idles.Add(node);
                                break;
                            case GalvinorDialogue.DialogueNodeType.Normal:
                                roots.Add(node);
                                tmp.Add(node);
                                break;
                            // If several rows carry the same rewind type, the last one read wins.
                            case GalvinorDialogue.DialogueNodeType.GlobalRewind:
                                character.GlobalRewind = node;
                                break;
                            case GalvinorDialogue.DialogueNodeType.SimpleRewind:
                                character.SimpleRewind = node;
                                break;
                        }
                        nodeList.Add(node);
                    }
                }


                //QUERY de  closure_table
                query = "SELECT * FROM closure_table_dialogue";
                // The whole closure table is read, not just rows for this character. Pairs whose
                // ids are not among this character's Normal nodes find no parent and change
                // nothing.
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async)) {
                    while (reader.Read()) {
                        int idParent = -1;
                        int idChild = -1;
                        GalvinorDialogue.DialogueNode nodeParent = null;
                        GalvinorDialogue.DialogueNode nodeChild = null;
                        if (!reader.IsDBNull(0)) {
                            idParent = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idChild = reader.GetInt32(1);
                        }
                        // Both ends of a link are searched only among Normal nodes, so links
                        // involving intro or idle nodes are not applied.
                        for (int i = 0; i < tmp.Count; i++) {
                            if (tmp[i].Id == idChild) {
                                nodeChild = tmp[i];
                            }
                            else if (tmp[i].Id == idParent) {
                                nodeParent = tmp[i];
                            }
                        }
                        // Once the child has a parent it is removed from roots, so after this loop
                        // roots holds only Normal nodes that are no link's child. With links 10→11
                        // and 11→12, roots loses 11 and 12 and keeps 10.
                        if (nodeParent != null) {
                            nodeParent.Children.Add(nodeChild);
                            for (int i = 0; i < roots.Count; i++) {
                                if (roots[i].Id == idChild) {
                                    roots.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                    }
                }
                //QUERY de recompenses
                query = "SELECT * FROM recompense";
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async)) {
                    while (reader.Read()) {
                        int idDialogue = -1;
                        int idEvent = -1;
                        bool isNodeIntro = false;
                        if (!reader.IsDBNull(0)) {
                            idDialogue = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idEvent = reader.GetInt32(1);
                        }
                        // A reward goes to the matching intro nodes; only when no intro matches is
                        // it tried on the Normal nodes. An id shared by an intro and a Normal node
                        // therefore rewards the intro alone, and rewards for idle or rewind nodes
                        // are not applied.
                        for (int i = 0; i < intros.Count; i++) {
                            if (intros[i].Id == idDialogue) {
                                intros[i].RewardedEvents.Add(idEvent);
                                isNodeIntro = true;
                            }
                        }
                        if (!isNodeIntro) {
                            for (int i = 0; i < tmp.Count; i++) {
                                if (tmp[i].Id == idDialogue) {
                                    tmp[i].RewardedEvents.Add(idEvent);
                                }
                            }
                        }
                    }
                }

                //QUERY des evenements requis
                query = "SELECT * FROM requis";
                command.CommandText = query;
                async = command.BeginExecuteReader();
                yield return async;
                using (var reader = command.EndExecuteReader(async)) {
                    while (reader.Read()) {

                        int idDialogue = -1;
                        int idEvent = -1;
                        bool isNodeIntro = false;
                        if (!reader.IsDBNull(0)) {
                            idDialogue = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idEvent = reader.GetInt32(1);
                        }
                        // Required events follow the same intro-first rule as rewards.
                        for (int i = 0; i < intros.Count; i++) {
                            if (intros[i].Id == idDialogue) {
                                intros[i].RequiredEvents.Add(idEvent);
                                isNodeIntro = true;
                            }
                        }
                        if (!isNodeIntro) {
                            for (int i = 0; i < tmp.Count; i++) {
                                if (tmp[i].Id == idDialogue) {
                                    tmp[i].RequiredEvents.Add(idEvent);
                                }
                            }
                        }
                    }
                }
                command.Connection.Close();
                // Assigned only after all four queries, so the character's lists are replaced
                // together at the end and keep their earlier contents until then.
                character.Idles = idles;
                character.Intros = intros;
                character.Roots = roots;
            }
        }
    }

    /// <summary>
    /// Appends one GameCharacterInfo per pnj row to characList without clearing it, then calls
    /// loadedFct. Column 0 is not read, and the name in column 1 passes through
    /// ULinkUtil.CleanString first.
    /// </summary>
    public static IEnumerator GetGameCharacterInfos(List<TeltaLor.GameCharacterInfo> characList, GetGameCharacterInfosDelegate loadedFct) {
        string query = "SELECT * FROM pnj";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    while (reader.Read()) {
                        TeltaLor.GameCharacterInfo characInfo = new TeltaLor.GameCharacterInfo();
                        if (!reader.IsDBNull(1)) {
                            characInfo.CharacName = ULinkUtil.CleanString(reader.GetString(1));
                        }
                        if (!reader.IsDBNull(2)) {
                            characInfo.RoomId = reader.GetInt32(2);
                        }
                        if (!reader.IsDBNull(3)) {
                            characInfo.ShowAtStart = reader.GetBoolean(3);
                        }
                        if (!reader.IsDBNull(4)) {
                            characInfo.HideEventId = reader.GetInt32(4);
                        }
                        if (!reader.IsDBNull(5)) {
                            characInfo.ShowEventId = reader.GetInt32(5);
                        }
                        characList.Add(characInfo);
                    }
                }
                command.Connection.Close();
                // Called inside the using blocks, after Close, so it runs before the connection
                // object is disposed.
                loadedFct();
            }
        }
    }

   
    /// <summary>
    /// Loads the quest data in a fixed order over one connection: events, quests, quest goals,
    /// event prerequisites, event objects, major events with their door and room, and ongoing major
    /// events. Each row goes to its own delegate. Events and quests are delivered before the link
    /// tables, so link callbacks can find the ids they refer to. response gets Success after the
    /// last reader closes.
    /// </summary>
    public static IEnumerator GetAllEventsAndQuests(AddEventCallback addEvent, AddQuestCallback addQuest, AddQuestsGoalsCallback addgoals, AddRequiredEvent addEvCondition, AddEventObject addEvObj, AddMajorEvent addMajorEvent, AddMajorEventEncours addMajorEventEncours, OnRequestEnd response) {
        string query = "SELECT * FROM evenement";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();

                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    while (reader.Read()) {
                        GalvinorQuest.Event e = new GalvinorQuest.Event();
                        if (!reader.IsDBNull(0)) {
                            e.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            e.name[0] = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(11)) {
                            e.name[1] = reader.GetString(11);

                        }
                        // Name and description each have two slots; when the second slot is empty
                        // after the reads, it copies the first.
                        if (e.name[1] == string.Empty) {
                            e.name[1] = e.name[0];
                        }
                        if (!reader.IsDBNull(2)) {
                            e.type = (GalvinorQuest.EventType)reader.GetInt32(2);
                        }	
                        if (!reader.IsDBNull(3)) {
                            e.description[0] = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(10)) {
                            e.description[1] = reader.GetString(10);
                        }
                        if (e.description[1] == string.Empty) {
                            e.description[1] = e.description[0];
                        }
                        if (!reader.IsDBNull(5)) {
                            e.parametreInt = reader.GetInt32(5);
                        }
                        if (!reader.IsDBNull(9)) {
                            e.animation = reader.GetString(9);
                        }

                        addEvent(e);
                    }
                }
                query = "SELECT * FROM quete";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    while (reader.Read()) {
                        // Quest columns are read out of table order. The four availability flags
                        // come from columns 6 to 9 as erudit, aventurier, techno and reporter.
                        GalvinorQuest.Quest q = new GalvinorQuest.Quest();
                        if (!reader.IsDBNull(0)) {
                            q.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(3)) {
                            q.type = (GalvinorQuest.QuestType)reader.GetInt32(3);
                        }
                        if (!reader.IsDBNull(1)) {
                            q.name[0] = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2)) {
                            q.description[0] = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(14)) {
                            q.name[1] = reader.GetString(14);
                        }
                        if (q.name[1] == string.Empty) {
                            q.name[1] = q.name[0];
                        }
                        if (!reader.IsDBNull(15)) {
                            q.description[1] = reader.GetString(15);
                        }
                        if (q.description[1] == string.Empty) {
                            q.description[1] = q.description[0];
                        }
                        if (!reader.IsDBNull(7)) {
                            q.dispoAventurier = reader.GetBoolean(7);
                        }
                        if (!reader.IsDBNull(6)) {
                            q.dispoErudit = reader.GetBoolean(6);
                        }
                        if (!reader.IsDBNull(9)) {
                            q.dispoReporter = reader.GetBoolean(9);
                        }
                        if (!reader.IsDBNull(8)) {
                            q.dispoTechno = reader.GetBoolean(8);
                        }
                        if (!reader.IsDBNull(11)) {
                            q.rewardedEcus = reader.GetInt32(11);
                        }
                        if (!reader.IsDBNull(12)) {
                            q.requiredEvent = reader.GetInt32(12);
                        }
                        if (!reader.IsDBNull(13)) {
                            q.goalEvent = reader.GetInt32(13);
                        }
                        if (!reader.IsDBNull(10)) {
                            q.rewardedPrestige = reader.GetInt32(10);
                        }
                        if (!reader.IsDBNull(5)) {
                            q.requiredPrestige = reader.GetInt32(5);
                        }
                        if (!reader.IsDBNull(4)) {
                            q.requiredGroupSize = reader.GetInt32(4);
                        }
                        addQuest(q);
                    }
                }

                //QUERY But quete
                query = "SELECT * FROM but_quete";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    // The ids live outside the loop, so a null column reuses the previous row's
                    // value; every row reaches addgoals, even one with nulls.
                    int idQuest = -1;
                    int idEvent = -1;
                    while (reader.Read()) {
                        if (!reader.IsDBNull(0)) {
                            idQuest = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idEvent = reader.GetInt32(1);
                        }
                        addgoals(idQuest, idEvent);
                    }
                }
                //evenements requis
                query = "SELECT * FROM evenement_requis";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    // As for goals, these values carry over between rows when a column is null,
                    // and ou starts as false.
                    int idEv = -1;
                    int idRequis = -1;
                    bool ou = false;
                    while (reader.Read()) {
                        if (!reader.IsDBNull(0)) {
                            idEv = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idRequis = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2)) {
                            ou = reader.GetBoolean(2);
                        }
                        addEvCondition(idEv, idRequis, ou);
                    }
                }

                //evenements avec objets
                query = "SELECT * FROM obtient";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    // Object links use the same carry-over rule; every row reaches addEvObj.
                    int idEv = -1;
                    int idObj = -1;
                    while (reader.Read()) {
                        if (!reader.IsDBNull(0)) {
                            idEv = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idObj = reader.GetInt32(1);
                        }
                        addEvObj(idEv, idObj);
                    }
                }

                //evenements majeurs
                query = "SELECT embranchement.id,  porte_de_legende.event_triggered, embranchement.id_porte, porte_de_legende.id_depart, lieu.nom_fr, lieu.monument_fr, lieu.nom_en, lieu.monument_en, porte_de_legende.id_arrivee, porte_de_legende.ref_unity_arrivee, embranchement.evenement_contraire " +
                        "FROM embranchement LEFT JOIN porte_de_legende ON embranchement.id_porte=porte_de_legende.id LEFT JOIN lieu ON porte_de_legende.id_depart=lieu.id_lieu;";
                // The LEFT JOINs keep a branch even when its door or that door's start room is
                // missing; those columns then read as null and keep the defaults reset below.
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    int id = -1;
                    int idEventTriggered = -1;
                    int idPorte = -1;
                    int idDepart = -1;
                    string nomFR = string.Empty;
                    string monumentFR = string.Empty;
                    string nomEN = string.Empty;
                    string monumentEN = string.Empty;
                    int idArrivee = -1;
                    string refArrivee = string.Empty;
                    int idDesactive = -1;

                    while (reader.Read()) {
                        // Every field except id is reset for each row, so nulls become -1 or empty
                        // instead of repeating the previous row; id alone keeps its last value.
                        idEventTriggered = idPorte = idDepart = idArrivee = idDesactive = -1;
                        nomFR = monumentFR = nomEN = monumentEN = refArrivee = string.Empty;
                        if (!reader.IsDBNull(0)) {
                            id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            idEventTriggered = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2)) {
                            idPorte = reader.GetInt32(2);
                        }
                        if (!reader.IsDBNull(3)) {
                            idDepart = reader.GetInt32(3);
                        }
                        if (!reader.IsDBNull(4)) {
                            nomFR = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5)) {
                            monumentFR = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(6)) {
                            nomEN = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7)) {
                            monumentEN = reader.GetString(7);
                        }
                        if (!reader.IsDBNull(8)) {
                            idArrivee = reader.GetInt32(8);
                        }
                        if (!reader.IsDBNull(9)) {
                            refArrivee = reader.GetString(9);
                        }
                        if (!reader.IsDBNull(10)) {
                            idDesactive = reader.GetInt32(10);
                        }
                        // An empty English monument or name falls back to the French one, so both
                        // slots receive the French text when no English text exists.
                        if (monumentEN == String.Empty) {
                            monumentEN = monumentFR;
                        }
                        if (nomEN == String.Empty) {
                            nomEN = nomFR;
                        }

                        addMajorEvent(id, idEventTriggered, idPorte, idDepart, nomFR, nomEN, monumentFR, monumentEN, idArrivee, refArrivee, idDesactive);
                    }
                }

                //embranchements en cours
                command.CommandText = "SELECT id, id_embranchement, id_groupe, id_utilisateur, date_depart, reponse_aventurier, reponse_erudit, reponse_technophile, reponse_reporter, etat FROM embranchement_encours;";
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result)) {
                    while (reader.Read()) {
                        // These reads have no IsDBNull checks, so every selected column must be
                        // non-null: GetInt32 and GetDateTime throw on a null, and the load then
                        // ends before response is called.
                        addMajorEventEncours(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2), reader.GetInt32(3), reader.GetDateTime(4), reader.GetInt32(5), reader.GetInt32(6), reader.GetInt32(7), reader.GetInt32(8), reader.GetInt32(9));
                    }
                }

                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }


    /// <summary>
    /// Records that player reached ev, with source as the originating player and ev.date as the
    /// time; source must be non-null because its id is read. INSERT IGNORE turns a repeat of an
    /// existing key into the warning instead of an error.
    /// </summary>
    public static IEnumerator AddEventToPlayer(TeltaLor.PlayerInfo player, GalvinorQuest.EventOccured ev, TeltaLor.PlayerInfo source) {
        string query = "INSERT IGNORE INTO realise_evenement (id_utilisateur, id_evenement, id_utilisateurSource, temps) " +
                                "VALUES (@idUser, @idEvent, @idSource, @temps)";
        int rowNb = -1;

        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUser", player.PlayerId);
                command.Parameters.AddWithValue("@idEvent", ev.evenement.id);
                command.Parameters.AddWithValue("@idSource", source.PlayerId);
                command.Parameters.AddWithValue("@temps", ev.date);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Player event added in database.");
            yield break;
        }
        Debug.LogWarning("Event " + ev.evenement.id + " on player " + player.LoginDisplay + " NOT added in database");
    }

    /// <summary>
    /// Stores a new quest row for the player with its state, active and show flags. A row that
    /// INSERT IGNORE skips because its key exists logs the warning.
    /// </summary>
    public static IEnumerator AddQuestToPlayer(TeltaLor.PlayerInfo player, GalvinorQuest.ActiveQuest quest)
    {
        string query = "INSERT IGNORE INTO realise_quete (id_utilisateur, id_quete, etat, active, show_q)" +
                        " VALUES (@idUser, @idQuest, @etat, @active, @show)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUser", player.PlayerId);
                command.Parameters.AddWithValue("@idQuest", quest.quete.id);
                command.Parameters.AddWithValue("@etat", quest.etat);
                command.Parameters.AddWithValue("@show", quest.show);
                command.Parameters.AddWithValue("@active", quest.active);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Player quest added in database.");
            yield break;
        }
        Debug.LogWarning("quest " + quest.quete.id + " on player " + player.LoginDisplay + " NOT added in database");
    }

    /// <summary>
    /// Updates only the active flag of an existing realise_quete row. Nothing is inserted when the
    /// row is missing; that case shows up as the warning.
    /// </summary>
    public static IEnumerator ActiveQuest(TeltaLor.PlayerInfo player, GalvinorQuest.ActiveQuest quest)
    {
        string query = "UPDATE realise_quete SET active = @active WHERE id_utilisateur=@idUser AND id_quete=@idQuest";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUser", player.PlayerId);
                command.Parameters.AddWithValue("@idQuest", quest.quete.id);
                command.Parameters.AddWithValue("@active", quest.active);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Player quest modified in database.");
            yield break;
        }
        Debug.LogWarning("quest " + quest.quete.id + " on player " + player.LoginDisplay + " NOT modified in database");
    }

    /// <summary>
    /// Updates only etat of an existing realise_quete row, selected by player and quest id.
    /// </summary>
    public static IEnumerator SetQuestState(TeltaLor.PlayerInfo player, GalvinorQuest.ActiveQuest quest)
    {
        string query = "UPDATE realise_quete SET etat = @etat WHERE id_utilisateur=@idUser AND id_quete=@idQuest";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUser", player.PlayerId);
                command.Parameters.AddWithValue("@idQuest", quest.quete.id);
                command.Parameters.AddWithValue("@etat", quest.etat);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Player quest modified in database.");
            yield break;
        }
        Debug.LogWarning("quest " + quest.quete.id + " on player " + player.LoginDisplay + " NOT modified in database");
    }

    /// <summary>
    /// Writes show_q and active together, so the stored active flag also follows quest.active.
    /// </summary>
    public static IEnumerator SetQuestShow(TeltaLor.PlayerInfo player, GalvinorQuest.ActiveQuest quest)
    {
        string query = "UPDATE realise_quete SET show_q=@show, active=@active WHERE id_utilisateur=@idUser AND id_quete=@idQuest";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idUser", player.PlayerId);
                command.Parameters.AddWithValue("@idQuest", quest.quete.id);
                command.Parameters.AddWithValue("@active", quest.active);
                command.Parameters.AddWithValue("@show", quest.show);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            Debug.Log("Player quest modified in database.");
            yield break;
        }
        Debug.LogWarning("quest " + quest.quete.id + " on player " + player.LoginDisplay + " NOT modified in database");
    }

    /// <summary>
    /// Builds one ShopObject per objet_d_inventaire row, passes each to addFunction, then reports
    /// Success.
    /// </summary>
    public static IEnumerator GetAllObjects(AddShopObject addFunction, ShopObjectsLoaded response) {
        string query = "SELECT * FROM objet_d_inventaire";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;
                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        TalnoNor.ShopObject obj = new TalnoNor.ShopObject();
                        if (!reader.IsDBNull(0)) {
                            obj.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            obj.nom[0] = reader.GetString(1);
                        }
                        // description is indexed by slot first, like nom, then by entry. Columns 2
                        // to 5 fill entries 1, 0, 3 and 2 of slot 0 in that order, and columns 16
                        // to 19 fill the same entries of slot 1.
                        if (!reader.IsDBNull(2)) {
                            obj.description[0][1] = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3)) {
                            obj.description[0][0] = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4)) {
                            obj.description[0][3] = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5)) {
                            obj.description[0][2] = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(15)) {
                            obj.nom[1] = reader.GetString(15);
                        }
                        // Each slot-1 text that is empty after the reads falls back to its slot-0
                        // counterpart, entry by entry.
                        if (obj.nom[1] == String.Empty) {
                            obj.nom[1] = obj.nom[0];
                        }
                        if (!reader.IsDBNull(16)) {
                            obj.description[1][1] = reader.GetString(16);
                        }
                        if (!reader.IsDBNull(17)) {
                            obj.description[1][0] = reader.GetString(17);
                        }
                        if (!reader.IsDBNull(18)) {
                            obj.description[1][3] = reader.GetString(18);
                        }
                        if (!reader.IsDBNull(19)) {
                            obj.description[1][2] = reader.GetString(19);
                        }
                        if (obj.description[1][1] == String.Empty) {
                            obj.description[1][1] = obj.description[0][1];
                        }
                        if (obj.description[1][0] == String.Empty) {
                            obj.description[1][0] = obj.description[0][0];
                        }
                        if (obj.description[1][3] == String.Empty) {
                            obj.description[1][3] = obj.description[0][3];
                        }
                        if (obj.description[1][2] == String.Empty) {
                            obj.description[1][2] = obj.description[0][2];
                        }
                        if (!reader.IsDBNull(6)) {
                            obj.type = (TalnoNor.ShopObjectType)reader.GetInt32(6);
                        }
                        if (!reader.IsDBNull(7)) {
                            obj.ref_unity = reader.GetString(7);
                        }
                        if (!reader.IsDBNull(8)) {
                            obj.id_unity = reader.GetInt32(8);
                        }
                        // Column 9 is cast straight to PlayerGender without a range check.
                        if (!reader.IsDBNull(9)) {
                            obj.genre = (TeltaLor.PlayerGender)reader.GetInt32(9);
                        }
                        if (!reader.IsDBNull(10)) {
                            obj.equivalentObject = reader.GetInt32(10);
                        }
                        if (!reader.IsDBNull(11)) {
                            obj.shopPrice = reader.GetInt32(11);
                        }
                        if (!reader.IsDBNull(12)) {
                            obj.prestige = reader.GetInt32(12);
                        }
                        if (!reader.IsDBNull(13)) {
                            obj.event_trigger = reader.GetInt32(13);
                        }
                        if (!reader.IsDBNull(14)) {
                            obj.event_unlock = reader.GetInt32(14);
                        }

                        addFunction(obj);
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    public static IEnumerator EquipeObject(TeltaLor.PlayerInfo p,int idUser, int idObject, bool equipe)
    {
        string query = "UPDATE utilisateur SET top=@top, pants=@pants, shoes=@shoes WHERE id=@id; "
            + "UPDATE possede_objet SET equipe=@equipe WHERE id=@id AND id_Objet_d_inventaire=@idObject";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@id", idUser);
                command.Parameters.AddWithValue("@idObject", idObject);
                command.Parameters.AddWithValue("@equipe", equipe);
                command.Parameters.AddWithValue("@top", p.top);
                command.Parameters.AddWithValue("@pants", p.pants);
                command.Parameters.AddWithValue("@shoes", p.shoes);
                var result = command.BeginExecuteNonQuery();
                yield return result;
                command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }
    }

    /// <summary>
    /// Loads the objects that sit in room idLieu or lead to it, builds an InteractiveObject for
    /// each, passes it to addFunction, then reports Success.
    /// </summary>
    public static IEnumerator GetLocalInteractiveObjects(int idLieu, AddInteractiveObject addFunction,InteractiveObjectsLoaded response) {
        string query = "SELECT * FROM objet_interactif WHERE id_lieu =@idLieu OR id_destination =@idLieu";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idLieu", idLieu);
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        InteractiveObject obj = new InteractiveObject();

                        if (!reader.IsDBNull(0))
                        {
                            obj.idObj = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            obj.nom[0] = reader.GetString(1);
                        }
                        // Column 2 fills both ref_unity and nom_picture.
                        if (!reader.IsDBNull(2))
                        {
                            obj.ref_unity = reader.GetString(2);
                            obj.nom_picture = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            obj.aventurierOnly = reader.GetBoolean(3);
                        }
                        if (!reader.IsDBNull(4))
                        {
                            // Here description is indexed by entry first, then by slot, the
                            // reverse of ShopObject. Columns 4 to 7 fill entries 1, 0, 3 and 2 of
                            // slot 0, and columns 17 to 20 fill the same entries of slot 1.
                            obj.description[1][0] = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            obj.description[0][0] = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            obj.description[3][0] = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7))
                        {
                            obj.description[2][0] = reader.GetString(7);
                        }
                        if (!reader.IsDBNull(8))
                        {
                            obj.type = (InteractiveObjectType)reader.GetInt32(8);
                        }
                        // Column 9 is not read.
                        if (!reader.IsDBNull(10))
                        {
                            obj.idRoomDest = reader.GetInt32(10);
                        }
                        if (!reader.IsDBNull(11))
                        {
                            obj.refRoomDest = reader.GetString(11);
                        }
                        if (!reader.IsDBNull(12))
                        {
                            obj.dispoSiEvent = reader.GetInt32(12);
                        }
                        if (!reader.IsDBNull(13))
                        {
                            obj.nonDispoSiEvent = reader.GetInt32(13);
                        }
                        if (!reader.IsDBNull(14))
                        {
                            obj.valideEvent = reader.GetInt32(14);
                        }
                        if (!reader.IsDBNull(15))
                        {
                            obj.ref_affiche_cache = reader.GetString(15);
                        }
                        if (!reader.IsDBNull(16))
                        {
                            obj.nom[1] = reader.GetString(16);
                        }
                        if (obj.nom[1] == string.Empty)
                        {
                            obj.nom[1] = obj.nom[0];
                        }
                        if (!reader.IsDBNull(17))
                        {
                            obj.description[1][1] = reader.GetString(17);
                        }
                        if (!reader.IsDBNull(18))
                        {
                            obj.description[0][1] = reader.GetString(18);
                        }
                        if (!reader.IsDBNull(19))
                        {
                            obj.description[3][1] = reader.GetString(19);
                        }
                        if (!reader.IsDBNull(20))
                        {
                            obj.description[2][1] = reader.GetString(20);
                        }
                        // Each slot-1 entry that is empty after the reads falls back to its slot-0
                        // text.
                        if (obj.description[1][1] == string.Empty)
                        {
                            obj.description[1][1] = obj.description[1][0];
                        }
                        if (obj.description[0][1] == string.Empty)
                        {
                            obj.description[0][1] = obj.description[0][0];
                        }
                        if (obj.description[3][1] == string.Empty)
                        {
                            obj.description[3][1] = obj.description[3][0];
                        }
                        if (obj.description[2][1] == string.Empty)
                        {
                            obj.description[2][1] = obj.description[2][0];
                        }

                        addFunction(obj);
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

    /// <summary>
    /// Loads the doors that start or end in room idLieu, each with its branch data from the LEFT
    /// JOIN, and passes them to addFunction before reporting Success. Each door's values are also
    /// logged.
    /// </summary>
    public static IEnumerator GetLocalPorte(int idLieu, AddPorte addFunction, PortesLoaded response) {
        string query = "SELECT * FROM porte_de_legende LEFT JOIN embranchement ON porte_de_legende.id = embranchement.id_porte WHERE id_depart =@idLieu OR id_arrivee =@idLieu";
        Debug.Log(query);
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idLieu", idLieu);
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read()) {
                        PorteDeLegende obj = new PorteDeLegende();

                        if (!reader.IsDBNull(0)) {
                            obj.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            obj.id_depart = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2)) {
                            obj.id_arrivee = reader.GetInt32(2);
                        }
                        if (!reader.IsDBNull(3)) {
                            obj.ref_unity_depart = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4)) {
                            obj.ref_unity_arrivee = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5)) {
                            // The keyword column is split on commas without trimming, so "a,b"
                            // gives {"a","b"} and "a, b" gives {"a"," b"}.
                            string originaltxt = reader.GetString(5);
                            char[] separator = { ',' };
                            obj.motcle = originaltxt.Split(separator);
                        }
                        if (!reader.IsDBNull(6)) {
                            obj.ref_unity_zone_depart = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7)) {
                            obj.event_active = reader.GetInt32(7);
                        }
                        if (!reader.IsDBNull(8)) {
                            obj.event_inactive = reader.GetInt32(8);
                        }
                        if (!reader.IsDBNull(9)) {
                            obj.eventTriggered = reader.GetInt32(9);
                        }
                        // majorEvent defaults to -1 and changes only when column 10 holds a value.
                        obj.majorEvent = -1;
                        if (!reader.IsDBNull(10)) {
                            obj.majorEvent = reader.GetInt32(10);
                        }
                        // The destination room name is derived from the arrival id: an id_arrivee
                        // of 12 gives "s12_server".
                        obj.destRoom = "s" + obj.id_arrivee + "_server";

                        Debug.Log("obj.id : " + obj.id + " obj.id_depart : " + obj.id_depart + " obj.id_arrivee : " + obj.id_arrivee + " obj.ref_unity_depart :" + obj.ref_unity_depart + " obj.ref_unity_arrivee : " + obj.ref_unity_arrivee + " obj.ref_unity_zone_depart :" + obj.ref_unity_zone_depart);

                        addFunction(obj);
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }

   	
    /// <summary>
    /// Parses every door with the same column mapping as GetLocalPorte, with no room filter and no
    /// per-door log, then reports Success.
    /// </summary>
    public static IEnumerator GetAllPortes(int idLieu, AddPorte addFunction, PortesLoaded response) {
        string query = "SELECT * FROM porte_de_legende LEFT JOIN embranchement ON porte_de_legende.id = embranchement.id_porte";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read()) {
                        PorteDeLegende obj = new PorteDeLegende();

                        if (!reader.IsDBNull(0)) {
                            obj.id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1)) {
                            obj.id_depart = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2)) {
                            obj.id_arrivee = reader.GetInt32(2);
                        }
                        if (!reader.IsDBNull(3)) {
                            obj.ref_unity_depart = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4)) {
                            obj.ref_unity_arrivee = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5)) {
                            string originaltxt = reader.GetString(5);
                            char[] separator = { ',' };
                            obj.motcle = originaltxt.Split(separator);
                        }
                        if (!reader.IsDBNull(6)) {
                            obj.ref_unity_zone_depart = reader.GetString(6);
                        }
                        if (!reader.IsDBNull(7)) {
                            obj.event_active = reader.GetInt32(7);
                        }
                        if (!reader.IsDBNull(8)) {
                            obj.event_inactive = reader.GetInt32(8);
                        }
                        if (!reader.IsDBNull(9)) {
                            obj.eventTriggered = reader.GetInt32(9);
                        }
                        obj.majorEvent = -1;
                        if (!reader.IsDBNull(10)) {
                            obj.majorEvent = reader.GetInt32(10);
                        }
                        obj.destRoom = "s" + obj.id_arrivee + "_server";

                        addFunction(obj);
                    }
                }
                command.Connection.Close();
            }
        }
        response(BDDError.Success);
    }
   
    /// <summary>
    /// Fills partageList from three tables in order: messages, then moderation flags, then votes.
    /// The two later passes find each row's message by a linear search of partageList, so messages
    /// must be read first, and rows for a message not in the list are skipped. The list is appended
    /// to, not cleared, and loadedFct runs once after all three passes.
    /// </summary>
    public static IEnumerator GetPartageInfos(List<GarmeRix.PartageMessage> partageList, GetPartageInfosDelegate loadedFct)
    {
        // QUERY POUR LES MESSAGES
        string query = "SELECT * FROM partage_message";
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();

                var result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    while (reader.Read())
                    {
                        GarmeRix.PartageMessage partageInfo = new GarmeRix.PartageMessage();

                        if (!reader.IsDBNull(0))
                        {
                            partageInfo.Id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            partageInfo.IdAuthor = reader.GetInt32(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            partageInfo.Text = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            partageInfo.Time = reader.GetDateTime(3);
                        }
                        partageList.Add(partageInfo);
                    }
                }

                //QUERY POUR LES MODERATIONS
                query = "SELECT * FROM partage_moderation";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    // votantId survives across rows, so when column 1 is null the voter from the
                    // previous row is reused.
                    int messageId = -1;
                    int votantId = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            messageId = reader.GetInt32(0);
                        }
                        for (int i = 0; i < partageList.Count; i++)
                        {
                            if (partageList[i].Id == messageId)
                            {
                                GarmeRix.PartageMessage message = partageList[i];
                                // One moderation row can add its voter to several lists when more
                                // than one flag is true.
                                if (!reader.IsDBNull(1))
                                {
                                    votantId = reader.GetInt32(1);
                                }
                                if (!reader.IsDBNull(2) && reader.GetBoolean(2)) //si spoiler est vrai
                                {
                                    message.SpoilerList.Add(votantId);
                                }
                                if (!reader.IsDBNull(3) && reader.GetBoolean(3)) //si hors_sujet est vrai
                                {
                                    message.HsList.Add(votantId);
                                }
                                if (!reader.IsDBNull(4) && reader.GetBoolean(4)) //si spam est vrai
                                {
                                    message.SpamList.Add(votantId);
                                }
                                if (!reader.IsDBNull(5) && reader.GetBoolean(5)) //si hors_charte est vrai
                                {
                                    message.HcList.Add(votantId);
                                }
                                // Stops at the first message with that id.
                                break;
                            }
                        }
                    }
                }
                // QUERY POUR LES VOTES

                query = "SELECT * FROM partage_vote";
                command.CommandText = query;
                result = command.BeginExecuteReader();
                yield return result;
                using (var reader = command.EndExecuteReader(result))
                {
                    int messageId = -1;

                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            messageId = reader.GetInt32(0);
                        }
                        for (int i = 0; i < partageList.Count; i++)
                        {
                            if (partageList[i].Id == messageId)
                            {
                                GarmeRix.PartageMessage message = partageList[i];
                                if (!reader.IsDBNull(1))
                                {
                                    // NbVote grows only for rows with a non-null voter, so each
                                    // increment matches one entry added to VoteList here.
                                    message.VoteList.Add(reader.GetInt32(1));
                                    message.NbVote++;
                                }
                                break;
                            }
                        }
                    }
                }
                command.Connection.Close();

                loadedFct();
            }
        }
    }

    /// <summary>
    /// Inserts a shared message. When exactly one row was added, partageInfo, now holding its
    /// auto-increment id, is handed to addFct.
    /// </summary>
    public static IEnumerator AddPartageMessage(GarmeRix.PartageMessage partageInfo, AddPartageInfosDelegate addFct)
    {
        string query = "INSERT IGNORE INTO partage_message (id_auteur, texte, date_creation) VALUES (@idAuteur, @texte, @dateCreation)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idAuteur", partageInfo.IdAuthor);
                command.Parameters.AddWithValue("@texte", partageInfo.Text);
                command.Parameters.AddWithValue("@dateCreation", partageInfo.Time);
                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                // LastInsertedId is read straight after the insert on the same command and cast to
                // int; the assignment happens even when rowNb is not 1.
                partageInfo.Id = (int)command.LastInsertedId;
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            addFct(partageInfo);
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Records a vote, then stamps the voter's dernierVotePartage with time even when the vote
    /// insert was ignored. voteFct runs only when the vote row was new.
    /// </summary>
    public static IEnumerator VotePartageMessage(int idMessage, int idVotant, DateTime time, VotePartageMessageDelegate voteFct)
    {
        string query = "INSERT IGNORE INTO partage_vote (id_message, id_votant) VALUES (@idMessage, @idVotant)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idMessage", idMessage);
                command.Parameters.AddWithValue("@idVotant", idVotant);
                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);

                // The command keeps @idMessage and @idVotant from the insert; the UPDATE adds @id,
                // which carries the same voter id.
                query = "UPDATE utilisateur SET dernierVotePartage = @dernierVotePartage WHERE id=@id";
                command.CommandText = query;
                command.Parameters.AddWithValue("@dernierVotePartage", time);
                command.Parameters.AddWithValue("@id", idVotant);
                result = command.BeginExecuteNonQuery();
                yield return result;
                command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            voteFct();
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Adds a moderation row with only the spoiler flag set; the three methods after it differ only
    /// in which of the four flags is true. A row that INSERT IGNORE skips affects 0 rows, and
    /// voteFct is then not called.
    /// </summary>
    public static IEnumerator ModerePartageMessageSpoiler(int idMessage, int idVotant, VotePartageMessageDelegate voteFct)
    {
        string query = "INSERT IGNORE INTO partage_moderation (id_message, id_votant, spoiler, hors_sujet, spam, hors_charte) VALUES (@idMessage, @idVotant, @spoiler, @horsSujet, @spam, @horsCharte)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idMessage", idMessage);
                command.Parameters.AddWithValue("@idVotant", idVotant);
                command.Parameters.AddWithValue("@spoiler", true);
                command.Parameters.AddWithValue("@horsSujet", false);
                command.Parameters.AddWithValue("@spam", false);
                command.Parameters.AddWithValue("@horsCharte", false);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            voteFct();
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Same moderation insert with only hors_sujet set.
    /// </summary>
    public static IEnumerator ModerePartageMessageHorsSujet(int idMessage, int idVotant, VotePartageMessageDelegate voteFct)
    {
        string query = "INSERT IGNORE INTO partage_moderation (id_message, id_votant, spoiler, hors_sujet, spam, hors_charte) VALUES (@idMessage, @idVotant, @spoiler, @horsSujet, @spam, @horsCharte)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idMessage", idMessage);
                command.Parameters.AddWithValue("@idVotant", idVotant);
                command.Parameters.AddWithValue("@spoiler", false);
                command.Parameters.AddWithValue("@horsSujet", true);
                command.Parameters.AddWithValue("@spam", false);
                command.Parameters.AddWithValue("@horsCharte", false);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            voteFct();
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Same moderation insert with only spam set.
    /// </summary>
    public static IEnumerator ModerePartageMessageSpam(int idMessage, int idVotant, VotePartageMessageDelegate voteFct)
    {
        string query = "INSERT IGNORE INTO partage_moderation (id_message, id_votant, spoiler, hors_sujet, spam, hors_charte) VALUES (@idMessage, @idVotant, @spoiler, @horsSujet, @spam, @horsCharte)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idMessage", idMessage);
                command.Parameters.AddWithValue("@idVotant", idVotant);
                command.Parameters.AddWithValue("@spoiler", false);
                command.Parameters.AddWithValue("@horsSujet", false);
                command.Parameters.AddWithValue("@spam", true);
                command.Parameters.AddWithValue("@horsCharte", false);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            voteFct();
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Same moderation insert with only hors_charte set.
    /// </summary>
    public static IEnumerator ModerePartageMessageHorsCharte(int idMessage, int idVotant, VotePartageMessageDelegate voteFct)
    {
        string query = "INSERT IGNORE INTO partage_moderation (id_message, id_votant, spoiler, hors_sujet, spam, hors_charte) VALUES (@idMessage, @idVotant, @spoiler, @horsSujet, @spam, @horsCharte)";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@idMessage", idMessage);
                command.Parameters.AddWithValue("@idVotant", idVotant);
                command.Parameters.AddWithValue("@spoiler", false);
                command.Parameters.AddWithValue("@horsSujet", false);
                command.Parameters.AddWithValue("@spam", false);
                command.Parameters.AddWithValue("@horsCharte", true);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            voteFct();
            yield break;
        }
        Debug.LogError("Error with partage message in database");
    }

    /// <summary>
    /// Stores a newly started major event under the caller-chosen majorEvent.id, with the
    /// launcher's group and player ids, and calls functionOK with the same object only if the row
    /// was added.
    /// </summary>
    public static IEnumerator AddNewMajorEvent(QuestManager.CurrentMajorEvent majorEvent, MajorEventLauncher functionOK)
    {
        string query = "INSERT IGNORE INTO embranchement_encours (id, id_embranchement, id_groupe, id_utilisateur, date_depart, etat, reponse_aventurier,reponse_erudit,reponse_technophile,reponse_reporter) " +
                                    "VALUES (@id, @id_embranchement, @id_groupe, @id_utilisateur, @date_depart, @etat, @reponse_aventurier,@reponse_erudit,@reponse_technophile,@reponse_reporter)";
        int rowNb = -1;


        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@id", majorEvent.id);
                command.Parameters.AddWithValue("@id_embranchement", majorEvent.mEvent.id);
                command.Parameters.AddWithValue("@id_groupe", majorEvent.Launcher.player.GroupId);
                command.Parameters.AddWithValue("@id_utilisateur", majorEvent.Launcher.player.PlayerId);
                command.Parameters.AddWithValue("@date_depart", majorEvent.dateDepart);
                command.Parameters.AddWithValue("@etat", majorEvent.etat);
                // reponses is indexed 0 aventurier, 1 erudit, 2 technophile, 3 reporter, the same
                // order in which GetAllEventsAndQuests reads these columns back.
                command.Parameters.AddWithValue("@reponse_aventurier", majorEvent.reponses[0]);
                command.Parameters.AddWithValue("@reponse_erudit", majorEvent.reponses[1]);
                command.Parameters.AddWithValue("@reponse_technophile", majorEvent.reponses[2]);
                command.Parameters.AddWithValue("@reponse_reporter", majorEvent.reponses[3]);

                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

        if (rowNb == 1)
        {
            functionOK(majorEvent);
            yield break;
        }
        Debug.LogError("Error adding major event in database");
    }


    /// <summary>
    /// Rewrites the start date, state and four answers of the stored major event with
    /// majorEvent.id; the group and player keep the values first saved. Nothing is logged or
    /// reported afterwards.
    /// </summary>
    public static IEnumerator UpdateMajorEvent(QuestManager.CurrentMajorEvent majorEvent)
    {
        string query = "UPDATE embranchement_encours SET date_depart=@date, etat=@etat, reponse_aventurier=@reponse_aventurier,reponse_erudit=@reponse_erudit,reponse_technophile=@reponse_technophile,reponse_reporter=@reponse_reporter WHERE id=@id";
        int rowNb = -1;
        using (var command = new MySqlCommand())
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                command.Connection = conn;
                command.CommandText = query;

                command.Connection.Open();
                command.Parameters.AddWithValue("@id", majorEvent.id);
                command.Parameters.AddWithValue("@date", majorEvent.dateDepart);
                command.Parameters.AddWithValue("@etat", majorEvent.etat);
                command.Parameters.AddWithValue("@reponse_aventurier", majorEvent.reponses[0]);
                command.Parameters.AddWithValue("@reponse_erudit", majorEvent.reponses[1]);
                command.Parameters.AddWithValue("@reponse_technophile", majorEvent.reponses[2]);
                command.Parameters.AddWithValue("@reponse_reporter", majorEvent.reponses[3]);


                var result = command.BeginExecuteNonQuery();
                yield return result;
                rowNb = command.EndExecuteNonQuery(result);
                command.Connection.Close();
            }
        }

    }

}
