// Stand-in for Prism.Forms 7.2 (not served here): the page navigation service, written from this app's calls.
// It creates the registered page and view model, pushes on the NavigationPage or the modal stack, and calls
// OnNavigatedFrom/OnNavigatedTo/Destroy like Prism; failures come back in the result, as in Prism 7.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : IPlatformNavigationService, IPageAware
    {
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page this service navigates from; null = the page on top.</summary>
        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            RunAsync($"NavigateAsync({name})", async () =>
            {
                parameters ??= new NavigationParameters();
                var app = Application.Current ?? throw new InvalidOperationException("No Application is running.");
                // Anything after '?' in a segment is dropped, so query values such as "ViewA?id=3"
                // never reach the parameters. Prism parses them into that page's
                // NavigationParameters.
                var segments = (name ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Split('?')[0]).ToList();
                if (segments.Count == 0)
                    throw new ArgumentException("No page name given.", nameof(name));

                var isRoot = name.StartsWith("/") || app.MainPage == null;
                // No IConfirmNavigation or IConfirmNavigationAsync check runs here or in going
                // back, so a page cannot veto leaving. Prism asks the page before it navigates.
                var previous = PageUtilities.GetCurrentPage(app.MainPage);
                var created = new List<Page>();
                await ProcessSegmentsAsync(isRoot ? null : Page ?? previous, segments, useModalNavigation, animated, created);

                if (previous != null)
                    PageUtilities.OnNavigatedFrom(previous, parameters);
                foreach (var page in created)
                    PageUtilities.OnNavigatedTo(page, parameters);
            });

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            RunAsync("GoBackAsync", async () =>
            {
                parameters ??= new NavigationParameters();
                var app = Application.Current ?? throw new InvalidOperationException("No Application is running.");
                var page = Page ?? PageUtilities.GetCurrentPage(app.MainPage) ?? throw new InvalidOperationException("No page is shown.");
                var navigationPage = page as NavigationPage ?? page.Parent as NavigationPage;
                var modalRoot = app.MainPage.Navigation.ModalStack.FirstOrDefault(m => m == page || (navigationPage != null && m == navigationPage));

                Page popped;
                if (useModalNavigation != true && navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1
                    && navigationPage.Navigation.NavigationStack.Contains(page))
                {
                    if (navigationPage.CurrentPage == page)
                        await navigationPage.PopAsync(animated);
                    else
                        navigationPage.Navigation.RemovePage(page);
                    popped = page;
                }
                else if (modalRoot != null && useModalNavigation != false)
                {
                    popped = await PopModalAsync(app, modalRoot, animated);
                }
                else
                {
                    throw new InvalidOperationException($"{page.GetType().Name} has no page to go back to.");
                }

                PageUtilities.OnNavigatedFrom(page, parameters);
                PageUtilities.OnNavigatedTo(PageUtilities.GetCurrentPage(app.MainPage), parameters);
                PageUtilities.DestroyPage(popped);
            });

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) =>
            RunAsync("GoBackToRootAsync", async () =>
            {
                parameters ??= new NavigationParameters();
                var app = Application.Current ?? throw new InvalidOperationException("No Application is running.");
                var previous = PageUtilities.GetCurrentPage(app.MainPage);
                var popped = new List<Page>();
                while (app.MainPage.Navigation.ModalStack.Count > 0)
                    popped.Add(await app.MainPage.Navigation.PopModalAsync(false));

                var top = Page?.Parent is NavigationPage ? Page : PageUtilities.GetCurrentPage(app.MainPage);
                if (top?.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    popped.AddRange(navigationPage.Navigation.NavigationStack.Skip(1).Reverse());
                    await navigationPage.PopToRootAsync(false);
                }

                PageUtilities.OnNavigatedFrom(previous, parameters);
                PageUtilities.OnNavigatedTo(PageUtilities.GetCurrentPage(app.MainPage), parameters);
                foreach (var page in popped)
                    PageUtilities.DestroyPage(page);
            });

        /// <summary>A navigation service bound to <paramref name="page"/>, for that page's view model.</summary>
        protected virtual INavigationService CreateNavigationService(Page page)
        {
            var service = (INavigationService)_container.Resolve(typeof(INavigationService));
            ((IPageAware)service).Page = page;
            return service;
        }

        /// <summary>Creates the page registered under <paramref name="name"/> and its view model.</summary>
        protected virtual Page CreatePage(string name)
        {
            var pageType = PageNavigationRegistry.GetPageType(name)
                ?? (name == nameof(NavigationPage) ? typeof(NavigationPage) : null)
                ?? throw new KeyNotFoundException($"{name} could not be created. Please make sure you have registered {name} for navigation.");

            // Xamarin.Forms' own pages are built plainly (the container would fill NavigationPage(Page root) with a blank page).
            var page = (Page)(pageType.Assembly == typeof(Page).Assembly
                ? Activator.CreateInstance(pageType)
                : _container.Resolve(pageType));

            // Only an explicitly registered view model is set. Prism would otherwise wire one by
            // naming convention through ViewModelLocator, but here an unregistered page keeps its
            // own BindingContext.
            var viewModelType = PageNavigationRegistry.GetViewModelType(pageType);
            if (viewModelType != null)
                page.BindingContext = _container.Resolve(viewModelType, (typeof(INavigationService), CreateNavigationService(page)));
            return page;
        }

        private async Task ProcessSegmentsAsync(Page current, List<string> segments, bool? useModalNavigation, bool animated, List<Page> created)
        {
            var page = CreatePage(segments[0]);
            created.Add(page);
            var rest = segments.Skip(1).ToList();
            if (page is NavigationPage navigationPage)
            {
                // "NavigationPage/A/B": A and B go inside the new navigation page.
                foreach (var segment in rest)
                {
                    var child = CreatePage(segment);
                    created.Add(child);
                    await navigationPage.PushAsync(child, false);
                }
                rest.Clear();
            }

            await PlaceAsync(current, page, useModalNavigation, animated);
            if (rest.Count > 0)
                await ProcessSegmentsAsync(page, rest, null, animated, created);
        }

        private static async Task PlaceAsync(Page current, Page page, bool? useModalNavigation, bool animated)
        {
            var app = Application.Current;
            if (current == null)
            {
                // Absolute navigation (or the first one): the page becomes the main page; the old pages are destroyed.
                var old = new List<Page>();
                while (app.MainPage != null && app.MainPage.Navigation.ModalStack.Count > 0)
                    old.Add(await app.MainPage.Navigation.PopModalAsync(false));
                old.Add(app.MainPage);
                app.MainPage = page;
                foreach (var oldPage in old)
                    PageUtilities.DestroyPage(oldPage);
                return;
            }

            var navigationPage = current as NavigationPage ?? current.Parent as NavigationPage;
            if (useModalNavigation ?? navigationPage == null)
            {
                await app.MainPage.Navigation.PushModalAsync(page, animated);
                return;
            }
            if (navigationPage == null)
                throw new InvalidOperationException("PushAsync needs a NavigationPage; navigate with useModalNavigation: true.");
            await navigationPage.PushAsync(page, animated);
        }

        /// <summary>Pops <paramref name="modalRoot"/> off the modal stack; modal pages above it are put back afterwards.</summary>
        private static async Task<Page> PopModalAsync(Application app, Page modalRoot, bool animated)
        {
            var navigation = app.MainPage.Navigation;
            var above = new Stack<Page>();
            while (navigation.ModalStack.Last() != modalRoot)
                above.Push(await navigation.PopModalAsync(false));
            var popped = await navigation.PopModalAsync(animated && above.Count == 0);
            while (above.Count > 0)
                await navigation.PushModalAsync(above.Pop(), false);
            return popped;
        }

        private static async Task<INavigationResult> RunAsync(string what, Func<Task> navigation)
        {
            try
            {
                if (Device.IsInvokeRequired)
                    await Device.InvokeOnMainThreadAsync(navigation);
                else
                    await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                // Prism 7 hands the exception back instead of throwing; say so where someone can see it.
                Console.Error.WriteLine($"[Prism] {what} failed: {e.GetType().Name}: {e.Message}");
                return new NavigationResult { Success = false, Exception = e };
            }
        }
    }
}
