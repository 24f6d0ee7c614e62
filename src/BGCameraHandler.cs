/*
 * Caps the frame rate at 25 and sizes two cameras for a 1280x800 layout. E.g. at 1920x1080 the
 * main camera gets size 360, filling the width and cropping the height. The second camera gets
 * size 400, showing the full 800-unit height.
 */
using UnityEngine;

public class BGCameraHandler : MonoBehaviour {

	void Awake () 
    {
        QualitySettings.vSyncCount = 0;  // VSync must be disabled
        Application.targetFrameRate = 25;
        if (Camera.main.orthographic)
        {
            //For Background camera
            float sY = Screen.height / 800f;
            float sX = Screen.width / 1280f;
            // Max fills the screen and Min fits inside it: 1920x1080 gives sX 1.5 and sY 1.35.
            float s = Mathf.Max(sX, sY);
            Camera.main.orthographicSize = (float)Screen.height / 2 / s;
        }
        //For GUI Camera
        Camera.allCameras[1].orthographicSize = (float)Screen.height / 2 / Mathf.Min(Screen.width / 1280f, Screen.height / 800f);
	}

}
