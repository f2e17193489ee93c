-- Made-up content, the least the jobs need. No accounts: the jobs create them.
-- Room 1 (scene s1_server) is RoomManager.firstRoomId; room 2 (s2_server) is the teleport destination.

-- Rooms. evenement: the NewRoom event a player gets on entering.
INSERT INTO lieu (id_lieu, nom_fr, monument_fr, isPublic, joueursMax, niveauDeLegende, evenement, nom_en, monument_en) VALUES
(1, 'Place du Marché', 'Fontaine des Tisserands', 1, 20, 0, 1, 'Market Square', 'Weavers'' Fountain'),
(2, 'Bibliothèque', 'Salle des Cartes', 1, 20, 0, 2, 'Library', ''),
-- Room 3 holds one player an instance; room 4 is a group room (one group an instance).
(3, 'Tour de Guet', 'Beffroi', 1, 1, 0, -1, 'Watchtower', 'Belfry'),
(4, 'Atelier', 'Salle des Métiers', 0, 20, 0, -1, 'Workshop', 'Guild Hall');

-- Events. type: 1 Porte, 2 Clic, 3 Objet, 4 Dialogue, 5 Animation (ref_anim: the PNJ proxy's method), 6 Special, 7 Groupe, 8 Parrain, 10 NewRoom, 11 BranchEvent.
INSERT INTO evenement (id, nom, type, log_evenement_fr, nom_en, log_evenement_en) VALUES
(1, 'Arrivée sur la place', 10, 'Vous êtes arrivé sur la place du marché.', 'Arrival on the square', 'You reached the market square.'),
(2, 'Découverte de la bibliothèque', 10, 'Vous avez découvert la bibliothèque.', 'Library found', ''),
(3, 'Fontaine examinée', 2, 'Vous avez examiné la fontaine.', '', ''),
(4, 'Affiche lue', 2, 'Vous avez lu l''affiche du marché.', '', ''),
(5, 'Chemin de la bibliothèque', 1, 'Vous avez pris le chemin de la bibliothèque.', '', ''),
(6, 'Rencontre avec Gaspard', 4, 'Vous avez parlé à Gaspard.', 'Met Gaspard', 'You talked to Gaspard.'),
(7, 'Carte obtenue', 3, 'Gaspard vous a donné une carte.', '', ''),
(8, 'Légende franchie', 1, 'Vous avez franchi la porte de légende.', '', ''),
(9, 'Légende refusée', 11, 'Votre groupe a refusé la légende.', '', ''),
(10, 'Premiers pas accomplis', 6, 'Quête « Premiers pas » terminée.', '', ''),
(11, 'Carte de Gaspard accomplie', 6, 'Quête « La carte de Gaspard » terminée.', '', ''),
(12, 'Carte examinée', 3, 'Vous avez étudié la carte.', '', ''),
(13, 'Filleul parrainé', 8, 'Un filleul vous a rejoint.', '', ''),
(14, 'Boussole examinée', 3, 'Vous avez étudié la boussole.', '', ''),
(15, 'Laurence ramasse', 5, 'Laurence a ramassé quelque chose.', '', ''),
(1000, 'Création du groupe', 7, 'Le groupe a été créé.', '', ''),
(1001, 'Nouveau membre', 7, 'Un membre a rejoint le groupe.', '', ''),
(1002, 'Membre exclu', 7, 'Un membre a été exclu du groupe.', '', ''),
(1003, 'Nouveau chef', 7, 'Le groupe a un nouveau chef.', '', ''),
(1004, 'Membre parti', 7, 'Un membre a quitté le groupe.', '', '');

UPDATE evenement SET ref_anim = 'StartAnimRamasseLaurence' WHERE id = 15;

-- Teleport destinations, unlocked by each room's NewRoom event.
INSERT INTO voyage_lieu (id_evenement, id_lieu) VALUES (1, 1), (2, 2);

-- Quests. Quest 1 starts with the account (its goals: the fountain's and the poster's details), quest 2 when
-- Gaspard has been met. Ending quest 1 (its event 10) gives an object.
INSERT INTO quete (id, nom_fr, description_fr, type, prestigeObtenu, ecusObtenu, eventDeclenche, eventTermine, nom_en, description_en) VALUES
(1, 'Premiers pas', 'Examinez la fontaine et lisez l''affiche du marché.', 0, 5, 10, -1, 10, 'First steps', 'Examine the fountain and read the market poster.'),
(2, 'La carte de Gaspard', 'Obtenez la carte de Gaspard et trouvez la bibliothèque.', 1, 5, 10, 6, 11, '', '');
-- Quest 3, given in the library, waits until the player has 5 prestige (what quest 1 gives).
INSERT INTO quete (id, nom_fr, description_fr, type, tailleGroupeRequis, prestigeRequis, prestigeObtenu, ecusObtenu, eventDeclenche, eventTermine) VALUES
(3, 'Le savoir des cartes', 'Étudiez la carte de Gaspard.', 1, 1, 5, 0, 5, 2, -1);
INSERT INTO but_quete (id_quete, id_evenement) VALUES (1, 3), (1, 4), (2, 7), (2, 2), (3, 12);
-- Crossing the legend door needs the map or having met Gaspard; studying the map needs the map; the poster
-- counts once the fountain has been examined.
INSERT INTO evenement_requis (id_ev, id_requis, ou) VALUES (8, 7, 1), (8, 6, 1), (12, 7, 0), (4, 3, 0);
INSERT INTO obtient (id_evenement, id_objet) VALUES (7, 1), (10, 6);

-- Room 1: a legend door to room 2 (keywords said in the local chat in front of it) and its major event; room 2:
-- a legend door back, where the first one arrives.
-- The first door no longer opens for a player who refused its legend (event 9).
INSERT INTO porte_de_legende (id, id_depart, id_arrivee, ref_unity_depart, ref_unity_arrivee, motcle, ref_unity_zone_depart, event_inactive, event_triggered) VALUES
(1, 1, 2, 'PorteLegende_Place', 'Arrivee_Legende', 'sesame,legende', 'ZonePorte_Place', 9, 8),
(2, 2, 1, 'PorteLegende_Bibliotheque', 'Entree', 'retour', 'ZonePorte_Bibliotheque', -1, -1);
INSERT INTO embranchement (id, id_porte, evenement_contraire) VALUES (1, 1, 9);

-- Interactive objects: in room 1 a detail with image, one without, an exit zone to room 2; the way back from room 2
-- and a detail there whose event makes Laurence pick something up (her scripted animation).
INSERT INTO objet_interactif (id, nom_fr, ref_unity, type, id_lieu, id_destination, ref_destination, valide_event, nom_en,
  desc_erudit_fr, desc_aventurier_fr, desc_technophile_fr, desc_reporter_fr, desc_erudit_en) VALUES
(1, 'Fontaine des Tisserands', 'Fontaine', 1, 1, -1, '', 3, 'Weavers'' Fountain',
  'Une inscription ancienne court sur la margelle.', 'Des pièces brillent au fond de l''eau.', 'Un vieux mécanisme fait tourner la roue.', 'Les passants s''y donnent rendez-vous.', 'An old inscription runs along the rim.'),
(2, 'Affiche du marché', 'Affiche', 2, 1, -1, '', 4, '',
  'L''affiche annonce la foire d''automne.', 'L''affiche annonce la foire d''automne.', 'L''affiche annonce la foire d''automne.', 'L''affiche annonce la foire d''automne.', ''),
(3, 'Vers la bibliothèque', 'Sortie_Bibliotheque', 3, 1, 2, 'Entree_Place', 5, 'To the library', '', '', '', '', ''),
(4, 'Vers la place', 'Sortie_Place', 3, 2, 1, 'Entree_Bibliotheque', -1, 'To the square', '', '', '', '', ''),
(8, 'Pupitre', 'Pupitre', 2, 2, -1, '', 15, '', 'Un pupitre couvert de cartes.', 'Un pupitre couvert de cartes.', 'Un pupitre couvert de cartes.', 'Un pupitre couvert de cartes.', '');
-- Room 1, within reach of the entrance: a chest (and its open lid) once the fountain has been examined, a lantern
-- until then, a statue (a detail with image) for adventurers only.
INSERT INTO objet_interactif (id, nom_fr, ref_unity, aventurierOnly, type, id_lieu, dispo_si_event, non_dispo_si_event, ref_affiche_cache,
  desc_erudit_fr, desc_aventurier_fr, desc_technophile_fr, desc_reporter_fr) VALUES
(5, 'Coffre des marchands', 'Coffre', 0, 2, 1, 3, -1, 'Coffre_Ouvert', 'Le coffre est ouvert.', 'Le coffre est ouvert.', 'Le coffre est ouvert.', 'Le coffre est ouvert.'),
(6, 'Lanterne', 'Lanterne', 0, 2, 1, -1, 3, '', 'Une lanterne éteinte.', 'Une lanterne éteinte.', 'Une lanterne éteinte.', 'Une lanterne éteinte.'),
(7, 'Statue du fondateur', 'Statue', 1, 1, 1, -1, -1, '', '', 'Une statue couverte de mousse.', '', '');

-- A PNJ in room 1 and its dialogue: intro, idle, both rewinds, roots (one for érudits, one for women), two
-- children of the first (their videos' lengths are in their MP4 headers under stubs/www). Another, without dialogue,
-- shows once the fountain has been examined and leaves once the poster has been read. In room 2 Laurence (intro, idle, rewinds).
INSERT INTO pnj (id, nom, id_lieu, showAtStart) VALUES (1, 'Gaspard', 1, 1), (2, 'Laurence', 2, 1);
INSERT INTO pnj (id, nom, id_lieu, showAtStart, idEvenementHide, idEvenementShow) VALUES (3, 'Colette', 1, 0, 4, 3);
INSERT INTO dialogue (id, type, PNJ_Name, video, idEvenementDesactive, question_fr, reponse_fr, question_en, reponse_en) VALUES
(1, 1, 'gaspard', 'gaspard_entree.mp4', -1, 'Bonjour !', 'Bienvenue sur la place, voyageur.', 'Hello!', 'Welcome to the square, traveller.'),
(2, 2, 'gaspard', 'gaspard_attente.mp4', -1, '', '', '', ''),
(3, 3, 'gaspard', 'gaspard_debut.mp4', -1, 'Revenir au début', 'Que veux-tu savoir ?', 'Back to the start', 'What do you want to know?'),
(4, 4, 'gaspard', 'gaspard_retour.mp4', -1, 'Revenir en arrière', 'Bien sûr.', 'Go back', 'Of course.'),
(5, 0, 'gaspard', 'gaspard_cartes.mp4', -1, 'Que vends-tu ?', 'Des cartes de la ville.', 'What do you sell?', 'Maps of the town.'),
(6, 0, 'gaspard', 'gaspard_carte.mp4', 7, 'Puis-je avoir une carte ?', 'Tiens, prends celle-ci.', '', ''),
(7, 0, 'gaspard', 'gaspard_fontaine.mp4', -1, 'Parle-moi de la fontaine.', 'Elle date des premiers tisserands.', '', ''),
(8, 1, 'laurence', 'laurence_entree.mp4', -1, 'Bonjour !', 'Chut, on lit ici.', '', ''),
(9, 2, 'laurence', 'laurence_attente.mp4', -1, '', '', '', ''),
(10, 3, 'laurence', 'laurence_debut.mp4', -1, 'Revenir au début', 'Oui ?', '', ''),
(11, 4, 'laurence', 'laurence_retour.mp4', -1, 'Revenir en arrière', 'Bien.', '', ''),
(12, 0, 'gaspard', 'gaspard_bibliotheque.mp4', -1, 'Où est la bibliothèque ?', 'Passe la sortie, derrière toi.', '', '');
INSERT INTO dialogue (id, type, PNJ_Name, video, dispoAventurier, dispoTechnophile, dispoReporter, onlyFem, question_fr, reponse_fr) VALUES
(13, 0, 'gaspard', 'gaspard_savants.mp4', 0, 0, 0, 0, 'Connais-tu les savants de la ville ?', 'Ils se retrouvent à la bibliothèque.'),
(14, 0, 'gaspard', 'gaspard_dames.mp4', 1, 1, 1, 1, 'Que portent les dames cette saison ?', 'Des foulards de soie.');
INSERT INTO closure_table_dialogue (id_parent, id_enfant) VALUES (5, 6), (5, 12);
INSERT INTO recompense (id_dialogue, id_evenement) VALUES (1, 6), (6, 7);
INSERT INTO requis (id_dialogue, id_evenement) VALUES (7, 3);

-- Objects. 1, 6: quest objects (not sold); 2-5: accessories and tops in the shop; 14-46: the starting outfits
-- AccountManager.CreateAccount gives (top, pants, shoes in its order; id_unity = the top/pants/shoes value it sets).
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, equival, prix, ev_a_lancer, nom_en,
  desc_erudit_fr, desc_aventurier_fr, desc_technophile_fr, desc_reporter_fr) VALUES
(1, 'Carte de la ville', 1, 'icone_quete', 0, -1, -1, -1, 12, 'Town map', 'Une carte dessinée par Gaspard.', 'Une carte dessinée par Gaspard.', 'Une carte dessinée par Gaspard.', 'Une carte dessinée par Gaspard.'),
(2, 'Foulard', 5, 'icone_accessoire', 0, 1, 3, 0, -1, 'Scarf', 'Un foulard de soie.', 'Un foulard de soie.', 'Un foulard de soie.', 'Un foulard de soie.'),
(3, 'Chapeau', 5, 'icone_accessoire', 0, 0, 2, 0, -1, 'Hat', 'Un chapeau de feutre.', 'Un chapeau de feutre.', 'Un chapeau de feutre.', 'Un chapeau de feutre.'),
(4, 'Tunique brodée', 2, 'icone_haut', 2, 1, 5, 10, -1, 'Embroidered tunic', 'Une tunique brodée.', 'Une tunique brodée.', 'Une tunique brodée.', 'Une tunique brodée.'),
(5, 'Chemise brodée', 2, 'icone_haut', 1, 0, 4, 10, -1, 'Embroidered shirt', 'Une chemise brodée.', 'Une chemise brodée.', 'Une chemise brodée.', 'Une chemise brodée.'),
(6, 'Insigne du marché', 1, 'icone_quete', 0, -1, -1, -1, -1, 'Market badge', 'L''insigne des habitués du marché.', 'L''insigne des habitués du marché.', 'L''insigne des habitués du marché.', 'L''insigne des habitués du marché.');
-- For sale to all: a free compass that triggers an event when examined, a cape for 5 of prestige; a free waistcoat for men.
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, prix, prestige, ev_a_lancer,
  desc_erudit_fr, desc_aventurier_fr, desc_technophile_fr, desc_reporter_fr) VALUES
