// Stand-in for PixelBattleText, a text-effect asset from a store that can't be had here: it prints the
// text, the animation's name and the place instead of animating it.
using UnityEngine;

namespace PixelBattleText
{
    public class TextAnimation : ScriptableObject { }

    public static class PixelBattleTextController
    {
        public static void DisplayText(string text, TextAnimation animation, Vector3 position)
        {
            Debug.Log($"PixelBattleText: \"{text}\" ({animation.name}) at {position}");
        }
    }
}
