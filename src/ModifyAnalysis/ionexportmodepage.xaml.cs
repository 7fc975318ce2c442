/*
 * A wizard page in the analysis-modification flow lets the user pick the ion export mode for the
 * analyses being changed. On load it works out a starting mode, first from the analysis with a
 * positive AnalysisID and then, for a user choice, from the selected rows when they all share one
 * mode. On the first load only, that mode becomes both the current and the original mode. The
 * option click handlers write the choice straight into the shared ModifyAnalysisWizardData, and
 * ForwardPage compares it with the original to set the changed flag before passing the same data
 * to NameAnalysisPage. The constructor, OnLoaded and both mode properties cast Data with as, so
 * any other wizard data type leads to a NullReferenceException.
 */
using System.Windows;
using System.Windows.Controls;
using WizardData;
using CompoundDatabaseClassLibrary;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using CMDB.Controls;
using MassSpectrometerClassLibrary.MSDefinitions;

namespace CMDB.ModifyAnalysis
{
	/// <summary>
	/// Interaction logic for IonExportModePage.xaml
	/// </summary>
	public partial class IonExportModePage : Page, IWizardPage, IWizardPageGoForward
    {
        /// <summary>
        /// Guards the first-load defaults, so a later Loaded, such as after coming back from the
        /// next page, keeps the user's earlier choice instead of resetting it.
        /// </summary>
        private bool initialised = false;
        private WizardData.WizardData data; 
        private GoForwardEventHandler goForward;
        /// <summary>
        /// Baseline for the change check in ForwardPage. The constructor takes it from the wizard
        /// data, and the first load replaces it only when a shared or all-analyses mode is applied.
        /// </summary>
        private IonExportMode originalAnalysisIonExportMode;

