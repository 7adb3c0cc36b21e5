using UnityEngine;
using PixelBattleText;


public class ExampleTextManager : MonoBehaviour
{
    [Header("Settings")]
    public Vector3 textSpawnPosition = new Vector3(0.5f, 0.65f, 0);      //固定したい表示座標。　ScreenSpaceでRectTransformだけを動かしたい場合はVector2

    [Header("Text Effects")]
    public TextAnimation[] pyro;


    /// <summary>
    /// Shows "+1" at textSpawnPosition using a randomly chosen pyro animation.
    /// </summary>
    public void ShowShockEffect()
	{
        // The integer Random.Range excludes its upper bound of 4, so i is 1 to 3 and becomes 0 to
        // 2 after decrementing, which means pyro needs at least three entries.
        int i = Random.Range(1, 4);
        i--;
        PixelBattleTextController.DisplayText("+1", pyro[i], textSpawnPosition);
	}


}
