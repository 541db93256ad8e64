/*
 * Contract ScreenController uses to initialize, show, return to, hide and classify screens.
 */
using System;

namespace Dordevel.UI
{
    public interface IScreen
    {
        void Init();
        void Show(object[] args = null);
        void Return();
        void Hide(Action onHideCallback);
        void OnBackPressed();
        bool IsPopup();
        bool IsPanel();
        string GetSceneName();
    }
}
