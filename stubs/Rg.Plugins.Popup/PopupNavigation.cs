// Stand-in for Rg.Plugins.Popup: a stack of popup pages shown over the app; the phone host shows
// the top one and gives it its Appearing and Disappearing. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            await Task.Yield();
            popupStack.Add(page);
            page.SendAppearingAnimationEnd();
        }

        public async Task PopAsync(bool animate = true)
        {
            await Task.Yield();
            if (popupStack.Count == 0)
            {
                throw new InvalidOperationException("No page in the popup stack");
            }
            var page = popupStack[popupStack.Count - 1];
            page.SendDisappearingAnimationBegin();
            popupStack.Remove(page);
        }
    }
}
