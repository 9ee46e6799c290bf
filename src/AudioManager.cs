/*
 * Holds global music and sound switches, where 1 means on, and plays clips loaded from Resources
 * by name on a given AudioSource. The static instance is set in Awake, so the last one awakened is
 * the one other code reaches.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [HideInInspector]
    public static AudioManager instance;

    //背景音乐开关
    public int music { get; set; } = 1;


    //音效开关
    public int sound { get; set; } = 1;


    private void Awake()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    //播放背景音乐
    public void PlayMusic(AudioSource musicPlayer, string name)
    {
        // Music is skipped while the player is already playing, so repeated calls don't restart
        // the track.
        if (music == 1 && musicPlayer.isPlaying == false)
        {
            AudioClip audioClip;
            audioClip = Resources.Load<AudioClip>(name);
            musicPlayer.clip = audioClip;
            musicPlayer.Play();
        }
    }

    //播放音效
    public void PlaySound(AudioSource soundPlayer, string name)
    {
        if (sound == 1)
        {
            AudioClip audioClip;
            audioClip = Resources.Load<AudioClip>(name);
            soundPlayer.clip = audioClip;
            soundPlayer.PlayOneShot(audioClip);
        }
    }





}
