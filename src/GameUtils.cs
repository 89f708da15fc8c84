using UnityEngine;

public class GameUtils {

    /// <summary>
    /// Replaces each %PuppyName% token with the current puppy name and leaves other text unchanged.
    /// </summary>
    public static string ReplaceGameValuesInString(string text) {
        text = text.Replace("%PuppyName%", GameStateManager.Instance.PuppyName);
        return text;
    }

}
