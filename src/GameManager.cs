/*
 * Calls Logic.ObjectID.Refresh each time Unity loads a level. It also holds the constant prefix
 * this game uses for its PlayerPrefs keys.
 */
using UnityEngine;
using Inspector;

/// <summary>
/// Main Managment class of this game.
/// </summary>
public class GameManager : Manager<GameManager>
{
    /// <summary>
    /// PlayerPrefs Key used for this game.
    /// </summary>
    public const string GAME_KEY = "BUF";
    

    /// <summary>
    /// Called upon each new level loaded.
    /// </summary>
    /// <param name="index">Build Index of the loaded scene.</param>
    private void OnLevelWasLoaded(int index)
    {
        Logic.ObjectID.Refresh();
    }
}
