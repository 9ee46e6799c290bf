/*
 * Wires the main-menu buttons that choose a game mode and start its scene. A mode button stores 1
 * or 2 in GameModeState.gameMode and shows the confirm panel if that mode has a save; if not, it
 * loads "GameMode" plus the number with the matching tip asset. The continue and new-game buttons
 * read that stored mode, so a mode button must be pressed first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeSelectUI : MonoBehaviour
{
    public Button mode1Button;
    public Button mode2Button;

    /// <summary>
    /// Indexed by mode minus one, so it needs at least two entries.
    /// </summary>
    public TipsText[] tipsAsset;

    public GameObject confirmTipUI;

    public Button continueGameButton;

    public Button newGameButton;

    public Button lockMode2;
    // Start is called before the first frame update
    void Start()
    {
        mode1Button.onClick.AddListener(
            () => 
            {
                GameModeState.gameMode = 1;
                if (SaveGame.HasGameSave(1))
                {
                    confirmTipUI.SetActive(true);
                }
                else
                {
                    MainMenuUIManager.instance.loadSceneUI.GetComponent<LoadSceneUI>().asset = tipsAsset[0];
                    MainMenuUIManager.instance.GameMode("GameMode1");
                }
            }
        );

        mode2Button.onClick.AddListener(
            () =>
            {
                GameModeState.gameMode = 2;
                if (SaveGame.HasGameSave(2))
                {
                    confirmTipUI.SetActive(true);
                }
                else
                {
                    MainMenuUIManager.instance.loadSceneUI.GetComponent<LoadSceneUI>().asset = tipsAsset[1];
                    MainMenuUIManager.instance.GameMode("GameMode2");
                }
            }
        );

        continueGameButton.onClick.AddListener(
            () =>
            {
                // Sets the static load flag before loading, so continuing differs from a new game
                // only by this flag.
                GameLoad.loadGame = true;
                MainMenuUIManager.instance.loadSceneUI.GetComponent<LoadSceneUI>().asset = tipsAsset[GameModeState.gameMode - 1];
                MainMenuUIManager.instance.GameMode("GameMode" + GameModeState.gameMode);
            }
        );

        newGameButton.onClick.AddListener(
            () =>
            {
                // The stored save for this mode is deleted before the fresh start.
                SaveGame.DeleteGameSave(GameModeState.gameMode);
                MainMenuUIManager.instance.loadSceneUI.GetComponent<LoadSceneUI>().asset = tipsAsset[GameModeState.gameMode - 1];
                MainMenuUIManager.instance.GameMode("GameMode" + GameModeState.gameMode);
            }
        );
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
