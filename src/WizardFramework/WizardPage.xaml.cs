using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using CMDB.Controls;
using CMDB.Resources;

namespace CMDB.WizardFramework
{
    /// <summary>
    /// Interaction logic for WizardPage.xaml
    /// </summary>
    public partial class WizardPage : Page, BusyControl.Fadable
    {
        private PageHandler forwardPage;

        private CanGoForwardHandler CanGoForwardDelegate;
        private CanGoBackHandler CanGoBackDelegate;
        private PreNavigateHandler PreNavigateDelegate;
        private ShouldCancelHandler ShouldCancelDelegate;

        private bool useForwardNavigation = false;

        private NavigatingCancelEventHandler cancelEventHandler;
        private NavigationService navService;
        private string pageHelpTopic = "Getting_started_with_Quanpedia.htm";

        public WizardPage(IWizardPage wizardPage)
        {
            InitializeComponent();
            this.Focusable = true;
            {
                if (wizardPage != null)
                {
                    // Insert the information 
                    pageTitle.Text = wizardPage.PageTitle;
                    pageInstruction.Text = wizardPage.PageInstruction;
                    pageHelpTopic = wizardPage.PageHelpTopic;

                    // ok button text
                    forwardButton.Content = wizardPage.ForwardButtonText;

                    // set header info
                    pageHeader.LibraryName = System.IO.Path.GetFileNameWithoutExtension(GlobalDatabase.DBName);
                    pageHeader.IsModeSwitchButtonEnabled = false;

                    // cancel button text
                    cancelButton.Content = wizardPage.CancelButtonText;

                    // clear out the details panel
                    pageDetails.Children.Clear();

                    // add the new ui element
                    pageDetails.Children.Add(wizardPage.PageUI);

                    // Only the forward page factory is kept; the wizard page object itself is not
                    // stored.
                    forwardPage += new PageHandler(wizardPage.ForwardPage);

                    // check to determine if the page can update the ui
                    UpdateButtons(wizardPage);

                    if (wizardPage is IWizardPageUpdateButtons)
                    {
                        (wizardPage as IWizardPageUpdateButtons).UpdateButtonsDelegate += new UpdateButtonsEventHandler(UpdateButtons);
                    }

                    // Strictly an MS Synthesis Optimization specific handler
                    if (wizardPage is IWizardPageGoForward)
                    {
                        (wizardPage as IWizardPageGoForward).GoForwardDelegate += new GoForwardEventHandler(GoForward);
                    }

                    if (wizardPage is IWizardPageGoForwardProcess)
                    {
                        CanGoForwardDelegate = new CanGoForwardHandler((wizardPage as IWizardPageGoForwardProcess).CanGoForward);
                    }

                    if (wizardPage is IWizardPageGoBackProcess)
                    {
                        CanGoBackDelegate = new CanGoBackHandler((wizardPage as IWizardPageGoBackProcess).CanGoBack);
                    }

                    if (wizardPage is IWizardPageMenu)
                    {
                        pageHeader.MenuItems = (wizardPage as IWizardPageMenu).MenuItems;
                    }

                    if (wizardPage is IWizardPageShortcutKeys)
                    {
                        foreach (CommandBinding cb in (wizardPage as IWizardPageShortcutKeys).KeyBindings)
                        {
                            this.CommandBindings.Add(cb);
                        }
                    }

                    if (wizardPage is IWizardPreNavigate)
                    {
                        PreNavigateDelegate = new PreNavigateHandler((wizardPage as IWizardPreNavigate).PreNavigate);
                    }

                    // When this is true, forward uses the journal's existing forward entry instead
                    // of building a new page.
                    if (wizardPage is IWizardPageUseForwardNavigation)
                    {
                        useForwardNavigation = (wizardPage as IWizardPageUseForwardNavigation).UseForwardNavigation();
                    }

                    // determine if the page can handle cancel events
                    if (wizardPage is IWizardCancel)
                    {
                        ShouldCancelDelegate = new ShouldCancelHandler((wizardPage as IWizardCancel).ShouldCancel);
                    }

                    // Setup the visual style of the page
                    ShowPage(wizardPage);
                }
            }

            cancelEventHandler = new NavigatingCancelEventHandler(NavigationService_Navigating);

            this.Loaded += new RoutedEventHandler(WizardPage_Loaded);
            this.Unloaded += new RoutedEventHandler(WizardPage_Unloaded);

            // Page Header Event Handlers
            pageHeader.HelpClick += new RoutedEventHandler(pageHeader_HelpClick);
        }

        public void ShowHelpPage()
        {
            // The help file is expected beside the application assembly.
            string help = Path.GetDirectoryName(System.Windows.Application.ResourceAssembly.Location) + "\\Quanpedia.chm";
            
            // open up the compound database help with the page
            System.Windows.Forms.Help.ShowHelp(null,
                help, 
                HelpNavigator.Topic, 
                (object)pageHelpTopic);
        }

        #region Event Handlers

        void pageHeader_HelpClick(object sender, RoutedEventArgs e)
        {
            ShowHelpPage();
        }

