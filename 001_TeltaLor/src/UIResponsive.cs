using UnityEngine;

/// <summary>
/// Met les contrôles UIControl à l'échelle de l'écran : ils sont placés sur une surface de
/// référence de 1920 x 1280, agrandie ou réduite sans déformation et centrée (middle).
/// La matrice est gardée jusqu'à ce que CleanMatrices soit remis à true (changement de taille d'écran).
/// </summary>
public static class UIResponsive
{
    public enum PositionDef
    {
        middle
    }

    public static bool CleanMatrices = true;

    private const float refWidth = 1920f;
    private const float refHeight = 1280f;
    private static Matrix4x4 matrix;
    private static Matrix4x4 savedMatrix;

    public static void BeginGUI(PositionDef position)
    {
        if (CleanMatrices)
        {
            float scale = System.Math.Min(Screen.width / refWidth, Screen.height / refHeight);
            Vector3 offset = new Vector3((Screen.width - refWidth * scale) / 2f, (Screen.height - refHeight * scale) / 2f, 0f);
            matrix = Matrix4x4.TRS(offset, Quaternion.identity, new Vector3(scale, scale, 1f));
            CleanMatrices = false;
        }
        savedMatrix = GUI.matrix;
        GUI.matrix = matrix;
    }

    public static void EndGUI()
    {
        GUI.matrix = savedMatrix;
    }
}
