/*
 * Gives GUIManager a named panel whose focus and depth forward to a linked UIControl.
 */
using UnityEngine;


[ExecuteInEditMode]
public class GUI_Panel : MonoBehaviour
{
	public string PanelName;
	public UIControl linked_UIControl;

	/// <summary>
	/// Focus maps to the control's localEnableState; writes are ignored for windowed controls, and
	/// with no control reads give false and writes do nothing.
	/// </summary>
	public bool focused
	{
		get
		{
			if (linked_UIControl == null)
				return false;

			return linked_UIControl.localEnableState;
		}
		set
		{
			if (linked_UIControl == null)
				return;
			
			if (!linked_UIControl.windowed)
				linked_UIControl.localEnableState = value;
		}
	}

	/// <summary>
	/// Reads -1 when no control is linked.
	/// </summary>
	public int depth
	{
		get
		{
			if (linked_UIControl == null)
				return -1;
			return linked_UIControl.localDepth;
		}
		set
		{
			if (linked_UIControl == null)
				return;
            
			linked_UIControl.localDepth = value;
		}
	}

	// Use this for initialization
	protected void Start ()
	{
		if (PanelName == string.Empty)
			PanelName = gameObject.name;
	}

	// Update is called once per frame
	protected void Update ()
	{

	}
}
