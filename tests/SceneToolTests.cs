/*
 * Each test registers its own scenes with Engine, loads one, advances frames with Engine.Step or
 * Engine.Run, and then checks the scene's objects by name. Clicks go through
 * EventSystem.current.Tap, and one test redirects Debug.Sink to capture logged lines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The scene tools of job 33, each in scenes of the test's own.</summary>
public class SceneToolTests : Play
{
    /// <summary>
    /// Gives the object a RectTransform and an Image, and parents it with worldPositionStays false
    /// so its local layout is kept; a null parent leaves it at the scene root.
    /// </summary>
    static GameObject UI(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.AddComponent<Image>();
        return go;
    }

    [Fact]
    public void LevelResetReloadsTheFirstSceneOnAClick()
    {
        Engine.RegisterScene("Level", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            UI("Reset").AddComponent<LevelReset>();
        });
        Engine.LoadScene("Level");
        Engine.Step(Engine.FrameTime);
        // Litter is made after the scene was built, so its removal shows that the click reloaded
        // the scene rather than leaving it in place.
        new GameObject("Litter");

        EventSystem.current.Tap(GameObject.Find("Reset"));
        Assert.NotNull(GameObject.Find("Litter"));   // the load waits for the end of the frame
        Engine.Step(Engine.FrameTime);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Litter"));
        Assert.NotNull(GameObject.Find("Reset"));
    }

    [Fact]
    public void SceneAndURLLoaderTurnsThePauseMenuOffLoadsAndOpensURLs()
    {
        var log = new List<string>();
        // The sink is saved so the finally block can put it back even if the tap throws, and later
        // tests log as before.
        var keep = Debug.Sink;
        Engine.RegisterScene("Next", () => new GameObject("NextThing"));
        Engine.RegisterScene("Menu", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var loader = UI("Loader").AddComponent<SceneAndURLLoader>();
            UI("PauseMenu", loader.transform).AddComponent<PauseMenu>();
            UI("Play", loader.transform).AddComponent<Button>().onClick.AddListener(() => loader.SceneLoad("Next"));
            UI("Site", loader.transform).AddComponent<Button>().onClick.AddListener(() => loader.LoadURL("https://example.com/more"));
        });
        Engine.LoadScene("Menu");
        var menu = Object.FindObjectOfType<PauseMenu>();
        // Opening the pause menu sets the time scale to 0, so the Play click below must restore it
        // to 1 and close the menu before the load.
        menu.MenuOn();
        Assert.Equal(0, Time.timeScale);
        try
        {
            Debug.Sink = log.Add;
            EventSystem.current.Tap(GameObject.Find("Site"));
        }
        finally { Debug.Sink = keep; }
        Assert.Contains("OpenURL: https://example.com/more", log);

        EventSystem.current.Tap(GameObject.Find("Play"));
        Assert.False(menu.menuOn);
        Assert.Equal(1, Time.timeScale);
        Engine.Step(Engine.FrameTime);
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("NextThing"));
        // Loader belonged to the Menu scene and must be gone after the switch to Next.
        Assert.Null(GameObject.Find("Loader"));
    }

    [Fact]
    public void MenuSceneLoaderMakesOneMenuPerLoad()
    {
        Engine.RegisterScene("Start", () =>
        {
            var prefabs = new GameObject("Prefabs");
            // The parent is inactive, so the template Menu never counts; Menus() counts only
            // active clones.
            prefabs.SetActive(false);
            var menu = UI("Menu", prefabs.transform);
            new GameObject("MenuLoader").AddComponent<MenuSceneLoader>().menuUI = menu;
        });
        int Menus() => Engine.AllObjects.Count(g => g.name == "Menu(Clone)" && g.activeInHierarchy);
        Engine.LoadScene("Start");
        Assert.Equal(1, Menus());
        // After 0.2 seconds the scene loads again; one active clone means the first clone left
        // with the old scene.
        Engine.Run(0.2f);
        Engine.LoadScene("Start");
        Assert.Equal(1, Menus());
    }

    [Fact]
    public void DontDestroyObjectKeepsItsObjectAcrossLoads()
    {
        Engine.RegisterScene("A", () =>
        {
            new GameObject("Keeper").AddComponent<DontDestroyObject>();
            new GameObject("Other");
        });
        Engine.RegisterScene("B", () => new GameObject("Bee"));
        Engine.LoadScene("A");
        Engine.Step(Engine.FrameTime);   // kept from its first frame on
        var keeper = GameObject.Find("Keeper");

        Engine.LoadScene("B");
        // Same checks that the very instance from scene A survives, not a new one, while Other
        // goes with A.
        Assert.Same(keeper, GameObject.Find("Keeper"));
        Assert.Null(GameObject.Find("Other"));
        Assert.NotNull(GameObject.Find("Bee"));
    }
}
