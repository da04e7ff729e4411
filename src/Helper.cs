/// <summary>
/// Constants the game's scripts share.
/// </summary>
public static class Helper
{
    /// <summary>
    /// Steps of the tutorial conversation (conversationId 1) that advance on camera movement
    /// through TutorialManager.AccumulateDistant: step 2 waits for a drag, step 3 for a zoom. They
    /// sit before the hard-coded highlight steps (9 and on), and the conversation data follows them.
    /// </summary>
    public static class TutDialogEventTypes
    {
        public const int DRAG = 2;
        public const int ZOOM = 3;
    }
}
