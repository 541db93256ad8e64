/*
 * Logs its first argument as a string when shown, or a fixed message when it gets no arguments,
 * and Return shows it again with none.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public class ForthScreen : AbstractScreen 
    {
        public override void Show(object[] args)
        {
            base.Show(args);
            if(args != null)
            {
                // Only the first element is read, and it must be a string or the cast throws.
                Debug.Log("ForthScreen says: " + (string)args[0]);
            }
            else
            {
                Debug.Log("ForthScreen says nothing!");
            }
        }

        public override void Return()
        {
            base.Return();
            Show(null);
        }

        public void GoToNext()
        {
            ScreenController.Show<MainMenuScreen>(null, "ExampleScene");
        }
        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
