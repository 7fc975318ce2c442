/*
 * Defines the contract between wizard pages and the WizardPage host. IWizardPage supplies texts,
 * button states, the page content and the next page. The optional interfaces are detected by type
 * tests when the host is built, wrapped in delegates and called during navigation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WizardData;

namespace CMDB.WizardFramework
{
    /// <summary>
    /// Page handler delegates
    /// </summary>
    public delegate IWizardPage PageHandler();
    public delegate void PreNavigateHandler();
    public delegate bool CanGoForwardHandler();
    public delegate bool CanGoBackHandler();
    public delegate bool ShouldCancelHandler();

    public interface IWizardPage
    {
        WizardData.WizardData Data
        {
            get;
            set;
        }

        string PageTitle
        {
            get;
        }

        string PageInstruction
        {
            get;
        }

        string PageHelpTopic
        {
            get;
        }

        bool EnableBackButton
        {
            get;
        }

        string ForwardButtonText
        {
            get;
        }

        bool EnableForwardButton
        {
            get;
        }

        /// <summary>
        /// Called by the host only after forward checks pass; a null result leaves the host on the
        /// current page.
        /// </summary>
        IWizardPage ForwardPage();

        string CancelButtonText
        {
            get;
        }

        /// <summary>
        /// The host adds this element to its details panel once, while it is being constructed.
        /// </summary>
        UIElement PageUI
        {
            get;
        }
    }

    /// <summary>
    /// UpdateButtonsDelegate may be used to update button status
    /// </summary>
    public delegate void UpdateButtonsEventHandler(IWizardPage wizardPage);

    public interface IWizardPageUpdateButtons
    {
        event UpdateButtonsEventHandler UpdateButtonsDelegate;
    }

    public delegate void GoForwardEventHandler(IWizardPage wizardPage);

    public interface IWizardPageGoForward
    {
        event GoForwardEventHandler GoForwardDelegate;
    }

    /// <summary>
    /// When this returns false, a forward request is refused and the host consults IWizardCancel
    /// instead.
    /// </summary>
    public interface IWizardPageGoForwardProcess
    {
        bool CanGoForward();
    }

    public interface IWizardPageGoBackProcess
    {
        bool CanGoBack();
    }

    public interface IWizardPageMenu
    {
        object MenuItems
        {
            get;
        }
    }

    public interface IWizardPageShortcutKeys
    {
        CommandBindingCollection KeyBindings
        {
            get;
        }
    }

    /// <summary>
    /// Run by the host before back, forward and cancel navigation.
    /// </summary>
    public interface IWizardPreNavigate
    {
        void PreNavigate();
    }

    /// <summary>
    /// Read once when the host is built. If true, the host reuses the journal's forward entry when
    /// one exists instead of calling ForwardPage.
    /// </summary>
    public interface IWizardPageUseForwardNavigation
    {
        bool UseForwardNavigation();
    }

    /// <summary>
    /// Consulted only after forward is refused; true sends the user to the home page.
    /// </summary>
    public interface IWizardCancel
    {
        bool ShouldCancel();
    }
}
