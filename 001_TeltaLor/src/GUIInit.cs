/*
 * Wires the sharing panel's child components to each other at startup, then hides the panel and
 * its moderation popup, and keeps the current thread's culture in step with the active language.
 * Start looks the children up by name under this transform, so renaming one of them breaks its
 * lookup. The culture is set once in Start and again each time the language change event fires
 * while the object is enabled.
 */
using System.Threading;
using UnityEngine;
using System.Globalization;

public class GUIInit : MonoBehaviour
{
    void Start()
	{
        Transform pt = transform.Find("PartagePanel");
        PartageCallbacks pc = pt.GetComponent<PartageCallbacks>();
        pc.textField = pt.Find("PartageText").GetComponent<UITextField>();
        ScrollPartage spr = pt.Find("MessageScrollList").GetComponent<ScrollPartage>();
        UIBox moderationBox = pt.Find("ModerationPopup").GetComponent<UIBox>();
        spr.moderationBox = moderationBox;
        pc.moderationBox = moderationBox;
        spr.filtreRadio = pt.Find("FiltreRadio").GetComponent<UIRadioButton>();
        ModerationPopupCallbacks mpc = moderationBox.GetComponent<ModerationPopupCallbacks>();
        mpc.categorieButton = moderationBox.transform.Find("CategorieRadio").GetComponent<UIRadioButton>();

        pt.gameObject.SetActive(false);
        moderationBox.gameObject.SetActive(false);

        Thread.CurrentThread.CurrentCulture = new CultureInfo(LanguageManager.CurrentLanguage.CultureInfoString);
	}

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps an inactive or destroyed object from
    /// receiving language change callbacks.
    /// </summary>
    private void OnEnable()
    {
        LanguageManager.OnLanguageChange += ChangeLanguage;
    }

    private void OnDisable()
    {
        LanguageManager.OnLanguageChange -= ChangeLanguage;
    }

    public void ChangeLanguage()
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo(LanguageManager.CurrentLanguage.CultureInfoString);
    } 
}
