using UnityEngine;

public enum QuitGameFunction
{
    QuitGame,
    QuitServer
}

public class QuitGameCallback : MonoBehaviour {

    public QuitGameFunction func = QuitGameFunction.QuitGame;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
