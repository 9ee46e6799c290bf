/*
 * Loads a scene in the background and holds it until the load and a minimum display time are done
 * and the player confirms. Once progress reaches 0.9 and delayTime has passed since Start, the
 * coroutine swaps the loading object for the ready object. It then copies start into
 * allowSceneActivation each frame, and Confirm sets start only after progress reaches 0.9.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class AsyncLoadScene : MonoBehaviour
{
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private GameObject loadOk;

    [SerializeField]
    private float delayTime;     //加载时间达到 该值 ，才算加载完成
    private bool start = false;
    private AsyncOperation async;
    private float timer;
    private Action action;
    private float progress;

    private void Start()
    {
        progress = 0;
        timer = Time.time;
        loading.SetActive(true);
        loadOk.SetActive(false);
    }

    private void Update()
    {
    
    }

    public void Load(string sceneName)
    {
        StartCoroutine(AsyncLoad(sceneName));
    }

    IEnumerator AsyncLoad(string nextSceneName)
    {
        async = SceneManager.LoadSceneAsync(nextSceneName);
        // While activation is held back, Unity stops progress at 0.9, which is why 0.9 counts as
        // loaded here.
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            progress = async.progress;
            if ((async.progress >= 0.9f) && (Time.time - timer >= delayTime))
            {
                loading.SetActive(false);
                loadOk.SetActive(true);
                async.allowSceneActivation = start;    //如果值 为 false ，则不会跳转到下一个场景 ，需要把值设置为 true 
            }
            yield return null;
        }
    }

    public void SetConfirmCode(Action action=null)
    {
        this.action = action;
    }

    public void Confirm()
    {
        if (progress >= 0.9f)
        {
            if (action != null)
            {
                action();
            }
            start = true;
        }
    }
}
