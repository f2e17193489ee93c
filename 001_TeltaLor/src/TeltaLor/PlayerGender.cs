namespace TeltaLor
{
  /// <summary>
  /// genre des joueurs, correspondance entiere avec la base de donnée
  /// </summary>
  public enum PlayerGender
  {
    Homme,            // 0 ~ genre masculin
    Femme,            // 1 ~ genre feminin
    None = -1         //-1 ~ No Gender dans le cas où l'adn est utilisé pour une race sans genre
  };
}