        #region IWizardPage
        public WizardData.WizardData Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("IonExportModePage_WhereAreWe");
            }
        }

        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("IonExportModePage_Instructions");
            }
        }

        public string PageHelpTopic
        {
            get 
            {
                return "Creating_and_editing_an_analysis.htm"; 
            }
        }

        public System.Windows.UIElement PageUI
        {
            get 
            {
                // Detaches the named root element from this page's logical tree so the wizard host
                // can make it a child of its own container, since a WPF element can have only one
                // logical parent.
                RemoveLogicalChild(ionExportModePage);
                return ionExportModePage; 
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
            get 
            { 
                return ResourceMgr.GetString("StringCMDBPage_NextText"); 
            }
        }

        public bool EnableForwardButton
        {
            get 
            { 
                return true; 
            }
        }

        /// <summary>
        /// AnalysisIonExportModeChanged is set again at each Next, so switching back to the
        /// original mode after an earlier Next clears it.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            // Example: with MainIon as the original, picking AllIons sets the flag to true, and
            // picking MainIon again before Next sets it back to false.
            AnalysisIonExportModeChanged = originalAnalysisIonExportMode != AnalysisIonExportMode;

            return new NameAnalysisPage(Data);
        }

        public string CancelButtonText
        {
            get
            { 
                return ResourceMgr.GetString("StringCMDBPage_CancelText"); 
            }
        }

		public event GoForwardEventHandler GoForwardDelegate
		{
			add 
            {
				goForward += value; 
			}

			remove 
            {
				goForward -= value; 
			}
		}
        #endregion

        #region Constructor/Destructor
        public IonExportModePage(WizardData.WizardData wizardData)
		{
            Data = wizardData;
            // This is read before any Loaded, so it stays the baseline whenever OnLoaded finds no
            // shared mode to apply.
            originalAnalysisIonExportMode = (Data as ModifyAnalysisWizardData).AnalysisIonExportMode;
			InitializeComponent();
		}
        #endregion

        #region Event Handlers
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            ModifyAnalysisWizardData info = Data as ModifyAnalysisWizardData;

            bool hasSameIonExportMode = false;
            // AllIons is the fallback when there is no positive ID or no row for it. Under
            // AllAnalyses this fallback is then applied on the first load.
            IonExportMode tempIonExportMode = IonExportMode.AllIons;
            // The lookup may still return null, which leaves the fallback in place.
            if (info.AnalysisID > 0)
            {
                AnalysesDataRow analysisRow = GlobalDatabase.Analyses[info.AnalysisID];
                if (analysisRow != null)
                {
                    tempIonExportMode = analysisRow.IonExportMode;
                }
            }

            // When the selection is empty or the type is not UserChoice, hasSameIonExportMode
            // stays false. A shared selection mode overrides the mode found by ID.
            if (info.ModificationType == ModifyAnalysisWizardData.ModifyType.UserChoice && info.SelectedAnalysesDS.Dic.Values.Count > 0)
            {
                foreach (AnalysesDataRow row in info.SelectedAnalysesDS.Dic.Values)
                {
                    // The first row gives the mode and each later row must match it. Example: rows
                    // MainIon, MainIon give MainIon as shared; rows AllIons, MainIon or MainIon,
                    // MainIonPlusFirst stop with no shared mode.
                    if (!hasSameIonExportMode)
                    {
                        tempIonExportMode = row.IonExportMode;
                        hasSameIonExportMode = true;
                    }
                    else if (tempIonExportMode != row.IonExportMode)
                    {
                        hasSameIonExportMode = false;
                        break;
                    }
                }
            }

            if (!initialised)
            {
                // With mixed modes under UserChoice, the wizard data keeps whatever mode it
                // already held. AllAnalyses applies tempIonExportMode without any shared-mode
                // check.
                if (hasSameIonExportMode || info.ModificationType == ModifyAnalysisWizardData.ModifyType.AllAnalyses)
                {
                    AnalysisIonExportMode = tempIonExportMode;
                    originalAnalysisIonExportMode = tempIonExportMode;
                }
            }
            // Runs on every load, so the options always reflect the mode currently held in the
            // wizard data.
            LoadOptionsSelections();
            useMainIonPlusRatios.Visibility = Visibility.Collapsed;     // this option is to be hidden
            
            initialised = true;
        }
        
        protected void OnUnloaded(object sender, RoutedEventArgs args)
        {
            
        }
        #endregion


        #region Methods
        private void LoadOptionsSelections()
        {
            // Clearing first leaves at most one option selected, and a mode outside the four cases
            // leaves none selected.
            ResetAllButtonsStates();

            switch (AnalysisIonExportMode)
            {
                case IonExportMode.AllIons:
                    useAllIons.IsSelected = true;
                    break;
                case IonExportMode.MainIon:
                    useMainIonOnly.IsSelected = true;
                    break;
                case IonExportMode.MainIonPlusFirst:
                    useMainIonPlusFirst.IsSelected = true;
                    break;
                case IonExportMode.MainIonPlusRatios:
                    useMainIonPlusRatios.IsSelected = true;
                    break;
                default:
                    break;
            }
        }
        #endregion


        #region Properties
        /// <summary>
        /// Reads and writes go straight to the shared wizard data, so later pages see the choice
        /// with no separate save step.
        /// </summary>
        public IonExportMode AnalysisIonExportMode
        {
            get
            {
                return (data as ModifyAnalysisWizardData).AnalysisIonExportMode;
            }
            set
            {
                (data as ModifyAnalysisWizardData).AnalysisIonExportMode = value;
            }
        }

        /// <summary>
        /// Set only by ForwardPage, so it reflects the mode as it stood at the most recent Next.
        /// </summary>
        public bool AnalysisIonExportModeChanged
        {
            get
            {
                return (data as ModifyAnalysisWizardData).AnalysisIonExportModeChanged;
            }
            set
            {
                (data as ModifyAnalysisWizardData).AnalysisIonExportModeChanged = value;
            }
        }
        #endregion

        #region Button Event Handlers
        /// <summary>
        /// Each click handler follows the same order: clear all options, select the clicked one,
        /// then store its mode in the wizard data.
        /// </summary>
        private void ClickUseUseAllIons(object sender, RoutedEventArgs args)
        {
            ResetAllButtonsStates();
            useAllIons.IsSelected = true;
            AnalysisIonExportMode = IonExportMode.AllIons;
        }

        private void ClickUseMainIon(object sender, RoutedEventArgs args)
        {
            ResetAllButtonsStates();
            useMainIonOnly.IsSelected = true;
            AnalysisIonExportMode = IonExportMode.MainIon;
        }

        private void ClickUseMainIonPlusFirst(object sender, RoutedEventArgs args)
        {
            ResetAllButtonsStates();
            useMainIonPlusFirst.IsSelected = true;
            AnalysisIonExportMode = IonExportMode.MainIonPlusFirst;
        }

        private void ClickUseMainIonPlusRatios(object sender, RoutedEventArgs args)
        {
            ResetAllButtonsStates();
            useMainIonPlusRatios.IsSelected = true;
            AnalysisIonExportMode = IonExportMode.MainIonPlusRatios;
        }

        /// <summary>
        /// Shared by LoadOptionsSelections and every click handler, so each option must be cleared
        /// here to keep the selection exclusive.
        /// </summary>
        private void ResetAllButtonsStates()
        {
            useAllIons.IsSelected = false;
            useMainIonOnly.IsSelected = false;
            useMainIonPlusFirst.IsSelected = false;
            useMainIonPlusRatios.IsSelected = false;
        }
        #endregion
    }
}
