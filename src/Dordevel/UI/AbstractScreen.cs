/*
 * Base MonoBehaviour for UI screens that implement IScreen. Each show or hide goes through an
 * ElementAnimator on the same GameObject, or through direct activation when there is none. Init
 * records the scene name, configures the animator and can reset the screen to hidden. Return
 * chooses instant or animated showing, and Hide(Action) runs the protected Hide hook before hiding
 * and passing on the callback. Back presses go to ScreenController.GoBack, and subclasses override
 * the IsPopup and IsPanel flags.
 */
using System;
using UnityEngine;

namespace Dordevel.UI
{
    public abstract class AbstractScreen : MonoBehaviour, IScreen
    {
        [Header("Сбрасывать окно в начальное состояние при init (например, alpha=0 при анимации Alpha)")]
        public bool HideScreenAtInit = true;
        [Header("Ждать завершения анимации Hide перед показом нового окна")]
        public bool ShowNextAfterAnimation = false;
        [Header("При возврате на это окно по кнопке Back открывать его без анимации")]
        public bool InstantShowAtReturn;
        private string _sceneName;
        /// <summary>
        /// GetAnimator caches this; when the object has no ElementAnimator it stays null and the
        /// lookup repeats on every call.
        /// </summary>
        private ElementAnimator _animator;

        private ElementAnimator GetAnimator()
        {
            if (_animator != null) return _animator;

            _animator = GetComponent<ElementAnimator>();
            return _animator;
        }

        public virtual void Init()
        {
            // The scene name is captured only here, so GetSceneName returns null until Init has
            // run.
            _sceneName = gameObject.scene.name;
            if (GetAnimator() != null)
            {
                // Configure animator.
                GetAnimator().Init(ShowNextAfterAnimation);
            }
            if (HideScreenAtInit)
            {
                InstantHide();
            }
        }

        /// <summary>
        ///  Show screen.
        /// </summary>
        /// <param name="args">Params request.</param>
        public virtual void Show(object[] args = null)
        {
            // Unity's overloaded == makes transform compare equal to null once the object is
            // destroyed, so these guards turn calls on a destroyed screen into no-ops.
            if (transform == null) // for Pause scene
            {
                return;
            }
            // This path makes no SetActive call itself and leaves visibility to the animator.
            if (GetAnimator() != null)
            {
                // Show with animation.
                GetAnimator().Show();
            }
            else
            {
                // Show screen immediately.
                InstantShow();
            }
        }

        public virtual void Return()
        {
            if (transform == null) // for Pause scene
            {
                return;
            }
            if (InstantShowAtReturn)
            {
                InstantShow();
            }
            else
            {
                // Show is called with no arguments, so overrides get null args when the screen is
                // returned to.
                Show();
            }
        }

        /// <summary>
        /// Empty hook for subclasses. Hide(Action) calls it before the destroyed check, so it runs
        /// even on a destroyed screen.
        /// </summary>
        protected virtual void Hide()
        {
        }

        public void Hide(Action onHideCallback)
        {
            Hide();
            if (transform == null) // for Pause scene
            {
                // The callback still fires on a destroyed screen, so a caller waiting for the hide
                // to finish still continues.
                if (onHideCallback != null) onHideCallback();
                return;
            }
            if (GetAnimator() != null)
            {
                // Hide with animation.
                GetAnimator().Hide(onHideCallback);
            }
            else
            {
                // Hide screen immediately.
                InstantHide();
                // Without an animator, the callback runs synchronously right after deactivation.
                if (onHideCallback != null) onHideCallback();
            }
        }

        public virtual void InstantShow()
        {
            if (transform == null) // for Pause scene
            {
                return;
            }
            // Activation happens before the animator's InstantShow, so an inactive screen becomes
            // visible in either case.
            gameObject.SetActive(true);
            if (GetAnimator() != null)
            {
                GetAnimator().InstantShow();
            }
        }

        public virtual void InstantHide()
        {
            if (transform == null) // for Pause scene
            {
                return;
            }
            if (GetAnimator() != null)
            {
                // With an animator, the GameObject is not deactivated here and hiding is left to
                // the animator.
                GetAnimator().InstantHide();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public string GetSceneName()
        {
            return _sceneName;
        }

        public virtual void OnBackPressed()
        {
            // The default Back action goes to ScreenController; subclasses can override it to
            // handle Back themselves.
            ScreenController.GoBack();
        }

        /// <summary>
        /// The base returns false for both flags; AbstractPopup and AbstractPanel each return true
        /// for one of them.
        /// </summary>
        public virtual bool IsPopup()
        {
            return false;
        }

        public virtual bool IsPanel()
        {
            return false;
        }
    }
}
