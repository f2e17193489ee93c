namespace TeltaLor
{
  /// <summary>
  /// couleur des ossatures des Classes
  /// </summary>
  public enum PlayerColor
  {
    Violet,
    Indigo,
    Bleu,
    Vert,
    Jaune,
    Orange,
    Rouge
  }
}
