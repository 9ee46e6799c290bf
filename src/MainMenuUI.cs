using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour
{

    public Button startGameButton;

    public Button soundClickButton;

    public Button musicClickButton;

    /// <summary>
    /// Indexed by the 0 or 1 setting, so each array needs two sprites.
    /// </summary>
    public Sprite[] soundImg;

    public Sprite[] musicImg;

    // Start is called before the first frame update
    void Start()
    {
        // Bound in Start, so MainMenuUIManager.instance must already be set by its Awake.
        startGameButton.onClick.AddListener(MainMenuUIManager.instance.GameModeSelect);
        soundClickButton.onClick.AddListener(MainMenuUIManager.instance.Sound);
        musicClickButton.onClick.AddListener(MainMenuUIManager.instance.Music);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
