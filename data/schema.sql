-- Schema of the game database, as MySQLAccess.cs reads and writes it (MariaDB; load with the mariadb client).
-- Column order is the reader's ordinal order (`SELECT *`). Booleans are TINYINT(1).
-- Event ids default to -1 (no event); content text defaults to '' (the code falls back from EN to FR on '').
-- No foreign keys: the code writes -1 for "none" (id_Groupe, parrain, messagerie.id_Groupe).

CREATE TABLE utilisateur (
  id INT AUTO_INCREMENT PRIMARY KEY,
  login VARCHAR(64) NOT NULL UNIQUE,
  loginDisplay VARCHAR(64),
  mail VARCHAR(255),
  parrain INT NOT NULL DEFAULT -1,
  prestige INT NOT NULL DEFAULT 0,
  ecus INT NOT NULL DEFAULT 0,
  classe INT NOT NULL DEFAULT 0,
  adn INT NOT NULL DEFAULT 0,
  feminin TINYINT(1) NOT NULL DEFAULT 0,
  mdp VARCHAR(64),
  description TEXT,
  nbChangementClasse INT NOT NULL DEFAULT 0,
  ip VARCHAR(64),
  chef TINYINT(1) NOT NULL DEFAULT 0,
  id_Groupe INT NOT NULL DEFAULT -1,
  id_lieu INT NOT NULL,
  dernierChgGroupe DATETIME NULL,
  skin INT NOT NULL DEFAULT 0,
  hair INT NOT NULL DEFAULT 0,
  top INT NOT NULL DEFAULT 0,
  pants INT NOT NULL DEFAULT 0,
  shoes INT NOT NULL DEFAULT 0,
  dernierVotePartage DATETIME NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- id is the user id.
CREATE TABLE possede_objet (
  id INT NOT NULL,
  id_Objet_d_inventaire INT NOT NULL,
  equipe TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (id, id_Objet_d_inventaire)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE realise_evenement (
  id_utilisateur INT NOT NULL,
  id_evenement INT NOT NULL,
  id_utilisateurSource INT NOT NULL DEFAULT -1,
  temps DATETIME NOT NULL,
  PRIMARY KEY (id_utilisateur, id_evenement)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE realise_quete (
  id_utilisateur INT NOT NULL,
  id_quete INT NOT NULL,
  etat INT NOT NULL DEFAULT 0,
  active TINYINT(1) NOT NULL DEFAULT 0,
  show_q TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (id_utilisateur, id_quete)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE groupe (
  id INT AUTO_INCREMENT PRIMARY KEY,
  nom VARCHAR(64) NOT NULL UNIQUE,
  prestige INT NOT NULL DEFAULT 0,
  description TEXT,
  derniereExclusion DATETIME NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- groupe.prestige: the sum of its members' prestige, kept as a player's prestige or group changes (the lobby reads it at its start).
-- It adds and takes off the row's own prestige: a sum read from utilisateur would lock the mates' rows and deadlock their updates.
CREATE TRIGGER groupe_prestige AFTER UPDATE ON utilisateur FOR EACH ROW
  UPDATE groupe SET groupe.prestige = groupe.prestige + IF(groupe.id = NEW.id_Groupe, NEW.prestige, 0) - IF(groupe.id = OLD.id_Groupe, OLD.prestige, 0)
    WHERE groupe.id IN (OLD.id_Groupe, NEW.id_Groupe);

-- Invitations to a group, one per invited user; written by sendMail, removed by JoinGroup/quit_group.
CREATE TABLE demandeARejoindre (
  id_utilisateur INT NOT NULL,
  id_groupe INT NOT NULL,
  id_message INT NOT NULL DEFAULT -1,
  PRIMARY KEY (id_utilisateur, id_groupe)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- date is read with GetString, hence text.
CREATE TABLE log_groupe (
  id INT AUTO_INCREMENT PRIMARY KEY,
  texte TEXT NOT NULL,
  date VARCHAR(32) NOT NULL,
  id_groupe INT NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE messagerie (
  id INT AUTO_INCREMENT PRIMARY KEY,
  id_utilisateur_source INT NOT NULL,
  objet VARCHAR(255),
  corps_de_texte TEXT,
  sendDate DATETIME NOT NULL,
  id_Groupe INT NOT NULL DEFAULT -1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per recipient; its id is the mail id the client sees.
CREATE TABLE message_ref (
  id INT AUTO_INCREMENT PRIMARY KEY,
  id_message INT NOT NULL,
  id_destinataire INT NOT NULL,
  lu TINYINT(1) NOT NULL DEFAULT 0,
  supprime TINYINT(1) NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- id_lieu N is served by the game scene s<N>_server. isPublic 1 = FREE room, 0 = GROUP room.
CREATE TABLE lieu (
  id_lieu INT PRIMARY KEY,
  nom_fr VARCHAR(128) NOT NULL DEFAULT '',
  monument_fr VARCHAR(128) NOT NULL DEFAULT '',
  isPublic TINYINT(1) NOT NULL DEFAULT 1,
  joueursMax INT NOT NULL DEFAULT 20,
  niveauDeLegende INT NOT NULL DEFAULT 0,
  evenement INT NOT NULL DEFAULT -1,
  nom_en VARCHAR(128) NOT NULL DEFAULT '',
  monument_en VARCHAR(128) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Teleport destinations: the event that unlocks the room.
CREATE TABLE voyage_lieu (
  id_evenement INT PRIMARY KEY,
  id_lieu INT NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Exactly 10 columns: GetLocalPorte reads embranchement.id at index 10 of porte_de_legende LEFT JOIN embranchement.
CREATE TABLE porte_de_legende (
  id INT PRIMARY KEY,
  id_depart INT NOT NULL,
  id_arrivee INT NOT NULL,
  ref_unity_depart VARCHAR(128) NOT NULL DEFAULT '',
  ref_unity_arrivee VARCHAR(128) NOT NULL DEFAULT '',
  motcle VARCHAR(255) NOT NULL DEFAULT '',
  ref_unity_zone_depart VARCHAR(128) NOT NULL DEFAULT '',
  event_active INT NOT NULL DEFAULT -1,
  event_inactive INT NOT NULL DEFAULT -1,
  event_triggered INT NOT NULL DEFAULT -1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Major events; id first, and no id_depart/id_arrivee columns (GetLocalPorte's WHERE is unqualified).
CREATE TABLE embranchement (
  id INT PRIMARY KEY,
  id_porte INT NOT NULL,
  evenement_contraire INT NOT NULL DEFAULT -1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Running major events; id is given by the caller.
CREATE TABLE embranchement_encours (
  id INT PRIMARY KEY,
  id_embranchement INT NOT NULL,
  id_groupe INT NOT NULL DEFAULT -1,
  id_utilisateur INT NOT NULL,
  date_depart DATETIME NOT NULL,
  etat INT NOT NULL DEFAULT 0,
  reponse_aventurier INT NOT NULL DEFAULT 0,
  reponse_erudit INT NOT NULL DEFAULT 0,
  reponse_technophile INT NOT NULL DEFAULT 0,
  reponse_reporter INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- type: InteractiveObjectType (0 PorteLegende, 1 DetailImage, 2 DetailSansImage, 3 ChangementZone, 4 EvenementSimple, 5 AnimPnj).
-- ref_unity is the scene object and the picture name; ref_destination the entrance object in the destination scene.
CREATE TABLE objet_interactif (
  id INT PRIMARY KEY,
  nom_fr VARCHAR(128) NOT NULL DEFAULT '',
  ref_unity VARCHAR(128) NOT NULL DEFAULT '',
  aventurierOnly TINYINT(1) NOT NULL DEFAULT 0,
  desc_erudit_fr TEXT NOT NULL DEFAULT '',
  desc_aventurier_fr TEXT NOT NULL DEFAULT '',
  desc_technophile_fr TEXT NOT NULL DEFAULT '',
  desc_reporter_fr TEXT NOT NULL DEFAULT '',
  type INT NOT NULL DEFAULT 2,
  id_lieu INT NOT NULL,
  id_destination INT NOT NULL DEFAULT -1,
  ref_destination VARCHAR(128) NOT NULL DEFAULT '',
  dispo_si_event INT NOT NULL DEFAULT -1,
  non_dispo_si_event INT NOT NULL DEFAULT -1,
  valide_event INT NOT NULL DEFAULT -1,
  ref_affiche_cache VARCHAR(128) NOT NULL DEFAULT '',
  nom_en VARCHAR(128) NOT NULL DEFAULT '',
  desc_erudit_en TEXT NOT NULL DEFAULT '',
  desc_aventurier_en TEXT NOT NULL DEFAULT '',
  desc_technophile_en TEXT NOT NULL DEFAULT '',
  desc_reporter_en TEXT NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- type: ShopObjectType (1 Quest, 2 Top, 3 Pants, 4 Shoes, 5 Accessoire); genre: PlayerGender (0 Homme, 1 Femme, -1 both).
-- An empty class description means "not for that class"; a negative prix keeps the object out of the shop list.
CREATE TABLE objet_d_inventaire (
  id INT PRIMARY KEY,
  nom VARCHAR(128) NOT NULL DEFAULT '',
  desc_erudit_fr TEXT NOT NULL DEFAULT '',
  desc_aventurier_fr TEXT NOT NULL DEFAULT '',
  desc_technophile_fr TEXT NOT NULL DEFAULT '',
  desc_reporter_fr TEXT NOT NULL DEFAULT '',
  type INT NOT NULL,
  ref_unity VARCHAR(128) NOT NULL DEFAULT '',
  id_unity INT NOT NULL DEFAULT 0,
  genre INT NOT NULL DEFAULT -1,
  equival INT NOT NULL DEFAULT -1,
  prix INT NOT NULL DEFAULT 0,
  prestige INT NOT NULL DEFAULT 0,
  ev_a_lancer INT NOT NULL DEFAULT -1,
  ev_debloqueur INT NOT NULL DEFAULT -1,
  nom_en VARCHAR(128) NOT NULL DEFAULT '',
  desc_erudit_en TEXT NOT NULL DEFAULT '',
  desc_aventurier_en TEXT NOT NULL DEFAULT '',
  desc_technophile_en TEXT NOT NULL DEFAULT '',
  desc_reporter_en TEXT NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- type: GalvinorQuest.EventType (0 None ... 11 BranchEvent).
CREATE TABLE evenement (
  id INT PRIMARY KEY,
  nom VARCHAR(128) NOT NULL DEFAULT '',
  type INT NOT NULL DEFAULT 0,
  log_evenement_fr TEXT NOT NULL DEFAULT '',
  id_public INT NULL,
  parametreInt INT NOT NULL DEFAULT 0,
  none1 INT NULL,
  none2 INT NULL,
  avancement INT NULL,
  ref_anim VARCHAR(128) NOT NULL DEFAULT '',
  log_evenement_en TEXT NOT NULL DEFAULT '',
  nom_en VARCHAR(128) NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- type: QuestType (0 Main, 1 Secondary); eventDeclenche starts the quest (-1: from the start), eventTermine ends it.
CREATE TABLE quete (
  id INT PRIMARY KEY,
  nom_fr VARCHAR(128) NOT NULL DEFAULT '',
  description_fr TEXT NOT NULL DEFAULT '',
  type INT NOT NULL DEFAULT 0,
  tailleGroupeRequis INT NOT NULL DEFAULT 1,
  prestigeRequis INT NOT NULL DEFAULT 0,
  disponibleErudit TINYINT(1) NOT NULL DEFAULT 1,
  disponibleAventurier TINYINT(1) NOT NULL DEFAULT 1,
  disponibleTechnophile TINYINT(1) NOT NULL DEFAULT 1,
  disponibleReporter TINYINT(1) NOT NULL DEFAULT 1,
  prestigeObtenu INT NOT NULL DEFAULT 0,
  ecusObtenu INT NOT NULL DEFAULT 0,
  eventDeclenche INT NOT NULL DEFAULT -1,
  eventTermine INT NOT NULL DEFAULT -1,
  nom_en VARCHAR(128) NOT NULL DEFAULT '',
  description_en TEXT NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The goal events of a quest.
CREATE TABLE but_quete (
  id_quete INT NOT NULL,
  id_evenement INT NOT NULL,
  PRIMARY KEY (id_quete, id_evenement)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Event id_ev needs id_requis; ou = 1 when any one of the rows of id_ev is enough.
CREATE TABLE evenement_requis (
  id_ev INT NOT NULL,
  id_requis INT NOT NULL,
  ou TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (id_ev, id_requis)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The objects an event gives.
CREATE TABLE obtient (
  id_evenement INT NOT NULL,
  id_objet INT NOT NULL,
  PRIMARY KEY (id_evenement, id_objet)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE pnj (
  id INT AUTO_INCREMENT PRIMARY KEY,
  nom VARCHAR(64) NOT NULL,
  id_lieu INT NOT NULL,
  showAtStart TINYINT(1) NOT NULL DEFAULT 1,
  idEvenementHide INT NOT NULL DEFAULT -1,
  idEvenementShow INT NOT NULL DEFAULT -1
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- type: DialogueNodeType (0 Normal, 1 Entree, 2 Idle, 3 GlobalRewind, 4 SimpleRewind); PNJ_Name is the PNJ name in lower case.
CREATE TABLE dialogue (
  id INT PRIMARY KEY,
  dispoErudit TINYINT(1) NOT NULL DEFAULT 1,
  dispoAventurier TINYINT(1) NOT NULL DEFAULT 1,
  dispoTechnophile TINYINT(1) NOT NULL DEFAULT 1,
  dispoReporter TINYINT(1) NOT NULL DEFAULT 1,
  question_fr TEXT NOT NULL DEFAULT '',
  reponse_fr TEXT NOT NULL DEFAULT '',
  video VARCHAR(128) NOT NULL DEFAULT '',
  type INT NOT NULL DEFAULT 0,
  PNJ_Name VARCHAR(64) NOT NULL,
  onlyFem TINYINT(1) NOT NULL DEFAULT 0,
  onlyMasc TINYINT(1) NOT NULL DEFAULT 0,
  idEvenementDesactive INT NOT NULL DEFAULT -1,
  question_en TEXT NOT NULL DEFAULT '',
  reponse_en TEXT NOT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Direct parent -> child edges between Normal nodes (the loader treats every row as a direct edge).
CREATE TABLE closure_table_dialogue (
  id_parent INT NOT NULL,
  id_enfant INT NOT NULL,
  PRIMARY KEY (id_parent, id_enfant)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Events a dialogue node gives.
CREATE TABLE recompense (
  id_dialogue INT NOT NULL,
  id_evenement INT NOT NULL,
  PRIMARY KEY (id_dialogue, id_evenement)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Events a dialogue node needs.
CREATE TABLE requis (
  id_dialogue INT NOT NULL,
  id_evenement INT NOT NULL,
  PRIMARY KEY (id_dialogue, id_evenement)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partage_message (
  id INT AUTO_INCREMENT PRIMARY KEY,
  id_auteur INT NOT NULL,
  texte TEXT,
  date_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partage_moderation (
  id_message INT NOT NULL,
  id_votant INT NOT NULL,
  spoiler TINYINT(1) NOT NULL DEFAULT 0,
  hors_sujet TINYINT(1) NOT NULL DEFAULT 0,
  spam TINYINT(1) NOT NULL DEFAULT 0,
  hors_charte TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (id_message, id_votant)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE partage_vote (
  id_message INT NOT NULL,
  id_votant INT NOT NULL,
  date_vote DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (id_message, id_votant)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stored procedures. MySql.Data binds the C# parameters by these names.
-- Parameters shadow columns of the same name, so columns are qualified with their table.
DELIMITER //

-- res: new groupe.id; -1 unknown user, -2 already in a group, -3 name taken.
CREATE PROCEDURE create_group(IN idUtilisateur INT, IN groupName VARCHAR(64), IN description TEXT, OUT res INT)
BEGIN
  DECLARE grp INT DEFAULT NULL;
  SELECT utilisateur.id_Groupe INTO grp FROM utilisateur WHERE utilisateur.id = idUtilisateur;
  IF grp IS NULL THEN SET res = -1;
  ELSEIF grp <> -1 THEN SET res = -2;
  ELSEIF EXISTS (SELECT 1 FROM groupe WHERE groupe.nom = groupName) THEN SET res = -3;
  ELSE
    INSERT INTO groupe (nom, description) VALUES (groupName, description);
    SET res = LAST_INSERT_ID();
    UPDATE utilisateur SET utilisateur.id_Groupe = res, utilisateur.chef = 1, utilisateur.dernierChgGroupe = NOW()
      WHERE utilisateur.id = idUtilisateur;
  END IF;
END //

-- res: 1 quit, 2 quit and newChief took over, 3 last member gone and group deleted; -1 not a member. newChief: user id or -1.
CREATE PROCEDURE quit_group(IN id_group INT, IN id_utilisateur INT, OUT res INT, OUT newChief INT)
BEGIN
  DECLARE wasChef TINYINT DEFAULT NULL;
  SET newChief = -1;
  SELECT utilisateur.chef INTO wasChef FROM utilisateur
    WHERE utilisateur.id = id_utilisateur AND utilisateur.id_Groupe = id_group;
  IF wasChef IS NULL THEN SET res = -1;
  ELSE
    UPDATE utilisateur SET utilisateur.id_Groupe = -1, utilisateur.chef = 0, utilisateur.dernierChgGroupe = NOW()
      WHERE utilisateur.id = id_utilisateur;
    IF NOT EXISTS (SELECT 1 FROM utilisateur WHERE utilisateur.id_Groupe = id_group) THEN
      DELETE FROM groupe WHERE groupe.id = id_group;
      DELETE FROM demandeARejoindre WHERE demandeARejoindre.id_groupe = id_group;
      SET res = 3;
    ELSEIF wasChef THEN
      SELECT MIN(utilisateur.id) INTO newChief FROM utilisateur WHERE utilisateur.id_Groupe = id_group;
      UPDATE utilisateur SET utilisateur.chef = 1 WHERE utilisateur.id = newChief;
      SET res = 2;
    ELSE SET res = 1;
    END IF;
  END IF;
END //

-- res: 1 excluded; 0 not a member, or the group's last exclusion is less than minDate days old.
CREATE PROCEDURE exclude_from_group(IN id_groupe INT, IN id_utilisateur INT, IN minDate INT, OUT res INT)
BEGIN
  SET res = 0;
  IF EXISTS (SELECT 1 FROM utilisateur WHERE utilisateur.id = id_utilisateur AND utilisateur.id_Groupe = id_groupe)
     AND EXISTS (SELECT 1 FROM groupe WHERE groupe.id = id_groupe
       AND (groupe.derniereExclusion IS NULL OR groupe.derniereExclusion <= NOW() - INTERVAL minDate DAY)) THEN
    UPDATE utilisateur SET utilisateur.id_Groupe = -1, utilisateur.chef = 0, utilisateur.dernierChgGroupe = NOW()
      WHERE utilisateur.id = id_utilisateur;
    UPDATE groupe SET groupe.derniereExclusion = NOW() WHERE groupe.id = id_groupe;
    SET res = 1;
  END IF;
END //

-- Answers an invitation (idMessage: the mail id the client saw). res: 1 done; -1 joining failed (user already in a group, or no such group).
CREATE PROCEDURE JoinGroup(IN idMessage INT, IN idGroup INT, IN idUtilisateur INT, IN isJoining TINYINT(1), OUT res INT)
BEGIN
  DECLARE grp INT DEFAULT NULL;
  SET res = 1;
  IF isJoining THEN
    SELECT groupe.id INTO grp FROM groupe WHERE groupe.id = idGroup;
    UPDATE utilisateur SET utilisateur.id_Groupe = idGroup, utilisateur.chef = 0, utilisateur.dernierChgGroupe = NOW()
      WHERE utilisateur.id = idUtilisateur AND utilisateur.id_Groupe = -1 AND grp IS NOT NULL;
    IF ROW_COUNT() <> 1 THEN SET res = -1; END IF;
  END IF;
  IF res = 1 THEN
    DELETE FROM demandeARejoindre WHERE demandeARejoindre.id_utilisateur = idUtilisateur AND demandeARejoindre.id_groupe = idGroup;
  END IF;
END //

-- One recipient of sendMail: dest is a user id or -1 on the way in, the message_ref id or -1 on the way out.
CREATE PROCEDURE sendMail_dest(IN msg INT, IN grp INT, INOUT dest INT)
BEGIN
  DECLARE r INT;
  IF dest <> -1 THEN
    INSERT INTO message_ref (id_message, id_destinataire) VALUES (msg, dest);
    SET r = LAST_INSERT_ID();
    IF grp <> -1 THEN
      INSERT IGNORE INTO demandeARejoindre (id_utilisateur, id_groupe, id_message) VALUES (dest, grp, r);
    END IF;
    SET dest = r;
  END IF;
END //

-- inGroup <> -1 makes the mail an invitation to that group for each recipient.
CREATE PROCEDURE sendMail(IN inSourceMail INT, IN inObjet VARCHAR(255), IN inMail TEXT, IN inGroup INT,
  INOUT dest_mail1 INT, INOUT dest_mail2 INT, INOUT dest_mail3 INT, INOUT dest_mail4 INT, INOUT dest_mail5 INT,
  INOUT dest_mail6 INT, INOUT dest_mail7 INT, INOUT dest_mail8 INT, INOUT dest_mail9 INT, INOUT dest_mail10 INT,
  OUT outDate DATETIME)
BEGIN
  DECLARE msg INT;
  SET outDate = NOW();
  INSERT INTO messagerie (id_utilisateur_source, objet, corps_de_texte, sendDate, id_Groupe)
    VALUES (inSourceMail, inObjet, inMail, outDate, inGroup);
  SET msg = LAST_INSERT_ID();
  CALL sendMail_dest(msg, inGroup, dest_mail1);
  CALL sendMail_dest(msg, inGroup, dest_mail2);
  CALL sendMail_dest(msg, inGroup, dest_mail3);
  CALL sendMail_dest(msg, inGroup, dest_mail4);
  CALL sendMail_dest(msg, inGroup, dest_mail5);
  CALL sendMail_dest(msg, inGroup, dest_mail6);
  CALL sendMail_dest(msg, inGroup, dest_mail7);
  CALL sendMail_dest(msg, inGroup, dest_mail8);
  CALL sendMail_dest(msg, inGroup, dest_mail9);
  CALL sendMail_dest(msg, inGroup, dest_mail10);
END //

DELIMITER ;
