// Stand-in for the Rg.Plugins.Popup package (not served here): the popup stack. Pushing a page
// shows it (OnAppearing), popping or removing it hides it (OnDisappearing). As in the package, a
// page being closed leaves the stack in an action posted to the main thread (its closing
// transition), so it stays on top until the UI action that closed it ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// The popups shown, the top one last.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

        public static Task PopAllAsync(bool animate = true) => Instance.PopAllAsync(animate);

        public static Task RemovePageAsync(PopupPage page, bool animate = true) => Instance.RemovePageAsync(page, animate);
    }

    /// <summary>
    /// Keeps the popups in the order they were pushed. Animations are not played: a push completes
    /// at once; a close ends in an action posted to the main thread, and its task completes then.
    /// </summary>
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object locker = new object();
        private readonly List<PopupPage> stack = new List<PopupPage>();
        // The pages being closed, with the task that completes when they have left the stack.
        private readonly Dictionary<PopupPage, Task> closing = new Dictionary<PopupPage, Task>();

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (locker)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

                stack.Add(page);
            }
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the top page, also when it is being closed already (the call then joins that
        /// close).
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (locker)
            {
                if (stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");

                top = stack[stack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public Task PopAllAsync(bool animate = true)
        {
            // Top first, as the pages were shown.
            List<PopupPage> pages;
            lock (locker)
                pages = Enumerable.Reverse(stack).ToList();
            return Task.WhenAll(pages.Select(x => RemovePageAsync(x, animate)));
        }

        /// <summary>
        /// Closes the page: it leaves the stack (OnDisappearing) in an action posted to the main
        /// thread. A second close before then joins the first.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            var removed = new TaskCompletionSource<bool>();
            lock (locker)
            {
                if (!stack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                if (closing.TryGetValue(page, out Task task))
                    return task;

                closing[page] = removed.Task;
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                lock (locker)
                {
                    stack.Remove(page);
                    closing.Remove(page);
                }
                page.SendDisappearing();
                removed.SetResult(true);
            });
            return removed.Task;
        }
    }
}
