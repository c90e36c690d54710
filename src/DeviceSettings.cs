/*
 * At start, resizes the camera and canvas and lowers a top window, but only on screens at least
 * twice as tall as wide; other screens keep the values set in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
public class DeviceSettings : MonoBehaviour
{
    public Camera mainCamera;
    public Canvas mainCanvas;
    public GameObject topWindow;

    float largePhoneCameraSize = 53;
    float largePhoneCanvasHeight = 1500;
    float largePhoneCanvasWidth = 750;

    // Start is called before the first frame update
    void Start()
    {
        float heightWidthRatio = (float)Screen.height / (float)Screen.width;

        // The ratio is height over width, so 2436 by 1125 gives about 2.17 and the tall-screen
        // settings apply.
        if (heightWidthRatio >= 2)
        {
            mainCamera.orthographicSize = largePhoneCameraSize;
            mainCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(largePhoneCanvasWidth, largePhoneCanvasHeight);
            topWindow.transform.localPosition = new Vector3(topWindow.transform.localPosition.x, topWindow.transform.localPosition.y - 42, topWindow.transform.localPosition.z);

        }
    }

}
