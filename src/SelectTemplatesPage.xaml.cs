/*
 * Wizard page where the user chooses MS and quantitation template method files. Their paths are
 * kept in GlobalObjects.TemplateMSMethod and TemplateQuanMethod. The constructor hides the MS row
 * when the current instrument type is UNKNOWN and hides the quan row when includeQuan is false;
 * for each row it shows, it hooks the box's ValidPathRule to UpdatePage and validates the starting
 * text. Rule updates, browsing and the property setters all end in NotifyPropertyChanged, which
 * raises UpdateButtonsDelegate and then PropertyChanged. ForwardPage branches on whether the quan
 * row is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using System.ComponentModel;
using System.Globalization;
using ResourceClassLibrary;
using CMDB.Controls;
using System.IO;
using System.Windows.Data;
using MassSpectrometerClassLibrary;

namespace CMDB
{
    /// <summary>
    /// Interaction logic for SelectTemplatesPage.xaml
    /// </summary>
    public partial class SelectTemplatesPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged
    {
        #region IWizardPage Members

        /// <summary>
        /// Both get and set throw NotSupportedException; this page's state is held in GlobalObjects
        /// and not in wizard data.
        /// </summary>
        public WizardData.WizardData Data
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("SelectTemplates_WhereAreWe");
            }
        }
        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("SelectTemplates_Instructions");
            }
        }

        public string PageHelpTopic
        {
            get
            {
                return "Setting_up_template_files_in_Quanpedia.htm";
            }
        }

        public UIElement PageUI
        {
            get
            {
                // Detaches the content from this Page's logical tree so it can be given a
                // different parent.
                this.RemoveLogicalChild(selectTemplatesPageContent);
                return this.selectTemplatesPageContent;
            }
        }

        public bool EnableBackButton
        {
            get
            {
                return true;
            }

        }

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get
            {
                // Starts false and is set by File.Exists on the visible path boxes. Each visible
                // box whose binding carries a rule must also have that ValidPathRule's last Result
                // equal to ValidResult. With both rows hidden, the result stays false.
                bool result = false;
                if (msTemplate.Visibility == Visibility.Visible)
                {
                    result = File.Exists(MSMethod);
                }

                if (quanTemplate.Visibility == Visibility.Visible)
                {
                    result = File.Exists(QuanMethod);
                }

                if (result && msTemplate.Visibility == Visibility.Visible)
                {
                    BindingExpression be = msTemplate.GetBindingExpression(TextBox.TextProperty);
                    if (be.ParentBinding.ValidationRules.Count > 0)
                    {
                        ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                        result = rule.Result == ValidationResult.ValidResult;
                    }
                }
                if (result && quanTemplate.Visibility == Visibility.Visible)
                {
                    BindingExpression be = quanTemplate.GetBindingExpression(TextBox.TextProperty);
                    if (be.ParentBinding.ValidationRules.Count > 0)
                    {
                        ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                        result = rule.Result == ValidationResult.ValidResult;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// If the quan row is hidden, the next page is compound selection with new
        /// SelectCompoundsWizardData; otherwise it is analysis selection with new
        /// SelectAnalysisWizardData.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            //  figure out flow of control
            if (quanTemplate.Visibility != Visibility.Visible)
            {
                IWizardPage rvalue = 
                    new UsePredefinedCompounds.SelectCompoundsPage(new WizardData.SelectCompoundsWizardData());
                return rvalue;
            }

            return new UsePredefinedAnalysis.SelectAnalysisPage(new WizardData.SelectAnalysisWizardData());
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// UpdateButtonsDelegate is raised before PropertyChanged, so the Next state is recomputed
        /// on every path or validation change.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info)); 
            }
        }

        /// <summary>
        /// Backed by GlobalObjects, so the value outlives this page and fills msTemplate the next
        /// time a SelectTemplatesPage is built.
        /// </summary>
        public string MSMethod
        {
            get
            {
                return GlobalObjects.TemplateMSMethod;
            }
            set
            {
                GlobalObjects.TemplateMSMethod = value;
                NotifyPropertyChanged("MSMethod");
            }
        }

        public string QuanMethod
        {
            get
            {
                return GlobalObjects.TemplateQuanMethod;
            }
            set
            {
                GlobalObjects.TemplateQuanMethod = value;
                NotifyPropertyChanged("QuanMethod");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        /// <summary>
        /// includeQuan decides whether the quantitation template row is shown and validated.
        /// </summary>
        public SelectTemplatesPage(bool includeQuan)
        {
            InitializeComponent();

            // Text is set before the rule is hooked, so the Validate call below checks the stored
            // path.
            msTemplate.Text = GlobalObjects.TemplateMSMethod;
            
            // When the MS row is hidden, its rule is never hooked, and EnableForwardButton looks
            // only at visible boxes.
            if ((MassSpectrometerClassLibrary.MassSpectrometerBaseClass.InstrumentIdentity)MSGlobals.CurrentInstrument.InstrumentType ==
            MassSpectrometerClassLibrary.MassSpectrometerBaseClass.InstrumentIdentity.UNKNOWN)
            {
                msTemplate.Visibility = Visibility.Collapsed;
                msMethodLabel.Visibility = Visibility.Collapsed;
                msPathButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                BindingExpression be = msTemplate.GetBindingExpression(TextBox.TextProperty);
                if (be.ParentBinding.ValidationRules.Count > 0)
                {
                    // The rule gets its owning box, is told that empty is not allowed, and is set
                    // to call UpdatePage when its dependencies update.
                    ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                    rule.Owner = msTemplate;
                    rule.CanBeEmpty = false;
                    rule.DependenciesUpdater += new DependentRule.UpdateDependenciesHandler(UpdatePage);
                    // The binding validates only after an edit, so the path the box starts with
                    // is checked here, and Next waits for it.
                    rule.Validate(msTemplate.Text, CultureInfo.CurrentCulture);
                }

            }
        
            // The quan row gets the same setup, and it is hidden when includeQuan is false.
            quanTemplate.Text = GlobalObjects.TemplateQuanMethod;
            //quan method optional for followup
            if (!includeQuan)
            {
                quanTemplate.Visibility = Visibility.Collapsed;
                quanMethodLabel.Visibility = Visibility.Collapsed;
                quanPathButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                BindingExpression be = quanTemplate.GetBindingExpression(TextBox.TextProperty);
                if (be.ParentBinding.ValidationRules.Count > 0)
                { 
                    ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                    rule.Owner = quanTemplate;
                    rule.CanBeEmpty = false;
                    rule.DependenciesUpdater += new DependentRule.UpdateDependenciesHandler(UpdatePage);
                    rule.Validate(quanTemplate.Text, CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Called by the hooked rules. It notifies under the name Changed, which matches no
        /// property; the UpdateButtonsDelegate call inside NotifyPropertyChanged is what recomputes
        /// the Next state.
        /// </summary>
        private void UpdatePage(DependentRule callingRule, UIElement source)
        {
            NotifyPropertyChanged("Changed");
        }

        /// <summary>
        /// The sending button decides which template is chosen. After the GlobalObjects select
        /// call, a non-empty path is copied into the box and announced; an empty path leaves the
        /// box unchanged.
        /// </summary>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            if (sender == msPathButton)
            {
                GlobalObjects.SelectTemplateMSMethod();
                if (GlobalObjects.TemplateMSMethod.Length > 0)
                {
                    msTemplate.Text = GlobalObjects.TemplateMSMethod;
                    NotifyPropertyChanged("MSMethod");
                }
            }
            else if (sender == quanPathButton)
            {
                GlobalObjects.SelectTemplateQuanMethod();
                if (GlobalObjects.TemplateQuanMethod.Length > 0)
                {
                    quanTemplate.Text = GlobalObjects.TemplateQuanMethod;
                    NotifyPropertyChanged("QuanMethod");
                }
            }
        }

    }
}
