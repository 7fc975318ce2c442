/*
 * Shows a small window where the user edits a threshold value and confirms it with OK or leaves
 * with Cancel. The constructor writes the starting value into the text box. If the first
 * validation rule on the box's Text binding is a MinMaxRule, the constructor also subscribes
 * UpdateDialog to that rule, so each validation result turns the OK button on or off. Result
 * starts as cancel and only the OK handler changes it. The caller should read Result after the
 * window has closed.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using ResourceClassLibrary;
using WizardData;

namespace CMDB.UpdateRT
{
    /// <summary>
    /// Interaction logic for ThresholdDialog.xaml
    /// </summary>
    public partial class ThresholdDialog : Window
    {
        #region Enums

        public enum ThresholdDialogResult
        {
            /// <summary>
            /// the user clicked OK
            /// </summary>
            TDR_OK = 0,

            /// <summary>
            /// the user hit cancle 
            /// </summary>
            TDR_CANCEL = 1
        }
        #endregion

        #region Fields


        private float thresholdVal;


        /// <summary>
        /// Starts as cancel so that any way of closing other than the OK button, including the
        /// window's own close box, reports TDR_CANCEL.
        /// </summary>
        private ThresholdDialogResult res = ThresholdDialogResult.TDR_CANCEL;
        #endregion

        #region Properties

        /// <summary>
        /// The user may change the threshold value in the text box.
        /// Here's the container to hold the value
        /// </summary>
        public float ThresholdVal
        {
            get
            {
                return thresholdVal;
            }
            set
            {
                thresholdVal = value;
            }
        }

        public ThresholdDialogResult Result
        {
            get
            {
                return res;
            }
        }
        #endregion

        #region Constructor

        public ThresholdDialog(float thresh)
        {
            InitializeComponent();
            // The text uses the RTFormat format string of CompoundRTContext, so the value displays
            // the same way as the retention times elsewhere in the wizard.
            threshold.Text = thresh.ToString(WizardData.UpdateRTWizard.CompoundRTContext.RTFormat);

            BindingExpression binding;
            binding = threshold.GetBindingExpression(TextBox.TextProperty);
            // If there is no binding or it has no rules, no handler is attached and the OK button
            // keeps whatever enabled state the XAML gives it.
            if (binding != null && binding.ParentBinding.ValidationRules.Count > 0)
            {
                CMDB.Controls.MinMaxRule rule;
                // Only the first rule is checked; if it is not a MinMaxRule, the `as` cast gives
                // null and nothing is hooked up.
                rule = binding.ParentBinding.ValidationRules[0] as CMDB.Controls.MinMaxRule;
                if (rule != null)
                {

                    // setup the query update rule
                    rule.DependenciesUpdater += new Controls.DependentRule.UpdateDependenciesHandler(UpdateDialog);
                    rule.TooltipMessage = ResourceMgr.GetString("AdjustRT_NonNegativeRT");
                }
            }
        }

        /// <summary>
        /// Raised through the rule's DependenciesUpdater event; OK is enabled only while the rule's
        /// latest result is valid, so an invalid entry cannot be confirmed with OK.
        /// </summary>
        void UpdateDialog(CMDB.Controls.DependentRule callingRule, UIElement source)
        {
            button1.IsEnabled = (callingRule.Result == ValidationResult.ValidResult);
        }
        #endregion

        #region Event Handlers
        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        private void ButtonClickOk(object sender, RoutedEventArgs e)
        {
            // Set before Close so the caller sees TDR_OK once the window has closed.
            res = ThresholdDialogResult.TDR_OK;
            this.Close();
        }
        private void ButtonClickCancel(object sender, RoutedEventArgs e)
        {
            // Leaves res at its default of TDR_CANCEL.
            this.Close();
        }

        #endregion


    }
}
