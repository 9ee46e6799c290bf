// Stand-in for the sample PauseMenu that SceneAndURLLoader looks for: MenuOff hides the menu and runs time again.
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public bool menuOn { get; private set; }

    public void MenuOn()
    {
        menuOn = true;
        Time.timeScale = 0;
    }

    public void MenuOff()
    {
        menuOn = false;
        Time.timeScale = 1;
    }
}
