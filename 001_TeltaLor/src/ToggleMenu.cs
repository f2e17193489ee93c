/*
 * Shows or hides each child button and bitmap to match the toggle's state every frame. The toggle
 * is closed when a single touch begins, or the left mouse button is released, while the pointer is
 * not over the GUI. The child arrays are collected once in Start, so children added later are not
 * switched.
 */
using UnityEngine;

public class ToggleMenu : MonoBehaviour {	
	
	public UIToggle toggleButton;
	public UIButton[] buttonsArray;
	public UIBitmap[] bitmapArray;

    private bool mouseOver = false;
	
	// Use this for initialization
	void Start () {
		
		if(toggleButton == null) {
			toggleButton = GetComponent<UIToggle>();
		}
		buttonsArray = GetComponentsInChildren<UIButton>();
		bitmapArray = GetComponentsInChildren<UIBitmap>();
	}
	
	// Update is called once per frame
	void Update () {
		mouseOver = false;
		foreach(UIButton button in buttonsArray) {
			button.gameObject.SetActive(toggleButton.state);
			mouseOver |= button.mouseStates.isMouseOver;
		}
		mouseOver |= toggleButton.mouseStates.isMouseOver;
		foreach(UIBitmap bitmap in bitmapArray) {
			bitmap.gameObject.SetActive(toggleButton.state);
		}
	}
	
	void LateUpdate() {
		
		if(toggleButton) {
			// With exactly one touch only that touch is checked; the mouse-release test applies
			// only when the touch count is not one.
			if(Input.touchCount == 1) {
				Touch inputTouch = Input.touches[0];
				if(inputTouch.phase == TouchPhase.Began && !GUIManager.Instance.isMouseOnGUI) {
					toggleButton.state = false;
				}
			}
			else if(Input.GetMouseButtonUp(0) && !GUIManager.Instance.isMouseOnGUI) {
				toggleButton.state = false;
			}
		}
	}
}
