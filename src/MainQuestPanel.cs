using UnityEngine;

/// <summary>
/// Tutorial panel that uses emotion 0 to hide the speaker and emotions 1 and up to pick a sprite.
/// </summary>
public class MainQuestPanel : TutorialPanel {
    public override void ShowCharacterEmotion(int emotion) {

        var character = characterImage[selectCharacter];

        if (emotion == 0) {
            character.gameObject.SetActive(false);
        } else {
            if (selectCharacter == 0) {
                // Emotion n uses sprite n-1 from the chosen character's array.
                character.sprite = emotionScarlet[emotion-1];
            } else {
                character.sprite = emotionCrimson[emotion-1];
            }
            character.gameObject.SetActive(true);

            ShowConversationText(true);
        }
    }
}
