/*
 * Gives UI buttons two actions: opening a fixed web page and quitting the application.
 */
using UnityEngine;

public class link : MonoBehaviour
{
    public void OpenLink() {
        Application.OpenURL("https://tower-game.example"); 
    }

    public void Close(){
        Application.Quit();
    }
}
