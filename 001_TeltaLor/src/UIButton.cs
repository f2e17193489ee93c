/*
 * Draws a GUI button that plays the click sound and sends its configured message when clicked.
 * Optional textures replace the style's backgrounds before each draw.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIButton : UIControl
{
    /// <summary>
    /// Serializable so the override settings are saved and edited as one nested group.
    /// </summary>
    [Serializable]
    public class TextureOverride
    {
        public bool overrideTextures = false;
        public Texture2D normalTexture;
        public Texture2D hoverTexture;
    }

    public Message OnClickMessage = new Message();
    public TextureOverride textureOverride = new TextureOverride();

    public override void StartEx()
    {
        // If no destination is set, the click message goes to this button's own GameObject.
        if (OnClickMessage.MessageDestination == null)
        {
            OnClickMessage.MessageDestination = this.gameObject;
        }
    }

    public override void UpdateEx()
    {

    }

    public override void OnEnableEx()
    {

    }

    public override void OnDisableEx()
    {

    }

    public override void LoadKeycontentEx()
    {

    }

    public override void OnGUI_Unique()
    {
        Draw();
    }

    protected override void DrawUI()
    {
        if (textureOverride.overrideTextures)
        {
            // The shared style is changed in place on every draw, and the active state reuses
            // normalTexture.
            currentStyle.normal.background = textureOverride.normalTexture;
            currentStyle.active.background = textureOverride.normalTexture;
            currentStyle.hover.background = textureOverride.hoverTexture;

        }
        // GUI.Button returns true only on the frame the click completes, so the sound and the
        // message fire once per click.
        if(GUI.Button(rect, content, currentStyle))
        {
            SoundManager.Instance.LaunchClick();
            SendMessage(OnClickMessage);
        }
    }
}
