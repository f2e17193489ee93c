using UnityEngine;

/// <summary>
/// Fondu de tout l'écran : FadeOut le couvre peu à peu de texture (noire), FadeIn le découvre.
/// </summary>
public class FaderScreen : MonoBehaviour
{
    public Texture texture;
    public float duration = 1f;
    private float alpha;
    private float target;

    public void FadeIn()
    {
        target = 0f;
    }

    public void FadeOut()
    {
        target = 1f;
    }

    void Update()
    {
        float step = Time.deltaTime / duration;
        alpha = alpha < target ? System.Math.Min(alpha + step, target) : System.Math.Max(alpha - step, target);
    }

    void OnGUI()
    {
        if (alpha <= 0f || texture == null)
            return;
        Color color = Color.black;
        color.a = alpha;
        GUI.color = color;
        GUI.depth = -1000;
        GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.width, Screen.height), texture, new Rect(0, 0, 1, 1), true);
        GUI.color = Color.white;
    }
}
