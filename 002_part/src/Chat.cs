/*
 * Holds chat state for a Unity component: the constructor starts with empty input text, display
 * set true and an empty entry list, while the character fields keep their defaults.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;



[System.Serializable()]
public class Chat : MonoBehaviour 
{    
	public GUISkin skin;
	

    public		bool			showChat					;
	private		string  		inputField 					;
	private		bool			display						;
	private 	ArrayList 		entries						;	
	private		Vector2			scrollPosition				;
	
	
	private	int				idPerso							;
	private	int				numPerso						;
	private	string			nomPerso						;
	private UnityScript.Lang.Array	tableau_perso			;


	private string 			scriptGetNumPerso				;
	private string			hash							;
	
	
	/// <summary>
	/// Window rectangle starts at x 50, y 50, sized 200 by 300.
	/// </summary>
	private 	Rect 			window 	= new Rect (50, 50, 200, 300);

    public Chat ()
    {
        inputField = string.Empty;
        display = true;
        entries = new ArrayList ();
	
		scriptGetNumPerso = "http://www.game-server.example/dl6test/getNumPerso.php";
		hash = "YOUR_SHARED_KEY";
    }
	
	/// <summary>
	/// Empty body, so calling it does nothing.
	/// </summary>
	public void Main() {	}
}
