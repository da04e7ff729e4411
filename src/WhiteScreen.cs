/*
 * Shows a white Image at full opacity, fades its alpha to zero over fadeDuration, then hides the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhiteScreen : MonoBehaviour
{
    private Image imageComponent;

	private void Awake() 
	{
        imageComponent = GetComponent<Image>();
	}

	public void Flash( float fadeDuration )
    {
        gameObject.SetActive( true );
        // Restores full alpha so a repeated flash starts opaque.
        imageComponent.color = Color.white;

        // fade out
        LeanTween.alpha( GetComponent<RectTransform>(), 0.0f, fadeDuration ).setOnComplete( () => gameObject.SetActive( false ) );
    }
}
