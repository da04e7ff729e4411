/*
 * Drives a tutorial conversation overlay: a character portrait with emotion sprites, a talk
 * bubble, a greyed-out mask whose material centre marks a highlighted point, a pointing arrow and
 * a hand gesture animation. Init must be called first to record the canvas size and the chosen
 * character's rest position. Each instruction sets whether the game pauses, and that pause or
 * resume is applied whenever the talk bubble is shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
	public GameObject	 			conversationArrow;
	public GameObject 				conversationGreyOut;
	public Animator 				handSwapIndicator;
	public Text 					conversationText;
	public Sprite[] 				emotionCrimson;
	public Sprite[]					emotionScarlet;
	public Image[]					characterImage;
	public Transform[] 				filterPoint;
	public GameObject 				talkBubble;
	public Button 					talkNext;
	public RectTransform 			screenfade;
	public GameObject 				talkBubbleClickAreaRef;

	/// <summary>
	/// Index into characterImage; 0 selects the emotionScarlet sprites and any other value selects
	/// emotionCrimson.
	/// </summary>
	protected int					selectCharacter;

	protected Vector3				prevPos;
	bool pause;
	bool isShowing;
	float screenWidth;
	float screenHeight;

	public void Init( int character )
	{
		RectTransform rectTransform = TutorialManager.Instance.canvasRef.GetComponent<RectTransform>();
		screenWidth = rectTransform.GetWidth();
		screenHeight = rectTransform.GetHeight();

		prevPos = characterImage[character].GetComponent<RectTransform>().anchoredPosition;
		selectCharacter = character;
	}

	public void DisplayConversation(ConversationData.Instruction talk)
	{
		DisplayConversation( talk, -1 );
	}

	public void DisplayConversation(ConversationData.Instruction talk, int filterIndex)
	{
		pause = talk.pause;

		// Hides the bubble first; it reappears only after a non-zero emotion slides the portrait
		// in.
		ShowConversationText( false );

		if (conversationArrow != null)
			conversationArrow.SetActive( false );

		if( conversationGreyOut != null )
			conversationGreyOut.SetActive( false );

		Material mat = conversationGreyOut.GetComponent<Image>().material;

		ShowCharacterEmotion( ( int )talk.emotion );

		if( !string.IsNullOrEmpty( talk.instruction ) && conversationText != null )
		{
			conversationText.text = talk.instruction;
			conversationGreyOut.SetActive( true );
			mat.SetVector( "_Center",new Vector4(-1,0) );

			talkBubbleClickAreaRef.SetActive( true );
		}
		else
		{
			talkBubbleClickAreaRef.SetActive( false );
		}

		// The default filterIndex of -1 fails this test, so no highlight is shown.
		if( conversationArrow != null && talk.showHighLight && filterIndex >= 0 && filterIndex < filterPoint.Length )
		{
			conversationArrow.transform.localEulerAngles = talk.objRotation;
			conversationArrow.SetActive(true);
			conversationArrow.transform.position = filterPoint[filterIndex].position + talk.objPos;

			if( talk.objRotation != Vector3.zero )
			{
				conversationArrow.GetComponent<FloatingObject>().ChangeUpDownDirection(false);
			}else{
				conversationArrow.GetComponent<FloatingObject>().ChangeUpDownDirection(true);
			}

			RectTransform rectTransform = conversationGreyOut.GetComponent<RectTransform>();
			// Makes the mask square, with height equal to width, and centres it.
			rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, rectTransform.GetWidth() );
			rectTransform.anchoredPosition = new Vector2(0,0);

			conversationGreyOut.SetActive(true);

			Vector4 v4 = new Vector4();
			// Treats the point's position as relative to the screen centre and maps it to 0..1
			// across the width; y adds the width-height gap so both axes are divided by width. For
			// example, width 1920, height 1080 and point (0,0) give x = 0.5 and y = 1380/1920 ≈
			// 0.72.
			v4.x = (filterPoint[filterIndex].position.x + screenWidth * 0.5f)/ (screenWidth);
			v4.y = (filterPoint[filterIndex].position.y + screenHeight * 0.5f+ (screenWidth - screenHeight))/ (screenWidth);

			mat.SetVector( "_Center",v4 );
			filterIndex ++;

		}
	}

	public virtual void ShowCharacterEmotion( int emotion )
	{
		Image charImgage = characterImage[selectCharacter];

		RectTransform rect = charImgage.GetComponent<RectTransform>();
		if( emotion == 0 )
		{
			// Emotion 0 only returns the portrait to its rest position and keeps its sprite, so
			// the bubble stays hidden.
			rect.anchoredPosition = prevPos;
		}else
		if( selectCharacter == 0 ) //scarlet
		{
			// Emotion n uses sprite entry n-1.
			charImgage.sprite = emotionScarlet[emotion-1];
			// Ignores time scale so the slide still finishes while the game is paused; the bubble
			// appears when it ends.
			LeanTween.moveX(rect, -380, .6f).setIgnoreTimeScale(true).setOnComplete( ()=>{
				ShowConversationText(true);
			});
		}
		else //crimson
		{
			charImgage.sprite = emotionCrimson[emotion-1];
			LeanTween.moveX(rect, -500, .6f).setIgnoreTimeScale(true).setOnComplete( ()=>{
				ShowConversationText(true);
				});
		}
	}

	protected void ShowConversationText(bool show)
	{
		isShowing = show;
		talkBubble.SetActive( show );
		PauseGame();
	}

	public void PauseGame(){
		// Without a GameManager instance, pausing and resuming are skipped.
		if( GameManager.Instance == null )
			return;
		if (pause) {
			GameManager.Instance.PauseGame ();
		} else {
			GameManager.Instance.ResumeGame ();
		}

	}

	public void Reset()
	{
		conversationText = null;
		conversationArrow = null;
		conversationGreyOut = null;
	}

	public bool GetIsShowing()
	{
		return isShowing;
	}

	public void ShowHandSwapIndicator()
	{
		DisplaySwapHandIndicator(true);
		// Shows the indicator and then plays the named Animator state on it.
		handSwapIndicator.Play("DragIndicator");

	}

	public void ShowHandZoomIndicator()
	{
		DisplaySwapHandIndicator(true);
		handSwapIndicator.Play("SwapOutIndicator");

	}

	public void DisplaySwapHandIndicator( bool show )
	{
		handSwapIndicator.gameObject.SetActive(show);
	}


	public void ClickOnDarkLayer()
	{
		TutorialManager.Instance.ClickOnDarkLayer();
	}

}
