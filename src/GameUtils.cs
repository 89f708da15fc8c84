/*
 * Fills the %PuppyName% token in text with the puppy name held by GameStateManager.
 */
using UnityEngine;

public static class GameUtils {

    public static string ReplaceGameValuesInString(this string text) {
        return text.Replace("%PuppyName%", GameStateManager.Instance.PuppyName);
    }

}
