/*
 * Lets callers read a UI rectangle's width or height and set either one directly. SetSize applies
 * the x component, then the y component, as two separate single-axis calls.
 */
using UnityEngine;

/// <summary>
/// Size helpers on RectTransform; sizes are the rect's, set through SetSizeWithCurrentAnchors.
/// </summary>
public static class RectTransformExtension
{
    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }

    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        // The current anchors are kept, so the rect reaches the given width even when stretched
        // anchors make sizeDelta differ from it.
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    public static void SetSize(this RectTransform rectTransform, Vector2 size)
    {
        SetWidth(rectTransform, size.x);
        SetHeight(rectTransform, size.y);
    }
}
