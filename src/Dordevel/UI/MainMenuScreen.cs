/*
 * Each Show also asks ScreenController to show the SuperButton panel. Return shows this screen
 * again, the back action quits the application, and two methods open SecondScreen or the
 * PopupExample popup.
 */
using UnityEngine;

namespace Dordevel.UI 
{
    public class MainMenuScreen : AbstractScreen
    {
        public override void Show(object[] args)
        {
            base.Show(args);
            ScreenController.Show<SuperButton>();
        }
        protected override void Hide()
        {
            base.Hide();
        }
        public override void Return()
        {
            base.Return();
            Show(null);
        }
        public override void OnBackPressed()
        {
            Application.Quit();
        }
        public void GoToNext()
        {
            ScreenController.Show<SecondScreen>();
        }
        public void ShowPopup()
        {
            ScreenController.Show<PopupExample>();
        }
    }
}
