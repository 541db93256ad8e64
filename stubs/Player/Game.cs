// Stand-in for the Unity player: loads the project (assets, scenes) and starts a scene as the built game would.
using Dordevel.UI;
using UnityEngine.SceneManagement;

public static class Game
{
    public static Assets Assets { get; private set; }

    public static void Setup()
    {
        Assets = new Assets();
        Scenes.Register(Assets);
    }

    /// <summary>
    /// Loads the scene and shows its first screen; the ad test scenes and a level scene start themselves.
    /// </summary>
    public static void Start(string scene)
    {
        SceneManager.LoadScene(scene);
        if (scene == "Menu")
        {
            ScreenController.Show<LoaderScreen>();
        }
        else if (scene == "ExampleScene")
        {
            ScreenController.Show<MainMenuScreen>();
        }
        UnityEngine.Engine.RunFrame();
    }
}
