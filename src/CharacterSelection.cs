/*
 * Drives the character selection screen from intro to scene change. Start records a start time,
 * makes the instruction bar, instruction text and both character images transparent, sets music to
 * full volume, triggers the title animation and schedules the flame. Once StartShowingCharacters
 * has slid the two characters apart, their buttons become clickable. A click highlights one
 * character, fills in the name and description, stores the chosen id in PlayerManager and replays
 * the description's Show animation with Select disabled. ConfirmCharacterSelection hides the other
 * character, saves and plays Hide. OnAnimationComplete then either re-enables Select or runs the
 * ending, which centres the chosen character and loads the next scene; hasCharacterSelected
 * latches once a choice is confirmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelection : MonoBehaviour
{
    // ================================================================================================================

    // Reference of the Canvas
    public Canvas canvasRef;

    // Reference of the Animator of the Title
    public Animator titleAnimatorRef;

    // Reference of the RectTransform of the Male Character
    public RectTransform maleCharacterRef;

    // Reference of the RectTransform of the Female Character
    public RectTransform femaleCharacterRef;

    // Reference of the Animator of the Character Description
    public Animator characterDescriptionRef;

    // Reference of the Left Arrow GameObject
    public GameObject leftArrowRef;

    // Reference of the Right Arrow GameObject
    public GameObject rightArrowRef;

    // Reference of the Button of Male Character
    public Button maleCharacterButtonRef;

    // Reference of the Button of Female Character
    public Button femaleCharacterButtonRef;

    // Reference of the Text of Character Name
    public Text characterNameTextRef;

    // Reference of the Text of Character Description
    public Text characterDescriptionTextRef;

    // Reference of the Character Instruction Bar
    public RectTransform instructionBarRef;

    // Reference of the Character Instruction Text
    public RectTransform instructionTextRef;

    // Reference of the Select Button
    public Button selectButtonRef;

    // Reference of the Particle System of Completion Particle
    public ParticleSystem completionParticleRef;

    // Reference of the GameObject of the Flame
    public GameObject flameRef;

    // Alpha of Instruction Bar
    private float instructionBarAlpha;

    // Has the instruction bar hidden?
    private bool hasInstructionHidden;

    // Has character selected
    private bool hasCharacterSelected;

    // ================================================================================================================

    // Initialization for MonoBehaviour
    private void Start() 
    {
        // Stamps the scene start time; StartGame later subtracts it from the current UTC time to
        // report how long the player spent on this screen.
        GooglePlayServiceController.LastCheckPointTime = System.DateTime.UtcNow;
        UnityEngine.UI.Image instructionBarImg = instructionBarRef.GetComponent<UnityEngine.UI.Image>();
        // The bar's designed alpha is saved before it is zeroed, so StartShowingCharacters can
        // fade the bar back to that value rather than to fully opaque.
        instructionBarAlpha = instructionBarImg.color.a;

        // Hide everything to get them ready for animation
        MyColor.ApplyImageColorWithAlpha( instructionBarImg, 0f );
        // The instruction text and both character images also start invisible;
        // StartShowingCharacters fades each of them to alpha 1.
        MyColor.ApplyTextColorWithAlpha( instructionTextRef.GetComponent<UnityEngine.UI.Text>(), 0f );
        MyColor.ApplyImageColorWithAlpha( maleCharacterRef.GetComponent<UnityEngine.UI.Image>(), 0f );
        MyColor.ApplyImageColorWithAlpha( femaleCharacterRef.GetComponent<UnityEngine.UI.Image>(), 0f );

        // Sets the music channel to full volume whatever its previous level was.
        AudioManagementSystem.Instance.SetVolume( AudioChannel.BGM, 1f );

        // Start the animation
        titleAnimatorRef.SetTrigger( "PlayAnimation" );

        // Invoke finds ShowFlame by its name string, so renaming that method stops the flame from
        // appearing without any compile error; 0.7 s is the delay after the title trigger.
        Invoke( "ShowFlame", 0.7f );
    }

    // ================================================================================================================

    // Update is called once per frame
    private void Update()
    {
        // Once a character is confirmed, Escape is ignored, so the quit prompt cannot interrupt
        // the exit sequence.
        if ( hasCharacterSelected == true )
        {
            return;
        }

        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            string message = "Are you sure you want to quit this game?";
            // Escape opens a yes/no box built from the prefab at this Resources path; the given
            // callback closes the box before quitting the application.
            MessageBox.ShowMessageYesNo( 
                canvasRef, 
                "Prefabs/Ui/Repeated/MessageBoxYesNo", 
                "Quit Game", 
                message, 
                ( MessageEvent _event ) => {

                    MessageBox.Close( _event );
                    Application.Quit();
            }, null );
        }
    }

    // ================================================================================================================

    private void ShowFlame()
    {
        // The flame is switched on, placed at local Y -389 and tweened up 120 units to -269 in 0.2
        // s, so the rise always starts at the same height below its resting place.
        flameRef.SetActive( true );
        flameRef.transform.localPosition = new Vector3( 0, -389f, 0 );
        LeanTween.moveLocalY( flameRef, -269f, 0.2f );
    }

    // ================================================================================================================

    private void StartShowingCharacters()
    {
        // The bar returns to the alpha saved in Start and the text to 1, while the two characters
        // fade in and slide to local X -520 and 520.
        LeanTween.alpha( instructionBarRef, instructionBarAlpha, 0.3f );
        LeanTween.alphaText( instructionTextRef, 1f, 0.3f );
        LeanTween.alpha( maleCharacterRef, 1f, 0.5f );
        LeanTween.moveLocalX( maleCharacterRef.gameObject, -520f, 0.5f );
        LeanTween.alpha( femaleCharacterRef, 1f, 0.5f );
        // Only the female slide's completion callback enables the buttons; both slides last 0.5 s
        // and finish together, so neither character can be clicked while still moving.
        LeanTween.moveLocalX( femaleCharacterRef.gameObject, 520f, 0.5f ).setOnComplete( () => {
            StartCharacterSelection();
        } );
    }

    // ================================================================================================================

    private void StartShowingDescription()
    {
        // Hide the instruction bar
        if ( hasInstructionHidden == false )
        {
            // The flag restricts the instruction fade-out to the first character click; later
            // clicks skip it.
            hasInstructionHidden = true;
            LeanTween.alpha( instructionBarRef, 0f, 0.3f );
            LeanTween.alphaText( instructionTextRef, 0f, 0.3f );
        }

        // Select stays disabled while the description animates, and OnAnimationComplete turns it
        // back on as long as no character is confirmed.
        DisableSelectButton();
        // Playing on layer 0 from normalized time 0 restarts Show from its first frame, so
        // switching characters replays it even while it is already showing.
        characterDescriptionRef.Play( "Show", 0, 0f );
    }

    // ================================================================================================================

    private void StartCharacterSelection()
    {
        // After this point, the click handlers keep the currently chosen character's button
        // non-interactable and the other one clickable.
        maleCharacterButtonRef.interactable = true;
        femaleCharacterButtonRef.interactable = true;
    }

    // ================================================================================================================

    public void ClickOnMaleCharacter()
    {
        AudioManagementSystem.Instance.Play_UI_Select();

        // Disabling the chosen button stops a repeat click from replaying the description, while
        // the other button stays clickable for switching.
        maleCharacterButtonRef.interactable = false;
        femaleCharacterButtonRef.interactable = true;

        // The chosen character tweens to 0.9 scale and full white, and the other shrinks to 0.8
        // and darkens to 0.4 grey, all over 0.2 s.
        LeanTween.scale( maleCharacterRef.gameObject, new Vector2( 0.9f, 0.9f ), 0.2f );
        LeanTween.color( maleCharacterRef, new Color( 1f, 1f, 1f ), 0.2f );
        LeanTween.scale( femaleCharacterRef.gameObject, new Vector2( 0.8f, 0.8f ), 0.2f );
        LeanTween.color( femaleCharacterRef, new Color( 0.4f, 0.4f, 0.4f ), 0.2f );

        characterNameTextRef.text = "Crimson";
        characterDescriptionTextRef.text = "Crimson and Scarlet are orphaned twins, trained from young as deadly mercenaries.\n\nSkilled in every weapon, Crimson is a fearless warrior with a rash and unpredictable temper for battle.";

        // The left arrow shows for this character; the female handler shows the right one instead.
        leftArrowRef.SetActive( true );
        rightArrowRef.SetActive( false );

        StartShowingDescription();

        // The id is stored at once; ConfirmCharacterSelection and ShowSelectedCharacter read it
        // back from PlayerManager rather than keeping their own copy.
        Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SetCurrentSelectedCharacterId( PlayerManager.MALE_CHARACTER_ID );
    }

    // ================================================================================================================

    public void ClickOnFemaleCharacter()
    {
        AudioManagementSystem.Instance.Play_UI_Select();

        maleCharacterButtonRef.interactable = true;
        femaleCharacterButtonRef.interactable = false;

        // Mirrors ClickOnMaleCharacter with the two characters' roles swapped.
        LeanTween.scale( femaleCharacterRef.gameObject, new Vector2( 0.9f, 0.9f ), 0.2f );
        LeanTween.color( femaleCharacterRef, new Color( 1f, 1f, 1f ), 0.2f );
        LeanTween.scale( maleCharacterRef.gameObject, new Vector2( 0.8f, 0.8f ), 0.2f );
        LeanTween.color( maleCharacterRef, new Color( 0.4f, 0.4f, 0.4f ), 0.2f );

        characterNameTextRef.text = "Scarlet";
        characterDescriptionTextRef.text = "Orhpaned twins, Scarlet is the brain to Crimson’s brawn.\n\nPicked up from young and trained as mercenaries, Scarlet’s quick wit and levelheaded fighting-style has often saved her brother.";

        leftArrowRef.SetActive( false );
        rightArrowRef.SetActive( true );

        StartShowingDescription();

        Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SetCurrentSelectedCharacterId( PlayerManager.FEMALE_CHARACTER_ID );
    }

    // ================================================================================================================

    public void ConfirmCharacterSelection()
    {
        // Stops a second confirmation from saving again and replaying Hide.
        if ( hasCharacterSelected == true )
        {
            return;
        }

        AudioManagementSystem.Instance.Play_UI_Select();

        // Both character buttons are locked so the choice cannot change during the exit sequence.
        maleCharacterButtonRef.interactable = false;
        femaleCharacterButtonRef.interactable = false;

        // Hide the one which is not selected
        if ( Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId() == PlayerManager.MALE_CHARACTER_ID )
        {
            // Sends a tracking event naming the choice with value 1, then fades the other
            // character out while sliding it off to local X 600.
            GooglePlayServiceController.Instance.GATrackEvent( "Character", "Character Selection", "Crimson", 1L );

            LeanTween.alpha( femaleCharacterRef, 0f, 0.5f );
            LeanTween.moveLocalX( femaleCharacterRef.gameObject, 600f, 0.5f );
        }
        else if ( Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId() == PlayerManager.FEMALE_CHARACTER_ID )
        {
            GooglePlayServiceController.Instance.GATrackEvent( "Character", "Character Selection", "Scarlet", 1L );

            LeanTween.alpha( maleCharacterRef, 0f, 0.5f );
            LeanTween.moveLocalX( maleCharacterRef.gameObject, -600f, 0.5f );
        }

        // The save runs whichever branch ran, including when the stored id matches neither
        // constant.
        Galretix.Framework.Util.Singleton<PlayerManager>.Instance.SavePlayerInfo();

        // Set before Hide plays, so when OnAnimationComplete next runs it takes the ending branch
        // instead of re-enabling Select.
        hasCharacterSelected = true;

        characterDescriptionRef.Play( "Hide" );
    }

    // ================================================================================================================

    public void OnAnimationComplete()
    {
        // Continue to be interactable
        if ( hasCharacterSelected == false )
        {
            // Before confirmation, the end of an animation only hands control back by enabling
            // Select.
            EnableSelectButton();
        }

        // Show the selected character
        else
        {
            // After confirmation, the same callback advances to the ending sequence.
            ShowSelectedCharacter();
        }
    }

    // ================================================================================================================

    private void ShowSelectedCharacter()
    {
        // The chosen character slides for 1 s to local X -185 for male or 185 for female; the wait
        // before loading starts only when that slide completes.
        if ( Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId() == PlayerManager.MALE_CHARACTER_ID )
        {
            LeanTween.moveLocalX( maleCharacterRef.gameObject, -185f, 1f ).setOnComplete( () => { 

                WaitToStartGame(); 
            } );
        }
        else if ( Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId() == PlayerManager.FEMALE_CHARACTER_ID )
        {
            LeanTween.moveLocalX( femaleCharacterRef.gameObject, 185f, 1f ).setOnComplete( () => { 

                WaitToStartGame(); 
            } );
        }

        // Particles start at 0.8 s, shortly before the 1 s slide ends; this Invoke runs even when
        // neither id branch matched and no slide was started.
        Invoke( "ShowParticleEffect", 0.8f );
    }

    // ================================================================================================================

    public void EnableSelectButton()
    {
        selectButtonRef.interactable = true;
    }

    // ================================================================================================================

    public void DisableSelectButton()
    {
        selectButtonRef.interactable = false;
    }

    // ================================================================================================================

    private void ShowParticleEffect()
    {
        completionParticleRef.Play();
    }

    // ================================================================================================================

    private void WaitToStartGame()
    {
        // StartGame runs 3 s after the slide, so the ending lasts about 4 s from the start of
        // ShowSelectedCharacter.
        Invoke( "StartGame", 3f );
    }

    // ================================================================================================================

    private void StartGame()
    {
        // Elapsed time since Start's checkpoint; the cast to long drops the fraction, so 12.8 is
        // reported as 12.
        double duration = GooglePlayServiceController.Instance.GetTimeDifference( System.DateTime.UtcNow, GooglePlayServiceController.LastCheckPointTime );
        GooglePlayServiceController.Instance.GATrackEvent( "Duration", "Scene Duration", "Duration at Character Selection (in Seconds)", (long)duration );

        // LoadLevel takes the scene by name, so a scene called RestoringProgress has to be in the
        // build.
        Application.LoadLevel( "RestoringProgress" );
    }

    // ================================================================================================================
} // end class CharacterSelection
