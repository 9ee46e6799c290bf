using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Hooks the pause menu buttons to GamePlayUIManager in Start: resume, save then resume, and return
/// to the main menu.
/// </summary>
public class GamePauseUI : MonoBehaviour
{
    public Button mainMenuButton;
    public Button resumeButton;
    public Button saveGameButton;
    public TipsText[] tipsAsset;
    [HideInInspector]
    public Animator animator;
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
    // Start is called before the first frame update
    void Start()
    {
        resumeButton.onClick.AddListener(GamePlayUIManager.instance.GamePlay);
        mainMenuButton.onClick.AddListener(delegate() {
            // tipsAsset is indexed by mode minus one, so mode 1 uses entry 0 and mode 2 uses entry
            // 1, giving the loading screen the tips for the current mode.
            GamePlayUIManager.instance.loadSceneUI.GetComponent<LoadSceneUI>().asset = tipsAsset[GameModeState.gameMode -1];
            GamePlayUIManager.instance.MainMenu();
        });
        saveGameButton.onClick.AddListener(delegate () {
            SaveGame.GameSave(GameModeState.gameMode);
            GamePlayUIManager.instance.GamePlay();
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
