/*
 * Quits the application on the frame the Escape key goes down.
 */
using UnityEngine;

public class QuitScript : MonoBehaviour
{
    private void Update()
    {
        //  Esc キーが押された場合，及び，Back キー（ Android の場合）が 押された場合
        if (Input.GetKeyDown( KeyCode.Escape ))
        {
            Application.Quit();
            return;
        }
    }    
}
