using UnityEngine;

/// <summary>
/// Habille un modèle 3D (homme ou femme) : pour chaque partie, seule la variante à l'indice donné reste active.
/// </summary>
public class Customizer : MonoBehaviour
{
    public GameObject[] skins = new GameObject[0];
    public GameObject[] hairs = new GameObject[0];
    public GameObject[] tops = new GameObject[0];
    public GameObject[] pants = new GameObject[0];
    public GameObject[] shoes = new GameObject[0];

    public void UpdateClothes(int skin, int hair, int top, int pants, int shoes)
    {
        Show(skins, skin);
        Show(hairs, hair);
        Show(tops, top);
        Show(this.pants, pants);
        Show(this.shoes, shoes);
    }

    private static void Show(GameObject[] parts, int index)
    {
        for (int i = 0; i < parts.Length; i++)
            parts[i].SetActive(i == index);
    }
}
