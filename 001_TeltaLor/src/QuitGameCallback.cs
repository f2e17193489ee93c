using UnityEngine;

public class QuitGameCallback : MonoBehaviour {

    public enum QuitFunction
    {
        QuitGame,
        QuitServer
    }

    public QuitFunction func = QuitFunction.QuitGame;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
