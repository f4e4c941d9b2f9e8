// Stand-in for NGUI, the UI kit: a label, a sprite and the UI camera's last pressed object. It
// holds what the scripts set; it draws nothing.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UICamera : MonoBehaviour
{
    /// <summary>The object last pressed; the start's tap sets it.</summary>
    public static GameObject selectedObject;
}
