/*
 * Each frame passes the Text color through the inherited BlinkingSystem and writes the result
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Text))]
public class TextBlinking : Blinking 
{
	public Text text;
	
	void Start()
	{
		if (text == null)
			text = GetComponent<Text>();
	}
	
	void Update()
	{
        text.color = BlinkingSystem(text.color);
	}
}
