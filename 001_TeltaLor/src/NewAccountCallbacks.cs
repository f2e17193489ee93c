/*
 * Drives the account-creation form. Each frame it copies the gender and class selectors and the
 * hair and skin counters into a PlayerInfo, picks fixed clothing indices for that gender and
 * class, and sends the result to the 3D preview. The arrow methods only step the raw counters, and
 * Update wraps them into range on the next frame. On submit, the fields are checked locally and
 * the first failing check is shown through CreateFailed; otherwise a CreateAccountRequest RPC goes
 * to the lobby. CreateAccountOK closes the panels and switches to the user and group menus.
 */
using UnityEngine;
using uLobby;

public class NewAccountCallbacks : MonoBehaviour {
    public UITextField id;
    public UITextField mail;
    public UITextField mdp;
    public UITextField confirmationMdp;
    public UITextField description;
    public UIGenreButton genre;
    public UIRadioButton classe;
    public UITextField parrain;

    public UILabel log;

    /// <summary>
    /// Appearance shown in the preview. Update compares it with the selectors and counters to
    /// detect a change.
    /// </summary>
    public TeltaLor.PlayerInfo info;
    /// <summary>
    /// Raw counters stepped by the arrow buttons. They can be negative or past the maximum until
    /// Update wraps them.
    /// </summary>
    private int hair;
    private int skin;

    // Use this for initialization
    void Start () {
        // info.hair starts at 1 while hair is 0, so the first Update always sees a difference and
        // applies the clothing and the preview once.
        info = new TeltaLor.PlayerInfo();
        info.Gender = (TeltaLor.PlayerGender)genre.SelectedButton;
        info.Type = (TeltaLor.PlayerClassType)classe.SelectedButton;

        info.hair = 1;
        info.skin = skin;
    }
	
	// Update is called once per frame
	void Update () {
        // The block runs only when something changed, so SetVisual is not called every frame.
        if ((int)info.Gender != genre.SelectedButton || info.hair != hair || info.skin != skin || (int)info.Type != classe.SelectedButton)
        {
            info.Gender = (TeltaLor.PlayerGender)genre.SelectedButton;
            info.Type = (TeltaLor.PlayerClassType)classe.SelectedButton;

            if (info.Gender == TeltaLor.PlayerGender.Homme)
            {
                // Wraps in both directions before the modulo: with maxManHair 5, a counter of -1
                // becomes 4 and 5 becomes 0. The counters carry over a gender switch and are then
                // reduced by the other gender's maximum.
                if (hair < 0)
                    hair = GUIManager.Instance.maxManHair - 1;
                if (skin < 0)
                    skin = GUIManager.Instance.maxManSkin - 1;

                hair = hair % GUIManager.Instance.maxManHair;
                skin = skin % GUIManager.Instance.maxManSkin;

                info.hair = hair;
                info.skin = skin;

                // Fixed clothing indices per class for the male models. A class outside these four
                // keeps the previous top, pants and shoes.
                switch (info.Type)
                {
                    case TeltaLor.PlayerClassType.Aventurier:
                        info.top = 3;
                        info.pants = 3;
                        info.shoes = 2;
                        break;
                    case TeltaLor.PlayerClassType.Erudit:
                        info.top = 6;
                        info.pants = 4;
                        info.shoes = 3;
                        break;
                    case TeltaLor.PlayerClassType.Reporter:
                        info.top = 7;
                        info.pants = 5;
                        info.shoes = 4;
                        break;
                    case TeltaLor.PlayerClassType.Technophile:
                        info.top = 0;
                        info.pants = 0;
                        info.shoes = 0;
                        break;
                }
            }
            else
            {
                if (hair < 0)
                    hair = GUIManager.Instance.maxWomanHair - 1;
                if (skin < 0)
                    skin = GUIManager.Instance.maxWomanSkin - 1;

                hair = hair % GUIManager.Instance.maxWomanHair;
                skin = skin % GUIManager.Instance.maxWomanSkin;

                info.hair = hair;
                info.skin = skin;

                // Female clothing indices, which differ from the male ones for the same class.
                switch (info.Type)
                {
                    case TeltaLor.PlayerClassType.Aventurier:
                        info.top = 4;
                        info.pants = 3;
                        info.shoes = 2;
                        break;
                    case TeltaLor.PlayerClassType.Erudit:
                        info.top = 1;
                        info.pants = 1;
                        info.shoes = 1;
                        break;
                    case TeltaLor.PlayerClassType.Reporter:
                        info.top = 3;
                        info.pants = 2;
                        info.shoes = 3;
                        break;
                    case TeltaLor.PlayerClassType.Technophile:
                        info.top = 0;
                        info.pants = 0;
                        info.shoes = 0;
                        break;
                }
            }
            GUIManager.Instance.display3D.SetVisual(info);
        }
	}
    public void LeftHair()
    {
        // No bounds check here; Update wraps the value on the next frame.
        hair--;
    }
    public void RightHair()
    {
        hair++;
    }
    public void LeftSkin()
    {
        skin--;
    }
    public void RightSkin()
    {
        skin++;
    }

