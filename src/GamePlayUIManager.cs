/*
 * A singleton that switches between the play, pause, win, lose, loading and level-up panels and
 * controls Time.timeScale. Awake publishes instance, which GamePlayUI uses to bind its pause and
 * level-up buttons. Pausing waits in a coroutine for the pause animation to end before freezing
 * time. Returning to the main menu restores time scale before the scene loads.
 */
using UnityEngine;
using System.Collections;

public class GamePlayUIManager : MonoBehaviour
{
    [HideInInspector]
    public static GamePlayUIManager instance;

    public GameObject gamePlayUI;
    public GameObject gamePauseUI;
    public GameObject gameWinUI;
    public GameObject gameLoseUI;
    public GameObject loadSceneUI;
    public GameObject upLevelUI;
    [HideInInspector]
    public AudioSource audioSource;
    private void Awake()
    {
        instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 游戏进行UI
    /// </summary>
    public void GamePlay()
    {
        Time.timeScale = 1;
        gamePauseUI.SetActive(false);
        gamePlayUI.SetActive(true);
    }

    /// <summary>
    /// 游戏暂停UI
    /// </summary>
    public void GamePause()
    {
        gamePauseUI.SetActive(true);
        gamePlayUI.SetActive(false);
        // Time is frozen only after the pause animation has finished, so the animation plays at
        // normal time.
        StartCoroutine(WaitPauseUIAnimaPlay(gamePauseUI.GetComponent<GamePauseUI>().animator));
    }

    /// <summary>
    /// 主菜单UI
    /// </summary>
    public void MainMenu()
    {
        GameEvent.Close();
        // Resetting timeScale before loading means a menu return from pause does not carry frozen
        // time into the loaded scene.
        Time.timeScale = 1;
        loadSceneUI.SetActive(true);
        loadSceneUI.GetComponent<AsyncLoadScene>().Load("MainMenu");
    }

    public void GameWin()
    {
        gamePlayUI.SetActive(false);
        gameWinUI.SetActive(true);
        AudioManager.instance.PlayMusic(audioSource, "GameWin");
    }

    public void GameLose()
    {
        gamePlayUI.SetActive(false);
        gameLoseUI.SetActive(true);
        AudioManager.instance.PlayMusic(audioSource, "GameLose");
    }

    public void GameWinContinue()
    {
        gameWinUI.SetActive(false);
        MainMenu();
    }

    public void GameLoseContinue()
    {
        gameLoseUI.SetActive(false);
        MainMenu();
    }

    public void UpLevel()
    {
        var anima = upLevelUI.GetComponent<UpLevelUI>().GetComponent<Animator>();
        // Animator speed doubles as the open/closed flag. Speed 0 or below means closed, so the
        // clip plays forward from its start. Otherwise it plays backward from its end at speed -1
        // to close.
        if (anima.speed <= 0)
        {
            gamePlayUI.SetActive(false);
            anima.speed = 1;
            anima.Play("UIShowUpLevel", 0, 0);
        }
        else
        {
            anima.speed = -1;
            anima.Play("UIShowUpLevel", 0, 1);
            gamePlayUI.SetActive(true);

        }
    }

    IEnumerator WaitPauseUIAnimaPlay(Animator animators)
    {
        var wait = true;
        do
        {
            var state = animators.GetCurrentAnimatorStateInfo(0);
            // Polls once per frame until the pause clip has passed its end. timeScale is set to 0
            // only after that.
            if (state.IsName("UIPauseButton") && state.normalizedTime > 1)
            {
                wait = false;
            }
            else
            {
                wait = true;
            }
            yield return null;
        } while (wait);
        Time.timeScale = 0;
    }
}
