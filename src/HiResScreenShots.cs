/*
 * Saves a screenshot into directory each time K is pressed, named with the current time and
 * enlarged by the SuperSize factor.
 */
using UnityEngine;

public class HiResScreenShots : MonoBehaviour
{
    public int SuperSize;

    public string directory;
	
    public int resWidth = 4096;
    public int resHeight = 2232;
 
    void Update()
    {
    	if ( Input.GetKeyDown("k"))
        {
            Application.CaptureScreenshot(directory+"/screen" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png", SuperSize );
        }
    }
 
}
