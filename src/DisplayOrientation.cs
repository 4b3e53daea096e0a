using UnityEngine;

/// <summary>
/// While enabled the screen follows the device; disabled, it goes back to portrait.
/// </summary>
public class DisplayOrientation : MonoBehaviour
{
    void OnEnable()
    {
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    void OnDisable()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
