/*
 * Declares a menu element holding a label and a background texture, and an event naming a target
 * component and a function; Start and Update do nothing.
 */
using UnityEngine;



public class MainMenu : MonoBehaviour
{
    // Definition d'un element du menu principal
    public class MenuElement
    {
        public string label;
        public Texture overrideBackgroudTexture;
    }

    // Definition d'un EvenEmetteur
    public struct MenuEvent
    {
        public Component EventDestination;
        public string FunctionToCall;
    }

    public MenuElement elements;


    private void Start()
    {

    }

    private void Update()
    {
    }
}
