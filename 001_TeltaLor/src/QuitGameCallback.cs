using UnityEngine;

public enum QuitFunction
{
    QuitGame,
    QuitServer
}

public class QuitGameCallback : MonoBehaviour {

    public QuitFunction func = QuitFunction.QuitGame;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
