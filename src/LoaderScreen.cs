/*
 * Picks the next screen and swaps the background music based on the arguments. With no arguments
 * it goes to the parks list. A LevelInfo with false as the second argument returns to that level's
 * park. Anything else opens the level's scene with the same arguments.
 */
using Dordevel.UI;

public class LoaderScreen : AbstractScreen
{
    public override void Show(object[] args = null)
    {
        base.Show(args);
        if (args == null)
        {
            SoundController.Stop("gameMusic");
            SoundController.Play("menuMusic", true);
            Dordevel.UI.ScreenController.Show<ParksListScreenController>(null, "Menu");
            return;
        }

        // Whenever args is not null, args[0] must be a LevelInfo.
        LevelInfo levelInfo = (LevelInfo)args[0];

        if (args.Length > 1 && !(bool)args[1])
        {
            SoundController.Stop("gameMusic");
            SoundController.Play("menuMusic", true);
            Dordevel.UI.ScreenController.Show<ParkLevelsScreenController>(new object[] { levelInfo.ParkInfo }, "Menu");
        }
        else
        {
            SoundController.Stop("menuMusic");
            SoundController.Play("gameMusic", true);
            Dordevel.UI.ScreenController.Show<GameScreenController>(args, levelInfo.SceneName);
        }
    }
}
