/*
 * Draws a texture region with immediate-mode GUI, optionally rotated around the control's pivot.
 * It can also switch between two textures based on the current language ID.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UIBitmap : UIControl
{
    public Texture Texture;
    public Rect TextureCoordinates = new Rect(0, 0, 1, 1);
    public bool useAlpha;
    public float angle;
    public bool hasKeyTexture = false;
    public Texture Texture0;
    public Texture Texture1;
	
	public override void StartEx()
	{
        if (Texture == null)
        {
            // An empty Texture field gets a new 2x2 texture, so DrawUI's null check passes after
            // start.
            Texture = new Texture2D(2, 2);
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
        // Applies only with hasKeyTexture: ID 0 picks Texture0 and any other ID picks Texture1. A
        // null pick makes DrawUI skip drawing.
        if (hasKeyTexture == true)
            if (LanguageManager.currentID == 0)
                Texture = Texture0;
            else
                Texture = Texture1;
    }

    private void UpdateSettings()
    {
    }

    public override void OnGUI_Unique()
    {
        if (angle != 0)
        {
            // Saving and restoring GUI.matrix limits the rotation to this control.
            Matrix4x4 backupMatrix = GUI.matrix;
            GUIUtility.RotateAroundPivot(angle, pivot);

            Draw();

            GUI.matrix = backupMatrix;
        }
        else
        {
            Draw();
        }
    }

    protected override void DrawUI()
    {
        if (Texture != null)
        {
            // The default coordinates (0,0,1,1) cover the whole texture; (0,0,0.5,1) would draw
            // only its left half.
            GUI.DrawTextureWithTexCoords(rect, Texture, TextureCoordinates, useAlpha);
        }
    }
}
