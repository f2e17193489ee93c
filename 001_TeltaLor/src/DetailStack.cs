using UnityEngine;

public class DetailStack : MonoBehaviour {
	public Texture2D[] details;

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
