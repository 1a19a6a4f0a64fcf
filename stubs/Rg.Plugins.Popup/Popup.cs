// Stand-in for the Rg.Plugins.Popup package: popup pages kept on a stack of their own and shown
// over the app's pages. On the stand-in phone a pushed popup is shown as a page is (appearing,
// platform-enabled, renderers made); nothing is animated, but the animation hooks run in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidStandIn;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// The Android part.
    /// </summary>
    public static class Popup
    {
        /// <summary>
        /// The stand-in screen shows popups itself, so nothing is attached to the activity. A new
        /// start of the app has no popups open.
        /// </summary>
        public static void Init(Context context)
        {
            PopupNavigation.Clear();
        }

        /// <summary>
        /// Back goes to the top popup first: unless it keeps itself open, it is closed. With no
        /// popup the handler runs.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        protected virtual void OnAppearingAnimationBegin()
        {
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        protected virtual void OnDisappearingAnimationEnd()
        {
        }

        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        /// <summary>
        /// A click on the background around the popup closes it unless this says otherwise.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        protected override bool OnBackButtonPressed() => false;

        internal async Task AppearingAnimation()
        {
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task DisappearingAnimation()
        {
            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        class PopupNavigationImplementation : IPopupNavigation
        {
            readonly List<PopupPage> popupStack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => popupStack;

            public void Clear() => popupStack.Clear();

            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                // A popup belongs to the app's main page, so it finds the app's resources and
                // navigation through it.
                page.Parent = Application.Current.MainPage;
                popupStack.Add(page);
                Screen.Show(page);
                await page.AppearingAnimation();
            }

            public async Task PopAsync(bool animate = true)
            {
                var page = popupStack.LastOrDefault() ?? throw new IndexOutOfRangeException("No Page in PopupStack");
                await page.DisappearingAnimation();
                popupStack.Remove(page);
                Screen.Hide(page);
                page.Parent = null;
            }
        }

        static readonly PopupNavigationImplementation instance = new PopupNavigationImplementation();

        public static IPopupNavigation Instance => instance;

        internal static void Clear() => instance.Clear();
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
