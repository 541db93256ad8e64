/*
 * Return shows this screen again with no arguments. GoToNext asks ScreenController to show
 * ThirdScreen with null arguments and the string "ExampleScene2", and GoBack uses the inherited
 * back handling.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public class SecondScreen : AbstractScreen 
    {
        public override void Show(object[] args)
        {
            base.Show(args);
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

        public void GoToNext()
        {
            ScreenController.Show<ThirdScreen>(null, "ExampleScene2");
        }
        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
