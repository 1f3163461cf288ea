using UnityEngine;

public class AspectRatioCheck : MonoBehaviour
{
    public static AspectRatioCheck Instance;

    // Screens taller than 2:1 get the lowered HUD and shop layout.
    internal bool isIPhoneX;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        isIPhoneX = (float)Screen.height / Screen.width > 2f;
    }
}
