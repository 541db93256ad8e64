/*
 * A popup whose Close asks ScreenController to go back and whose GoNext opens SecondScreen, while
 * Show and Hide only defer to the base class.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public class PopupExample : AbstractPopup
    {
        public override void Show(object[] args)
        {
            base.Show(args);
        }
        protected override void Hide()
        {
            base.Hide();
        }
        public void Close()
        {
            ScreenController.GoBack();
        }
        public void GoNext()
        {
            ScreenController.Show<SecondScreen>();
        }
    }
}