        /// <summary>
        /// For handling the busy state
        /// </summary>
        /// <param name="fade"></param>
        public void SetFade(bool fade)
        {
            pageTitle.Opacity = fade ? 0.3 : 1.0;
            pageDetails.Opacity = fade ? 0.3 : 1.0;
            pageInstruction.Opacity = fade ? 0.3 : 1.0;
        }
         
        /// <summary>
        /// To clean up the event handler, if we don't do it, it will cause a memory leak on page change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WizardPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (navService != null)
            {
                // The handler is removed on unload so that the navigation service does not keep
                // this page alive.
                navService.Navigating -= cancelEventHandler;
                navService = null;
            }
        }

        /// <summary>
        /// Final setup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WizardPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();

            if (this.NavigationService != null)
            {
                navService = this.NavigationService;
                navService.Navigating += cancelEventHandler;
            }
        }

        /// <summary>
        /// For consistency of making the page to be like a wizard
        /// we need to handle events for forward and backward and prevent them from actually occuring.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Browser-style forward navigation is always cancelled; forward only happens through
            // NavigateForward or GoForward.
            if (e.NavigationMode == NavigationMode.Forward)
            {
                e.Cancel = true;
            }
            else if (e.NavigationMode == NavigationMode.Back)
            {
                bool goBack = false;
                if (CanGoBackDelegate != null)
                {
                    goBack = CanGoBackDelegate();
                } 
                else
                {
                    // Without a back check, back navigation is always allowed.
                    goBack = true;
                }

                if (goBack)
                {
                    if (PreNavigateDelegate != null)
                    {
                        // PreNavigate runs only when the back navigation goes ahead.
                        PreNavigateDelegate();
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// user has chosen to navigate back a page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            if ((this.NavigationService != null) && (this.NavigationService.CanGoBack))
            {
                this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// user has chosen to navigate forward
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnForwardClick(object sender, RoutedEventArgs e)
        {
            NavigateForward();
        }

        public void NavigateForward()
        {
            // Nothing happens when the page is not hosted in a navigation service.
            if (this.NavigationService != null && forwardPage != null)
            {
                bool goForward = false;
                if (CanGoForwardDelegate != null)
                {
                    goForward = CanGoForwardDelegate();
                }
                else
                {
                    goForward = true;
                }

                if (goForward)
                {
                    if (PreNavigateDelegate != null)
                    {
                        PreNavigateDelegate();
                    }
                    // The journal forward entry is used only when the page opted in and one
                    // exists; otherwise a new wizard page is built from the factory.
                    if (useForwardNavigation && this.NavigationService.CanGoForward)
                    {
                        // This page's Navigating handler refuses forward navigation, so it is
                        // taken off first; Loaded adds it again when the page is shown again.
                        this.NavigationService.Navigating -= cancelEventHandler;
                        NavigationService.GoForward();
                    }
                    else
                    {
                        IWizardPage wizardPage = forwardPage();
                        if (wizardPage != null)
                        {
                            this.NavigationService.Navigate(new WizardPage(wizardPage));
                        }
                    }
                }
                else
                {
                    // A refused forward can turn into a cancel when the page asks for one.
                    if (ShouldCancelDelegate != null && ShouldCancelDelegate())
                    {
                        CancelPage();
                    }
                }
            }
        }

        private void GoForward(IWizardPage wizardPage)
        {
            if ((this.NavigationService != null) && (wizardPage != null))
            {
                bool goForward = false;
                if (CanGoForwardDelegate != null)
                {
                    goForward = CanGoForwardDelegate();
                }
                else
                {
                    goForward = true;
                }

                if (goForward)
                {
                    if (PreNavigateDelegate != null)
                    {
                        PreNavigateDelegate();
                    }

                    // Unlike NavigateForward, this navigates to a page supplied by the caller
                    // instead of the forward factory.
                    this.NavigationService.Navigate(new WizardPage(wizardPage));
                }
            }
        }

        /// <summary>
        /// Setup the page time
        /// </summary>
        /// <param name="wizardPage"></param>
        private static void ShowPage(IWizardPage wizardPage)
        {
        }

        #endregion Event Handlers

        /// <summary>
        /// User chooses to cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            CancelPage();
        }

        // This is mostly abstracted so MS User Setup can be done from other areas in the page
        private void CancelPage()
        {
            if (this.NavigationService != null)
            {
                if (PreNavigateDelegate != null)
                {
                    PreNavigateDelegate();
                }
                // Cancel always returns to the home page after PreNavigate has run.
                this.NavigationService.Navigate(new Uri("HomePage.xaml", UriKind.Relative));
            }
        }

        private void UpdateButtons(IWizardPage wizardPage)
        {
            if (wizardPage != null)
            {
                backButton.IsEnabled = wizardPage.EnableBackButton;
                forwardButton.IsEnabled = wizardPage.EnableForwardButton;
            }
        }

        /// <summary>
        /// Returns whether the forward button is currently enabled.
        /// </summary>
        /// <returns></returns>
        public bool ForwardEnabled()
        {
            return forwardButton.IsEnabled;
        }
    }
}