(7, 'Boussole', 5, 'icone_accessoire', 0, -1, 0, 0, 14, 'Une boussole de cuivre.', 'Une boussole de cuivre.', 'Une boussole de cuivre.', 'Une boussole de cuivre.'),
(8, 'Cape du héros', 5, 'icone_accessoire', 0, -1, 0, 5, -1, 'Une cape rouge.', 'Une cape rouge.', 'Une cape rouge.', 'Une cape rouge.'),
(9, 'Gilet', 2, 'icone_haut', 2, 0, 0, 0, -1, 'Un gilet de laine.', 'Un gilet de laine.', 'Un gilet de laine.', 'Un gilet de laine.');
-- Women (genre 1).
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_aventurier_fr) VALUES
(25, 'Veste de l''aventurière', 2, 'icone_haut', 4, 1, 'Tenue de départ.'),
(35, 'Pantalon de l''aventurière', 3, 'icone_bas', 3, 1, 'Tenue de départ.'),
(39, 'Bottes de l''aventurière', 4, 'icone_chaussures', 2, 1, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_erudit_fr) VALUES
(14, 'Chemisier de l''érudite', 2, 'icone_haut', 1, 1, 'Tenue de départ.'),
(16, 'Jupe de l''érudite', 3, 'icone_bas', 1, 1, 'Tenue de départ.'),
(15, 'Souliers de l''érudite', 4, 'icone_chaussures', 1, 1, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_reporter_fr) VALUES
(26, 'Blouson de la reporter', 2, 'icone_haut', 3, 1, 'Tenue de départ.'),
(34, 'Jean de la reporter', 3, 'icone_bas', 2, 1, 'Tenue de départ.'),
(40, 'Baskets de la reporter', 4, 'icone_chaussures', 3, 1, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_technophile_fr) VALUES
(20, 'Haut de la technophile', 2, 'icone_haut', 0, 1, 'Tenue de départ.'),
(21, 'Pantalon de la technophile', 3, 'icone_bas', 0, 1, 'Tenue de départ.'),
(22, 'Chaussures de la technophile', 4, 'icone_chaussures', 0, 1, 'Tenue de départ.');
-- Men (genre 0).
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_aventurier_fr) VALUES
(31, 'Veste de l''aventurier', 2, 'icone_haut', 3, 0, 'Tenue de départ.'),
(38, 'Pantalon de l''aventurier', 3, 'icone_bas', 3, 0, 'Tenue de départ.'),
(42, 'Bottes de l''aventurier', 4, 'icone_chaussures', 2, 0, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_erudit_fr) VALUES
(32, 'Redingote de l''érudit', 2, 'icone_haut', 6, 0, 'Tenue de départ.'),
(45, 'Pantalon de l''érudit', 3, 'icone_bas', 4, 0, 'Tenue de départ.'),
(43, 'Souliers de l''érudit', 4, 'icone_chaussures', 3, 0, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_reporter_fr) VALUES
(33, 'Blouson du reporter', 2, 'icone_haut', 7, 0, 'Tenue de départ.'),
(46, 'Jean du reporter', 3, 'icone_bas', 5, 0, 'Tenue de départ.'),
(44, 'Baskets du reporter', 4, 'icone_chaussures', 4, 0, 'Tenue de départ.');
INSERT INTO objet_d_inventaire (id, nom, type, ref_unity, id_unity, genre, desc_technophile_fr) VALUES
(17, 'Haut du technophile', 2, 'icone_haut', 0, 0, 'Tenue de départ.'),
(18, 'Pantalon du technophile', 3, 'icone_bas', 0, 0, 'Tenue de départ.'),
(19, 'Chaussures du technophile', 4, 'icone_chaussures', 0, 0, 'Tenue de départ.');
