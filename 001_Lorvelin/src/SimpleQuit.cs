/*
 * Loads the scene named login on LogOut, or quits the application.
 */
using UnityEngine;

public class SimpleQuit : MonoBehaviour {

    public void LogOut()
    {
        Application.LoadLevel("login");
    }

    public void Quit()
    {
        Application.Quit();
    }
}
