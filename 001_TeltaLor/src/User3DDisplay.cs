/*
 * Keeps a male and a female character model across scene loads, with at most one of them active.
 * SetVisual applies a player's skin, hair and clothes to the model that matches their gender.
 * current records the active model, so SetVisual only switches objects when the gender changes.
 * RotateModel turns both models by delta degrees, so they stay aligned when one replaces the
 * other.
 */
using UnityEngine;

public class User3DDisplay : MonoBehaviour {

    public GameObject homme;
    public GameObject femme;
    public Customizer hCust;
    public Customizer wCust;
    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
	void Start () {
        hCust = homme.GetComponent<Customizer>();
        wCust = femme.GetComponent<Customizer>();
	}
    public float delta;
	// Update is called once per frame
	void Update () {
	}
	
	public void SetGender(TeltaLor.PlayerGender g) {
		homme.SetActive(g == TeltaLor.PlayerGender.Homme);
		femme.SetActive(g == TeltaLor.PlayerGender.Femme);
		// Any gender other than Homme makes femme current, even None, which leaves both models
		// inactive.
		current = g == TeltaLor.PlayerGender.Homme ? homme : femme;
	}

    public GameObject current;
    public void RotateModel()
    {
        homme.transform.Rotate(Vector3.up, delta);
        femme.transform.Rotate(Vector3.up, delta);
    }

    public void SetVisual(TeltaLor.PlayerInfo player)
    {
        if (player.Gender == TeltaLor.PlayerGender.Homme)
        {
            hCust.UpdateClothes(player.skin, player.hair, player.top, player.pants, player.shoes);
            if (current != homme)
            {
                homme.SetActive(true);
                femme.SetActive(false);
            }
            current = homme;
        }
        else
        {
            wCust.UpdateClothes(player.skin, player.hair, player.top, player.pants, player.shoes);
            if (current != femme)
            {
                homme.SetActive(false);
                femme.SetActive(true);
            }
            current = femme;
        }
    }
}