    public void OnMouseUpAsButton()
    {
        // Checks run in this order and stop at the first failure. Mismatching passwords are
        // reported even when the identifier is also empty. Two empty passwords pass this check and
        // are caught by the NullPassword check.
        if (mdp.text != confirmationMdp.text)
        {
            CreateFailed(NewAccountErrorCode.WrongPassword);
            return;
        }
        if (id.text == string.Empty)
        {
            CreateFailed(NewAccountErrorCode.NullId);
            return;
        }
        if (mail.text == string.Empty)
        {
            CreateFailed(NewAccountErrorCode.NullMail);
            return;
        }
        if (mdp.text == string.Empty)
        {
            CreateFailed(NewAccountErrorCode.NullPassword);
            return;
        }
        if (description.text == string.Empty)
        {
            CreateFailed(NewAccountErrorCode.NullDescription);
            return;
        }
        // The parrain field is not checked and may be empty. skin and hair are the counters as
        // last wrapped by Update, and the IP from ULinkUtil is sent along with them.
        Lobby.RPC("CreateAccountRequest", Lobby.lobby, id.text, mail.text, mdp.text, description.text, (TeltaLor.PlayerGender)genre.SelectedButton, (TeltaLor.PlayerClassType)classe.SelectedButton, parrain.text, ULinkUtil.GetIP(), skin, hair);
    }

    public void CreateFailed(NewAccountErrorCode errorCode)
    {
        // A code without a case leaves result empty, which clears the log label.
        string result = string.Empty;
        switch (errorCode)
        {
            case NewAccountErrorCode.WrongPassword:
                result = "Les deux mots de passe ne sont pas identiques.";
                break;
            // ExistingId, ExistingMail, ExistingMailConnected and LoginTooShort are never raised
            // by OnMouseUpAsButton.
            case NewAccountErrorCode.ExistingId:
                result = "L'identifiant est déjà utilisé.";
                break;
            case NewAccountErrorCode.ExistingMail:
                result = "Il y a déjà un compte associé à cette adresse mail.";
                break;
            case NewAccountErrorCode.NullDescription:
                result = "Le champ description ne peut pas être vide.";
                break;
            case NewAccountErrorCode.NullId:
                result = "Le champ identifiant ne peut pas être vide.";
                break;
            case NewAccountErrorCode.NullMail:
                result = "Le champ mail ne peut pas être vide.";
                break;
            case NewAccountErrorCode.NullPassword:
                result = "Le champ mot de passe ne peut pas être vide.";
                break;
            case NewAccountErrorCode.ExistingMailConnected:
                result = "Un compte associé à cette adresse mail est déjà connecté.";
                break;
            case NewAccountErrorCode.LoginTooShort:
                result = "L'identifiant doit faire moins de 20 caractères et contenir au minimum 4 caractères alphanumériques (les caractères spéciaux ne comptent pas)";
                break;
            default:
                break;
        }
        log.content.text = result;
        Debug.Log(result);
    }

    public void CreateAccountOK()
    {
        // Closes every panel before showing the user and group menus.
        GUIManager.Instance.CloseAllPanels();
        GUIManager.Instance.ShowUserAndGroupMenus();
    }
}
