/*
 * Shows a detail popup made of a title, an optional image and a description, stacked in a column
 * of width maxW. StartEx sets the static instance, builds the two text contents, fetches three
 * styles from the override skin and hides the object, so it must run before Open or OpenObject.
 * Both open methods fill the texts and image, measure heights, shrink the image to fit maxH, set
 * size, the three rects and the close button position, then set show so DrawUI draws until Close.
 */
using UnityEngine;

public class DetailOpener : UIBitmap
{
	//------------------------------------------------------------------------------------------
	// CHAMPS
	//------------------------------------------------------------------------------------------
	public	static	DetailOpener	instance;

	public	bool			show;
	private	string			title;
	private	string			descr;
	private	Texture2D		image;

	public	DetailStack		currentStack; 
	// Fenêtre de scroll, i.e. "contient" le détail ouvert
	public	ScrollDetail	detail;

	public	GUIContent		cTitle;
	public	GUIContent		cDescr;

	// Styles
	public	string			titleStyleName;
	public	GUIStyle		titleStyle;

	public	string			descriptionStyleName;
	public 	GUIStyle		descriptionStyle;

	public	string			buttonStyleName;
	public	GUIStyle		buttonStyle;

	// Inner stuff
	private	float			hTitle;
	private	float			hDescr;
	private	float			hImage;

	// Size stuff
	public float maxW;
	public float maxH;
	public Rect titleRec;
	public Rect imageRec;
	public Rect descrRec;
	public UIButton btn;
	
	//------------------------------------------------------------------------------------------
	// METHODES
	//------------------------------------------------------------------------------------------
	public override void StartEx()
	{
		instance = this;

		cTitle = new GUIContent();
		cDescr = new GUIContent();

		titleStyle			= overrideSkin.skin.GetStyle(titleStyleName);
		descriptionStyle	= overrideSkin.skin.GetStyle(descriptionStyleName);
		buttonStyle			= overrideSkin.skin.GetStyle(buttonStyleName);

		this.gameObject.SetActive(false);
	}
	
	void Update()
	{
	
	}

	public void Open( string title, string description, string imageName, InteractiveObjectType type )
	{
		gameObject.SetActive(true);

		this.title	= title;
		cTitle.text	= title;

		this.descr	= description;

		// Cleared first so that a non-image type, or a name not found in currentStack, leaves no
		// picture from an earlier call.
		image = null;
		if (type == InteractiveObjectType.DetailImage)
		{
			// Linear search by texture name; the first match wins. currentStack must already be
			// set through SetDetailStack before an image detail is opened.
			for (int i = 0; i < currentStack.details.Length; i++)
			{
				if (imageName == currentStack.details[i].name)
				{
					this.image = currentStack.details[i];
					break;
				}
			}
		}
		content.image = this.image;

		cDescr.text = descr;

		hTitle = titleStyle.CalcHeight( cTitle, maxW );
		hDescr = descriptionStyle.CalcHeight( cDescr, maxW );
		hImage = descriptionStyle.CalcHeight( content, maxW);

		// Si le total (titre + image + description + border) est supérieur à la bordure max, 
		// on compresse l'image pour que ça rentre
		if(hImage + hTitle + hDescr + 10 + 10 > maxH)
		{
			hImage = maxH - hTitle - hDescr - 10 - 10;
		}

		size.x = maxW;
		size.y = 20 + hTitle + hImage + hDescr;

		titleRec = new Rect(0,20,maxW,hTitle);

		imageRec = new Rect(0,30+hTitle,maxW,hImage);

		descrRec = new Rect(0,40+hTitle+hImage,maxW,hDescr);

		// Je gère le bouton de fermeture
		btn.transform.position = new Vector3(btn.transform.position.x, this.rect.y + size.y + 30, btn.transform.position.z);

		show = true;
	}

	public void OpenObject( TalnoNor.ShopObject so, TeltaLor.PlayerClassType type )
	{
		gameObject.SetActive(true);

		this.title	= so.nom[LanguageManager.currentID];

		// The description array is indexed first by language, then by the integer value of the
		// player class type.
		this.descr	= so.description[LanguageManager.currentID][(int)type];

		image = so.content.image as Texture2D;
		cTitle.text	= title.ToUpper();

		// Only quest objects show their picture; for any other type hImage is forced to 0, so the
		// description follows the title directly.
		if(so.type == TalnoNor.ShopObjectType.Quest)
		{
			content.image = image;
		}
		else
		{
			content.image = null;
		}

		cDescr.text = descr;

		hTitle = titleStyle.CalcHeight( cTitle, maxW );
		hDescr = descriptionStyle.CalcHeight( cDescr, maxW );
		if(so.type == TalnoNor.ShopObjectType.Quest)
		{
			hImage = descriptionStyle.CalcHeight( content, maxW);
		}
		else
		{
			hImage = 0;
		}

		// Si le total (titre + image + description + border) est supérieur à la bordure max, 
		// on compresse l'image pour que ça rentre
		if(hImage + hTitle + hDescr + 10 + 10 > maxH)
		{
			hImage = maxH - hTitle - hDescr - 10 - 10;
		}
		
		size.x = maxW;
		size.y = 20 + hTitle + hImage + hDescr;
		
		titleRec = new Rect(0,20,maxW,hTitle);
		
		imageRec = new Rect(0,30+hTitle,maxW,hImage);
		
		descrRec = new Rect(0,40+hTitle+hImage,maxW,hDescr);
		
		// Je gère le bouton de fermeture
		btn.transform.position = new Vector3(btn.transform.position.x, this.rect.y + size.y + 30, btn.transform.position.z);

		show = true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);

		show = false;
	}

	public override void OnGUI_Unique()
	{
		Draw();
	}

	protected override void DrawUI()
	{
		if( show )
		{
			// Positions are rebuilt from rect on every draw with the same offsets as in Open, so
			// the popup follows rect if it moves after opening.
			titleRec.x = rect.x;
			titleRec.y = rect.y + 20;

			imageRec.x = rect.x;
			imageRec.y = rect.y + 30 + hTitle;

			descrRec.x = rect.x;
			descrRec.y = rect.y + 40 + hTitle + hImage;

			GUI.Label( titleRec, cTitle, titleStyle );
			GUI.Label( imageRec, content, descriptionStyle );
			GUI.Label( descrRec, cDescr, descriptionStyle );
		}
	}

	public void ClicFerme()
	{
		Close();
	}

	public void SetDetailStack( DetailStack stack )
	{
		this.currentStack = stack;
	}
}
