/*
 * Singleton behind the main menu. It flips AudioManager's sound and music flags and uses each new
 * flag value, 0 or 1, as the index of the button sprite. GameModeSelect and GameMode show the
 * transition UI, wait in a coroutine until its animation finishes, then hide it and either switch
 * panels or start an async scene load. Start must run first, because animator and audioSource are
 * set there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIManager : MonoBehaviour
{
    [HideInInspector] public static MainMenuUIManager instance;

    public GameObject mainMenuUI;

    public GameObject selectModeMenuUI;

    public GameObject loadSceneUI;

    public GameObject transitionUI;

    private Animator animator;

    private AudioSource audioSource;
    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        animator = transitionUI.GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        audioSource.loop = true;
        AudioManager.instance.PlayMusic(audioSource, "BGM");
    }

    public void Sound()
    {
        int sound = AudioManager.instance.sound;

        // Flips 1 to 0, and any other value to 1.
        if(sound == 1)
        {
            sound = 0;
        }
        else
        {
            sound = 1;
        }

        AudioManager.instance.sound = sound;

        MainMenuUI temp = mainMenuUI.GetComponent<MainMenuUI>();
        // The sprite index is the flag itself, so soundImg needs at least two entries; musicImg is
        // used the same way below.
        temp.soundClickButton.image.sprite = temp.soundImg[sound];
    }

    public void Music()
    {
        int music = AudioManager.instance.music;

        if (music == 1)
        {
            music = 0;
            // Pausing keeps the BGM position, so UnPause resumes it from there.
            audioSource.Pause();
        }
        else
        {
            music = 1;
            audioSource.UnPause();
        }

        AudioManager.instance.music = music;

        MainMenuUI temp = mainMenuUI.GetComponent<MainMenuUI>();
        temp.musicClickButton.image.sprite = temp.musicImg[music];
    }

    public void GameModeSelect()
    {
        transitionUI.SetActive(true);

        StartCoroutine(WaitUITranstion(() =>
        {
            mainMenuUI.SetActive(false);
            selectModeMenuUI.SetActive(true);
        }));
    }

    public void GameMainMenu()
    {
        mainMenuUI.SetActive(true);
        selectModeMenuUI.SetActive(false);
    }

    public void GameMode(string loadSceneName)
    {
        transitionUI.SetActive(true);

        StartCoroutine(WaitUITranstion(() =>
        {
            loadSceneUI.SetActive(true);
            loadSceneUI.GetComponent<AsyncLoadScene>().Load(loadSceneName);
        }));
    }

    /// <summary>
    /// Polls once per frame until the transition state's normalizedTime reaches 1, meaning one full
    /// play-through. It always yields at least one frame before hiding the transition and running
    /// the action.
    /// </summary>
    IEnumerator WaitUITranstion(System.Action action)
    {
        bool wait = true;
        do
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                wait = false;
            }
            yield return null;
        } while (wait);

        transitionUI.SetActive(false);
        action.Invoke();
    }
}
