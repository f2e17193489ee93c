using UnityEngine;

public class ShopPanel : MonoBehaviour {
	
	public UserData uData;
	public UILabel ecusdispo;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		ecusdispo.content.text = LanguageManager.CurrentLanguage.GetEntry("Shop_EcusDispo").Replace("%ecus%", uData.player.Ecus.ToString());
	}
}
