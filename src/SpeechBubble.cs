/*
 * Keeps a speech bubble beside the RectTransform on this object while moving is on. The bubble is
 * placed a fixed distance to the right, or to the left when the right side would pass the screen
 * edge, and is clamped vertically near the bottom or top. SetSpeechBubble must be called before
 * StartMoving, StopMoving or any moving frame.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour {
	
	private RectTransform speechBubble;
	private RectTransform target;
	
	private float topLimit, bottomLimit, leftLimit, rightLimit;		
	private float distant = 300f;
	
	private bool show;
	private bool move;
	
	void Start()
	{
		target = GetComponent<RectTransform>();		
	}
	
	public void StartMoving()
	{
		ShowBubble();
		move = true;
	}
	
	public void StopMoving()
	{
		HideBubble();
		move = false;		
	}
	
	void Update()
	{
		if (move)
			speechBubble.position = new Vector3(GetXGap(), GetYGap(), 0);
	}
	
	private float GetXGap()
	{
		float price = target.position.x;
		float bubbleWidth = speechBubble.GetWidth() + target.GetWidth();
		
		// For example, with screen width 1080, target x 600 and widths 200 plus 100, the sum is
		// 900, which is below 1080, so the bubble goes to 600 + 300 = 900.
		if ((price + bubbleWidth) < rightLimit)
		{
			return price + distant;
		}
		else
		{
			return price - distant;
		}
	}
	
	private float GetYGap()
	{
		float returnPosY = target.position.y;
		float ymax = target.position.y + speechBubble.rect.yMax;
		float ymin = target.position.y + speechBubble.rect.yMin;
				
		//bottom
		if (ymin < bottomLimit)
		{
			returnPosY = speechBubble.GetHeight() + speechBubble.rect.yMin;			
		}
		//top
		else if (ymax > topLimit)
		{
			returnPosY = Screen.height - speechBubble.GetHeight();	
		}

		return returnPosY;
	}
	
	private void ShowBubble()
	{
		speechBubble.gameObject.SetActive(true);
	}
	
	private void HideBubble()
	{
		speechBubble.gameObject.SetActive(false);
	}
	
	public void SetSpeechBubble(RectTransform rect)
	{
		this.speechBubble = rect;
		
		// These limits are computed once from the screen size here and do not follow later
		// resolution changes.
		this.topLimit = Screen.height - speechBubble.rect.yMax;
		this.bottomLimit = 0f;
		this.leftLimit = 0f;
		this.rightLimit = Screen.width;
	}	
}
