/*
 * Each frame passes the sprite's color through the inherited BlinkingSystem and writes the result
 * back.
 */
using UnityEngine;

[RequireComponent(typeof (SpriteRenderer))]
public class SelectionBlinking : Blinking 
{
	public SpriteRenderer spriteRenderer;
	
    void Awake()
	{		
		// A renderer assigned in the inspector takes precedence.
		if (spriteRenderer == null)
	        spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	void Update()
	{
        spriteRenderer.color = BlinkingSystem(spriteRenderer.color);
	}
}
