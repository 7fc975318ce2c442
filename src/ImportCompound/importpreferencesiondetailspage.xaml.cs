/*
 * A wizard page that shows the user's ion-detail import choices and writes them back into the
 * acquisition import preferences held by the shared wizard data. When the page loads,
 * LoadImportSelections copies four preference modes onto pairs or triples of selectable items, and
 * several of those items are then collapsed. Each click handler makes its item the selected one
 * and calls SaveImportSelections, so the preferences change at once. ForwardPage saves once more
 * and passes the same wizard data to the next page, which lets later pages read what was chosen
 * here.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using WizardData;
using System.Text;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using CMDB.WizardFramework;
using ImporterClassLibrary.Preferences;
using ImporterClassLibrary;
using CMDB.ImportCompound;

namespace CMDB.ImportCompound
{
  /// <summary>
  /// Interaction logic for importpreferencesiondetailspage.xaml
  /// </summary>
  public partial class ImportPreferencesIonDetailsPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess
  {
    // data
    WizardData.WizardData data;

    #region IWizardPage
    /// <summary>
    /// Returns true unconditionally, so this page never blocks moving forward.
    /// </summary>
    public bool CanGoForward()
    {
      return true;
    }

    /// <summary>
    /// The wizard data is kept for ImportPrefsMgr and is passed unchanged to the next page in
    /// ForwardPage.
    /// </summary>
    public ImportPreferencesIonDetailsPage( WizardData.WizardData wizardData )
    {
      Data = wizardData;
      InitializeComponent();
    }

    /// <summary>
    /// Selections are loaded before the items are hidden. Collapsed items keep the state loaded
    /// here, and SaveImportSelections still reads them, so their preferences are written back
    /// unchanged unless code elsewhere selects them.
    /// </summary>
    protected void OnLoaded( object sender, System.Windows.RoutedEventArgs args )
    {
      LoadImportSelections();

      // Every new-item choice for new and existing compounds, including the DIM pair, plus two
      // titles, is hidden. Only the MIM existing-item triple stays visible.
      addNewIonDetailsForNewCompounds.Visibility = Visibility.Collapsed;
      ignoreNewIonDetailsForNewCompounds.Visibility = Visibility.Collapsed;
      newIonDetailsForExistingCompoundsTitle1.Visibility = Visibility.Collapsed;
      newIonDetailsForExistingCompoundsTitle2.Visibility = Visibility.Collapsed;
      addNewIonDetailsForExistingCompounds.Visibility = Visibility.Collapsed;
      ignoreNewIonDetailsForExistingCompounds.Visibility = Visibility.Collapsed;
      addNewIonDetailsForExistingCompoundsDIM.Visibility = Visibility.Collapsed;
      ignoreNewIonDetailsForExistingCompoundsDIM.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Turns each stored preference mode into the IsSelected flags of its item group. An enum value
    /// with no matching case leaves that group as the markup set it.
    /// </summary>
    void LoadImportSelections()
    {
      // Sets one item selected and its partner cleared, so SaveImportSelections can later recover
      // exactly one mode from the pair.
      switch (ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForNewCompound)
      {
        case ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM:

          addNewIonDetailsForNewCompounds.IsSelected = false;
          ignoreNewIonDetailsForNewCompounds.IsSelected = true;

          break;

        case ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM:

          addNewIonDetailsForNewCompounds.IsSelected = true;
          ignoreNewIonDetailsForNewCompounds.IsSelected = false;

          break;
      }

      // A compound-level ignore mode overrides the acquisition preference read just above: the add
      // item is disabled and ignore is forced. This only changes the on-screen selection; the
      // preference itself changes on the next save. For example, compound mode IGNORE_NEW_ITEM
      // with acquisition mode ADD_NEW_ITEM shows ignore, and the next save stores IGNORE_NEW_ITEM.
      if (ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode == ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM)
      {
        addNewIonDetailsForNewCompounds.IsEnabled = false;
        addNewIonDetailsForNewCompounds.IsSelected = false;
        ignoreNewIonDetailsForNewCompounds.IsSelected = true;
      }
      else
      {
        addNewIonDetailsForNewCompounds.IsEnabled = true;
      }

      switch (ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompound)
      {
        case ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM:

          addNewIonDetailsForExistingCompounds.IsSelected = false;
          ignoreNewIonDetailsForExistingCompounds.IsSelected = true;

          break;

        case ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM:

          addNewIonDetailsForExistingCompounds.IsSelected = true;
          ignoreNewIonDetailsForExistingCompounds.IsSelected = false;

          break;
      }

      // This DIM mode is stored apart from the plain existing-compound mode above, although both
      // use the same enum.
      switch (ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM)
      {
        case ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM:

          addNewIonDetailsForExistingCompoundsDIM.IsSelected = false;
          ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected = true;

          break;

        case ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM:

          addNewIonDetailsForExistingCompoundsDIM.IsSelected = true;
          ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected = false;

          break;
      }

      // Three-way group: exactly one of ignore, overwrite or update is selected for each of the
      // three known modes.
      switch (ImportPrefsMgr.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM)
      {
        case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IGNORE_EXISTING_ITEM:

          ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;
          overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
          updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;

          break;

        case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.OVERWRITE_EXISTING_ITEM:

          ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
          overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;
          updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;

          break;

        case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.UPDATE_EXISTING_ITEM:

          ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
          overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
          updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;

          break;
      }
    }

    /// <summary>
    /// The inverse of LoadImportSelections. In each group the items are tested in a fixed order and
    /// the first selected one decides the mode. If no item in a group is selected, that preference
    /// keeps its previous value.
    /// </summary>
    void SaveImportSelections()
    {
      // new iondetails for new compound selections

      if (ignoreNewIonDetailsForNewCompounds.IsSelected)
      {
        // Ignore is tested first, so if both items of a pair were ever selected, IGNORE_NEW_ITEM
        // is stored.
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForNewCompound = ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM;
      }
      else if (addNewIonDetailsForNewCompounds.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForNewCompound = ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM;
      }

      if (ignoreNewIonDetailsForExistingCompounds.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompound = ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM;
      }
      else if (addNewIonDetailsForExistingCompounds.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompound = ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM;
      }

      if (ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM = ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM;
      }
      else if (addNewIonDetailsForExistingCompoundsDIM.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM = ImportPreferences.IMPORT_MODE_NEW_ITEM.ADD_NEW_ITEM;
      }

      // Same precedence idea for three items: ignore, then overwrite, then update.
      if (ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IGNORE_EXISTING_ITEM;
      }
      else if (overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.OVERWRITE_EXISTING_ITEM;
      }
      else if (updateExistingIonDetailsForExistingCompoundsMIM.IsSelected)
      {
        ImportPrefsMgr.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.UPDATE_EXISTING_ITEM;
      }
    }

    /// <summary>
    /// The wizard data shared with the other pages; ImportPrefsMgr reads the preference manager
    /// from it.
    /// </summary>
    public WizardData.WizardData Data
    {
      get { return data; }
      set { data = value; }
    }

    public string PageTitle
    {
      // The title and instruction text come from string resources by key, so changing the wording
      // needs no code change.
      get { return ResourceClassLibrary.ResourceMgr.GetString( "StringPage77_WhereAreWe" ); }
    }

    public string PageInstruction
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString( "StringPage77_Instructions" ); }
    }

    public string PageHelpTopic
    {
      // The help topic is a fixed file name and is not localized.
      get { return "Choosing_ion_import_options.htm"; }
    }

    /// <summary>
    /// Gets a value to indicate whether the Back button should be enabled.
    /// </summary>
    public bool EnableBackButton
    {
      get { return true; }
    }

    /// <summary>
    /// Gets the text to display on the Forward button.
    /// </summary>
    public string ForwardButtonText
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_NextText" ); }
    }

    /// <summary>
    /// Gets a value to indicate whether the Forward button should be enabled.
    /// </summary>
    public bool EnableForwardButton
    {
      get { return true; }
    }

    /// <summary>
    /// Gets the forward page.
    /// </summary>
    public IWizardPage ForwardPage()
    {
      // Saving here as well as in the click handlers means the preferences match the current
      // selections even if no item was clicked on this page.
      SaveImportSelections();

      // A new next page is built on each call, and it is given the same data object rather than a
      // copy.
      ConeVoltageConversionStylePage newPage = new ConeVoltageConversionStylePage( data );

      return newPage;
    }

    /// <summary>
    /// Gets the text to display on the cancel button.
    /// </summary>
    public string CancelButtonText
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_CancelText" ); }
    }

    /// <summary>
    /// Gets the user interface element associated with this page.
    /// </summary>
    public UIElement PageUI
    {
      get
      {
        // The named element is detached from this page's logical tree on each get before it is
        // returned, so the caller can place it in its own tree.
        this.RemoveLogicalChild( importPreferencesIonDetailsPage );
        return importPreferencesIonDetailsPage;
      }
    }
    #endregion IWizardPage

    #region declarations
    public ImportPreferencesManager ImportPrefsMgr
    {
      // The 'as' cast yields null when Data is not an ImportWizardData, and the member access then
      // throws a NullReferenceException. Data must therefore be an ImportWizardData before any
      // load or save runs.
      get { return ( Data as ImportWizardData ).ImportPrefsMgr; }
    }

    #endregion declarations

    #region IWizardPageUpdateButtons events
    /// <summary>
    /// Notifies the specified page to update its buttons.
    /// </summary>
    public event UpdateButtonsEventHandler UpdateButtonsDelegate;
    #endregion IWizardPageUpdateButtons events

    #region INotifyPropertyChanged events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region event handlers
    /// <summary>
    /// Asks the wizard to refresh its buttons first, then raises PropertyChanged with the given
    /// name. Each event is skipped when it has no subscribers.
    /// </summary>
    private void NotifyPropertyChanged( String info )
    {
      if ( UpdateButtonsDelegate != null )
        UpdateButtonsDelegate( this );

      if ( PropertyChanged != null )
      {
        PropertyChanged( this, new PropertyChangedEventArgs( info ) );
      }
    }

    /// <summary>
    /// The pattern shared by all click handlers. If the clicked item already reports selected, its
    /// partners are cleared. In every case the clicked item ends selected, and the preferences are
    /// saved straight away.
    /// </summary>
    private void ClickAddNewIonDetailsForNewCompounds( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( addNewIonDetailsForNewCompounds.IsSelected )
      {
        ignoreNewIonDetailsForNewCompounds.IsSelected = false;
      }

      // This assignment runs whatever the branch above did, so a click never leaves the clicked
      // item cleared.
      addNewIonDetailsForNewCompounds.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickIgnoreNewIonDetailsForNewCompounds( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( ignoreNewIonDetailsForNewCompounds.IsSelected )
      {
        addNewIonDetailsForNewCompounds.IsSelected = false;
      }

      ignoreNewIonDetailsForNewCompounds.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickAddNewIonDetailsForExistingCompounds( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( addNewIonDetailsForExistingCompounds.IsSelected )
      {
        ignoreNewIonDetailsForExistingCompounds.IsSelected = false;
      }

      addNewIonDetailsForExistingCompounds.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickIgnoreNewIonDetailsForExistingCompounds( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( ignoreNewIonDetailsForExistingCompounds.IsSelected )
      {
        addNewIonDetailsForExistingCompounds.IsSelected = false;
      }

      ignoreNewIonDetailsForExistingCompounds.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickAddNewIonDetailsForExistingCompoundsDIM( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( addNewIonDetailsForExistingCompoundsDIM.IsSelected )
      {
        ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected = false;
      }

      addNewIonDetailsForExistingCompoundsDIM.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickIgnoreNewIonDetailsForExistingCompoundsDIM( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected )
      {
        addNewIonDetailsForExistingCompoundsDIM.IsSelected = false;
      }

      ignoreNewIonDetailsForExistingCompoundsDIM.IsSelected = true;

      SaveImportSelections();
    }

    /// <summary>
    /// For the three-item MIM group, the other two items are cleared together so that at most one
    /// of the three stays selected when the branch runs.
    /// </summary>
    private void ClickOverwriteExistingIonDetailsForExistingCompoundsMIM( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected )
      {
        updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
        ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
      }

      overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;

      SaveImportSelections();
    }

    private void ClickUpdateExistingIonDetailsForExistingCompoundsMIM( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( updateExistingIonDetailsForExistingCompoundsMIM.IsSelected )
      {
        overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
        ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
      }

      updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;

      SaveImportSelections();
    }

    /// <summary>
    /// If the ignore item was not yet selected, overwrite or update may still be selected after
    /// this handler. In that case SaveImportSelections stores IGNORE_EXISTING_ITEM, because it
    /// tests ignore first.
    /// </summary>
    private void ClickIgnoreExistingIonDetailsForExistingCompoundsMIM( object sender, System.Windows.RoutedEventArgs args )
    {
      if ( ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected )
      {
        overwriteExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
        updateExistingIonDetailsForExistingCompoundsMIM.IsSelected = false;
      }

      ignoreExistingIonDetailsForExistingCompoundsMIM.IsSelected = true;

      SaveImportSelections();
    }
    #endregion event handlers
  }
}
