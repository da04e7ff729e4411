/*
 * Replaces only the alpha of an Image or Text color and keeps the RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyColor : MonoBehaviour
{
    public static void ApplyImageColorWithAlpha(Image selectedImage, float alphaValue)
    {
        // Color is a struct, so the new value must be assigned back to take effect.
        Color color = selectedImage.color;
        selectedImage.color = new Color(color.r, color.g, color.b, alphaValue);
    }


    public static void ApplyTextColorWithAlpha(Text selectedText, float alphaValue)
    {
        Color color = selectedText.color;
        selectedText.color = new Color(color.r, color.g, color.b, alphaValue);
    }
}
