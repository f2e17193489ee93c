using UnityEngine;

public class ScreenPosition : MonoBehaviour {

    public UIButton btn;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(gameObject.transform.position);
        viewportPoint.x *= 1920f;
        viewportPoint.y = 1280f - 1280f * viewportPoint.y;
        btn.transform.position = viewportPoint;
	}
}
