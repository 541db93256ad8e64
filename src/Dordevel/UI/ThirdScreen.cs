/*
 * Return shows this screen again with no arguments and GoBack uses the inherited back handling.
 * GoToNext shows ForthScreen with a one-string argument array, which ForthScreen logs.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public class ThirdScreen : AbstractScreen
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
            ScreenController.Show<ForthScreen>(new object[] { "This is argument!" });
        }
        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
