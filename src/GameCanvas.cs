/*
 * Scene-wide access point for the in-game menu, the adventure layer and the quit overlay. Awake
 * registers the instance, so callers such as GameMenuLayer.Awake must run after it.
 * ShowAdventureLayer hides the score, re-enables the world map button and opens the adventure
 * layer in one step.
 */
using UnityEngine;

public class GameCanvas : MonoBehaviour
{
    private static GameCanvas _instance = null;
    
    [SerializeField]
    private GameMenuLayer _gameMenuLayer;
    
    [SerializeField] 
    private AdventureLayer _adventureLayer;
    
    [SerializeField] 
    private MainMenuLayer _mainMenuLayer;

    [SerializeField] private DialogResultClassic _resultClassicLayer;
    [SerializeField] private DialogResultAdventure _resultAdventureLayer;

    [SerializeField] private GameObject _quitLayer;

    public static GameCanvas Instance => _instance;

    private void Awake()
    {
        // Each Awake overwrites the static, so with two canvases the one that wakes last wins.
        _instance = this;
    }

    public GameMenuLayer GameMenu => _gameMenuLayer;

    public AdventureLayer AdventureLayer => _adventureLayer;

    public void ShowGameMenuLayer()
    {
        _gameMenuLayer.gameObject.SetActive(true);
    }

    public void ShowQuitLayer()
    {
        _quitLayer.SetActive(true);
    }

    public void ShowAdventureLayer()
    {
        _gameMenuLayer.ShowScore(false);
        _gameMenuLayer.SetWorldMapEnable(true);
        _adventureLayer.Show();
    }
}
