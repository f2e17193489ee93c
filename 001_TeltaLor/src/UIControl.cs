/*
 * Base behaviour for immediate-mode GUI controls placed in a Transform hierarchy. Each control
 * derives its screen rect from its transform position, pivot and size, or from the screen in the
 * full-screen modes. It takes its draw depth and enable state from the nearest parent that carries
 * a UIControl. Unity messages are forwarded to abstract hooks: Start loads localized text and then
 * calls StartEx, Update handles blinking and then calls UpdateEx, OnEnable and OnDisable register
 * and unregister the control with GUIManager.Instance, and OnGUI calls OnGUI_Unique. Subclasses
 * call Draw from OnGUI_Unique, which prepares style, colours, depth and enable state before
 * calling their DrawUI.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Transform))]
public abstract class UIControl : MonoBehaviour
{
	#region attributes

	/// <summary>
	/// Id of the language whose text was last loaded. It starts at -1, so OnEnable reloads unless
	/// LanguageManager.currentID is itself -1.
	/// </summary>
	private int _currentLanguage = -1;

	private Transform _transform;
	private bool _computedDepth;

	/// <summary>
	/// Control size in GUI pixels. The rect getter compares it with _oldSize, so changing it forces
	/// a rebuild on the next read.
	/// </summary>
	public Vector2 size = new Vector2(10,10);
	/// <summary>
	/// Subtracted from the parent's absoluteDepth at each level, so a larger value gives a lower
	/// depth.
	/// </summary>
	public int localDepth = 1;
	public bool autoSizeFullScreen;
    public bool autoSizeFullScreenKeepRatio;
	/// <summary>
	/// Fraction of size used as the anchor: the transform position marks this point of the rect
	/// (see pivot).
	/// </summary>
	public Vector2 relativePivot = new Vector2(0, 0);
	public bool localEnableState = true;
	public bool inheritEnableState = true;
	public bool useResponsiveUI = true;
	public UIResponsive.PositionDef responsiveAlignement = UIResponsive.PositionDef.middle;
	public GUIContent content;
	
	/// <summary>
	/// When set, keyContent's text and tooltip are treated as language keys, and their translations
	/// are written into content.
	/// </summary>
	public bool hasKey;
	public GUIContent keyContent;

	public bool windowed;
	/// <summary>
	/// Cached result of the rect getter, together with the size it was built from.
	/// </summary>
	private Rect _rect = new Rect();
	private Vector2 _oldSize;
	public bool computeRect;

	public ColorsMultiplyer colorMultiply = new ColorsMultiplyer();
	
	private UIControl _uiParent;
	private Transform _parent;
	
	public GUIStyle currentStyle = new GUIStyle();
	private GUIStyle _currentStyle;
	
	public UISkinOverride overrideSkin = new UISkinOverride();

	public UImouseInteraction mouseStates = new UImouseInteraction();

    private bool _blink = false;
    public bool Blink = false;
    private bool startState = true;
    private Color startColor;
    public Color blinkingColor;

	public static bool computeDepth = true;

    #endregion attributes

    #region properties

	/// <summary>
	/// Looks up the Transform once and reuses the stored reference afterwards.
	/// </summary>
	private Transform PTransform {
		get {
			if (_transform == null) {
				_transform = transform;
			}
			return _transform;
		}
	}
	
	/// <summary>
	/// Returns false as soon as this control is locally disabled. With inheritEnableState and a
	/// UIControl parent, it follows the parent's absolute state up the chain; otherwise it is the
	/// local state, which is true at that point.
	/// </summary>
	public bool absoluteEnableState {
		get {
			if (!localEnableState) {
				return false;
			}

			if (inheritEnableState) {
				if (uiParent != null) {
					return uiParent.absoluteEnableState;
				}
				
				return localEnableState;
			}
			
			return localEnableState;
		}
	}
	
	/// <summary>
	/// Depth counts down from 2000 by each level's localDepth. A root with localDepth 1 gets 1999
	/// and its child with localDepth 1 gets 1998; GUI.depth draws lower values on top, so children
	/// appear above their parents.
	/// </summary>
	public int absoluteDepth {
           get {
                    if (uiParent != null) {
                        return uiParent.absoluteDepth - localDepth;
                    }
                    return 2000 - localDepth;
            }
	}
	
	/// <summary>
	/// Anchor offset in pixels. For example, relativePivot (0.5, 0.5) with size (100, 40) gives
	/// (50, 20), which centres the rect on the transform position.
	/// </summary>
	public Vector2 pivot {
		get {
			return new Vector2(relativePivot.x * size.x, relativePivot.y * size.y);
		}
	}

    public Vector2 position {
        get {
            return PTransform.position;
        }
    }

	// compute rect on screensize change
	public Rect rect {
		// Rebuilt only when the screen changed, computeRect is set, the transform moved or size
		// differs from the last build; otherwise the cached rect is returned.
		get {
			if (GUIManager.screenChanged || computeRect || PTransform.hasChanged || _oldSize != size) {
				// Full-screen mode ignores size, position and pivot and covers the whole
				// GUIManager area.
				if(autoSizeFullScreen)
                    _rect = new Rect(0, 0, GUIManager.width, GUIManager.height);
                else if (autoSizeFullScreenKeepRatio)
                {
                    float width, height;
                    // Compares the screen and size aspect ratios to pick the limiting axis. For
                    // example, a 2000x1000 screen with size 100x100 keeps height 1000, gets width
                    // 1000 and is centred at x 500, y 0.
                    if (GUIManager.width / GUIManager.height > size.x / size.y)
                    {
                        // y is fix
                        height = GUIManager.height;
                        width = GUIManager.height * size.x / size.y;
                    }
                    else
                    {
                        // x is fix
                        width = GUIManager.width;
                        height = GUIManager.width * size.y / size.x;
                    }
                    _rect = new Rect((GUIManager.width - width) / 2f, (GUIManager.height - height) / 2f, width, height);

                }
				else
					_rect = new Rect(PTransform.position.x - pivot.x, PTransform.position.y - pivot.y, size.x, size.y);
				
				// Recording the size and clearing both flags makes later reads reuse _rect until
				// something changes again. Clearing hasChanged also affects any other reader of
				// that transform flag.
				_oldSize = size;
				PTransform.hasChanged = false;
				computeRect = false;
			}
			return _rect;
		}
	}

	/// <summary>
	/// Looks up the parent's UIControl again only when the transform's parent differs from the
	/// cached one. It is null when there is no parent or the parent carries no UIControl.
	/// </summary>
	public UIControl uiParent {
		get {
			if (_parent != PTransform.parent || PTransform == null) {
				_parent = PTransform.parent;
				if (_parent) {
					_uiParent = _parent.GetComponent<UIControl>();
				} else {
					_uiParent = null;
				}
			}
			return _uiParent;
		}
	}

    #endregion properties

    #region GUI

	/// <summary>
	/// Hover is tested against rect in GUI coordinates and OR-ed into the manager's flag, so this
	/// method can set isMouseOnGUI but never clears it.
	/// </summary>
	protected void ComputeMouseEvent() {
		mouseStates.isMouseOver = rect.Contains(Event.current.mousePosition);
        if (GUIManager.Instance != null)
		    GUIManager.Instance.isMouseOnGUI |= mouseStates.isMouseOver;
	}

	public void Draw() {
		// get style
		if (overrideSkin.useSkinData) {
			// With no skin assigned, the current GUI.skin is stored and reused from then on.
			if (overrideSkin.skin == null) {
				overrideSkin.skin = GUI.skin;
			}
			
			// The style is looked up once and cached, so later changes to styleName or skin are
			// not picked up.
			if (_currentStyle == null) {
				_currentStyle = overrideSkin.skin.GetStyle(overrideSkin.styleName);
			}
			
			currentStyle = _currentStyle;
			
			// Falls back to the box style when the lookup gave null.
			if (currentStyle == null) {
				currentStyle = GUI.skin.box;
			}
		}
		
		// begin GUI UI responsive
		if (useResponsiveUI && !autoSizeFullScreen && !autoSizeFullScreenKeepRatio) {
			// Paired with EndGUI below under the same condition; both full-screen modes skip the
			// responsive wrapper.
			UIResponsive.BeginGUI(responsiveAlignement);
		}
		
		// Mouse state is computed before DrawUI, so subclasses see this frame's hover.
		ComputeMouseEvent();
		// GUI colours, depth and enabled are global GUI state, so every control sets them again
		// instead of inheriting whatever the previous control left.
		GUI.color = colorMultiply.general;
		GUI.backgroundColor = colorMultiply.background;
		GUI.contentColor = colorMultiply.content;
		GUI.depth = absoluteDepth;
		GUI.enabled = absoluteEnableState;
		
		// draw control
		DrawUI();

		if (useResponsiveUI && !autoSizeFullScreen && !autoSizeFullScreenKeepRatio) {
			UIResponsive.EndGUI();
		}
	}
	
	/// <summary>
	/// Calls the named method on the destination GameObject, with or without the string parameter.
	/// A null message or destination does nothing, and DontRequireReceiver avoids an error when no
	/// method matches.
	/// </summary>
	protected void SendMessage(Message message) {
		if (message != null) {
			if (message.MessageDestination != null) {
				if (message.useParameter) {
					message.MessageDestination.SendMessage(message.functionToCall, message.parameter, SendMessageOptions.DontRequireReceiver);
				} else {
					message.MessageDestination.SendMessage(message.functionToCall, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

    #endregion GUI

    #region MonoBehaviour functions

    public void Awake() {
    }

	/// <summary>
	/// LoadKeycontent runs before StartEx, so subclasses start with translated content.
	/// </summary>
	public void Start() {
		LoadKeycontent();
	    StartEx();
	}

    
    /// <summary>
    /// Called through InvokeRepeating. It alternates between saving the current general colour and
    /// showing blinkingColor, and restoring the saved colour.
    /// </summary>
    public void BlinkBehavior() {
        if (startState) {
            startColor = colorMultiply.general;
            colorMultiply.general = blinkingColor;
            startState = false;
        }
        else {
            colorMultiply.general = startColor;
            startState = true;
        }
    }
	
	public void Update() {
		
		//Blink management
		if (_blink != Blink) {
			// Acts only when Blink changes. Turning it on starts BlinkBehavior at once and then
			// every 0.4 s; turning it off cancels all invokes on this behaviour and restores the
			// saved colour.
			if (Blink) {
				InvokeRepeating("BlinkBehavior", 0f, 0.4f);
				Debug.Log("blaink!");
			}
			else {
				CancelInvoke();
				colorMultiply.general = startColor;
                // Resetting startState makes the next blink save the colour afresh.
                startState = true;
				Debug.Log("don't blink");
			}
			_blink = Blink;
		}
		
		UpdateEx();
	}
	
	/// <summary>
	/// An empty key leaves the matching part of content unchanged. The loaded language id is
	/// recorded so OnEnable can skip reloading when the language is the same.
	/// </summary>
	public void LoadKeycontent() {
		if (hasKey) {
			if (keyContent.text != string.Empty) {
				content.text = LanguageManager.CurrentLanguage.GetEntry(keyContent.text);
			}
			
			if (keyContent.tooltip != string.Empty) {
				content.tooltip = LanguageManager.CurrentLanguage.GetEntry(keyContent.tooltip);
			}
		}
		LoadKeycontentEx();
		_currentLanguage = LanguageManager.currentID;
	}

	/// <summary>
	/// Reloads text only if the language changed while the control was disabled, forces the next
	/// rect read to rebuild, and registers with GUIManager.Instance, which must exist at this
	/// point.
	/// </summary>
	public void OnEnable() {
		if (_currentLanguage != LanguageManager.currentID) {
			LoadKeycontent();
		}
		computeRect = true;
		GUIManager.Instance.AddUI(this);
		OnEnableEx();
	}

	public void OnDisable() {
        GUIManager.Instance.RemoveUI(this);
		OnDisableEx();
	}
	
	public void OnGUI() {
		OnGUI_Unique();
	}

    #endregion MonoBehaviour functions

    #region abstract functions

	/// <summary>
	/// Runs inside the state prepared by Draw and is reached only when a subclass calls Draw.
	/// </summary>
	protected abstract void DrawUI();
	public abstract void StartEx();
	public abstract void UpdateEx();
	public abstract void OnEnableEx();
	public abstract void OnDisableEx();
	public abstract void LoadKeycontentEx();
	public abstract void OnGUI_Unique();

    #endregion abstract functions

    #region internal class

    [Serializable]
	public class ColorsMultiplyer {
		public Color general = Color.white;
		public Color content = Color.white;
		public Color background = Color.white;
	}
	
	[Serializable]
	public class UISkinOverride {
		public bool useSkinData = false;
		public GUISkin skin;
		public string styleName = "Box";
	}

	[Serializable]
	public class UImouseInteraction {
		public bool isMouseOver = false;
	}

    /// <summary>
    /// A SendMessage target: the GameObject, the method name and an optional string argument.
    /// </summary>
    [Serializable]
	public class Message {
		public GameObject MessageDestination;
		public bool useParameter = false;
		public string functionToCall = "OnMouseUp";
		public string parameter = string.Empty;
	}

    #endregion internal class

}
