/*
 * Each test writes its input to a temporary file and builds the wizard data a page would. It
 * copies that data's preferences into the shared ImportPreferencesManager.Instance and imports
 * through ImportWizardProcessor. It then reopens the saved database and checks its rows. A test
 * that changes a preference sets it on Instance after that copy, so the change holds for its later
 * imports, and the constructor resets Instance before the next test. The cases cover CSV lists in
 * several modes, a folder of method files, a spectral library, the keep, update and overwrite
 * preferences, and cone voltage conversion.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CMDB.ImportCompound;
using CMDB.ImportCompound.MultipleFileImporters;
using CompoundDatabaseClassLibrary;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary;
using ImporterClassLibrary.Preferences;
using WizardData;
using Xunit;

namespace CMDB.Tests
{
    /// <summary>
    /// The import wizard's jobs, run through ImportFileWizardData and ImportWizardProcessor as
    /// ConeVoltageConversionStylePage runs them, with the preferences the pages copy into
    /// ImportPreferencesManager.Instance. A failed import reports through SummaryBuilder, whose
    /// colours are WPF's, so it cannot run here.
    /// </summary>
    public class ImportCompoundTests
    {
        /// <summary>
        /// Column order of a list file. Tests that describe a column append Chemistry, Particle,
        /// Length and Diameter after RT. Lines may also stop early, leaving the later fields out.
        /// </summary>
        private const string Header = "Name,Formula,CAS,IonMode,ParentMass,ProductMass,ConeVoltage,CollisionEnergy,RT";

        /// <summary>
        /// Each test starts from the preferences' defaults.
        /// </summary>
        public ImportCompoundTests()
        {
            // xUnit builds a new instance of the class for each test. This reset therefore runs
            // before every test, and no preference set by one test reaches another.
            ImportPreferencesManager.Instance.CopyFrom(new ImportPreferencesManager());
        }

        /// <summary>
        /// Writes the lines as a .csv under a random name and builds wizard data for it, but
        /// imports nothing; Import does that.
        /// </summary>
        private static ImportFileWizardData Run(CompoundAndIonImporter.IMPORT_MODE mode, bool importIonDetails, params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "CMDB.Tests", Path.GetRandomFileName() + ".csv");
            File.WriteAllLines(file, lines);
            ImportFileWizardData data = new ImportFileWizardData(importIonDetails) { ImportFileName = file, ImportMode = mode };
            // Copies the data's own preferences into the shared instance. Tests that change a
            // preference do it after this call, since the copy would replace the change.
            ImportPreferencesManager.Instance.CopyFrom(data.ImportPrefsMgr);
            return data;
        }

        /// <summary>
        /// Each file gets a random folder of its own, so the file keeps exactly the name given. The
        /// folder-import test relies on that name matching the mode's filter.
        /// </summary>
        private static string Write(string name, params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "CMDB.Tests", Path.GetRandomFileName(), name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>
        /// Works for any kind of wizard data. The result is read as soon as StartProcess returns.
        /// </summary>
        private static bool Import(ImportWizardData data)
        {
            ImportWizardProcessor processor = new ImportWizardProcessor(data);
            processor.StartProcess();
            return processor.ImportSuccessful;
        }

        /// <summary>
        /// Reopens the saved file on every call, so the rows show what all imports so far have
        /// written. The values are cast to the row type the caller names.
        /// </summary>
        private static List<T> Rows<T>(Dataset dataset)
        {
            return TestDatabase.Filled(dataset, TestDatabase.Saved()).Dic.Values.Cast<T>().ToList();
        }

        [Fact]
        public void ImportingCompoundsWithIonDetailsAddsTheirTransitions()
        {
            TestDatabase.Create();
            // The second line differs from the first only by case and a trailing space, and the
            // third has a comma inside quotes. The asserts expect the second line to join Caffeine
            // and the third to keep its comma in the name. RT is empty on every line.
            ImportFileWizardData data = Run(CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_SINGLE_INLET, true, Header,
                "Caffeine,C8H10N4O2,58-08-2,ES+,195.1,138.1,30,20,",
                "caffeine ,,,ES+,195.1,110.1,30,25,",
                "\"Atrazine, technical\",C8H14ClN5,,ES+,216.1,174.1,35,18,");

            Assert.True(Import(data));

            List<CompoundDataRow> compounds = Rows<CompoundDataRow>(new CompoundDataset());
            Assert.Equal(new[] { "Caffeine", "Atrazine, technical" }, compounds.Select(c => c.Name));
            List<IonDetailsDataRow> ions = Rows<IonDetailsDataRow>(new IonDetailsDataSet());
            Assert.Equal(2, ions.Count);
            // Caffeine's two transitions share one ion, which is why there are two ions for three
            // transition rows. Its second transition sits in AcquisitionDetails2.
            Assert.All(ions, ion => Assert.Equal((int)CompoundDatabase.TransMode.QUALIFIER_ION, ion.Type));
            Assert.True(ions[0].AcquisitionDetails2 > 0);
            Assert.Equal(new[] { 138.1f, 110.1f, 174.1f }, Rows<MRMAcquisitionDetailsDataRow>(new MRMAcquisitionDetailsDataSet()).Select(t => t.ProductMass));
            // The summary counts the 2 compounds added, not the 3 lines read.
            Assert.Contains("Compounds: 2 added", data.Summary);
        }

        [Fact]
        public void ImportingCompoundsOnlyAddsNoIonDetails()
        {
            TestDatabase.Create();
            // The ion fields are filled but, in COMPOUNDS mode with importIonDetails false, only
            // the compound is expected to be written.
            Assert.True(Import(Run(CompoundAndIonImporter.IMPORT_MODE.COMPOUNDS, false, Header, "Caffeine,C8H10N4O2,,ES+,195.1,138.1,30,20,")));

            Assert.Single(Rows<CompoundDataRow>(new CompoundDataset()));
            Assert.Empty(Rows<IonDetailsDataRow>(new IonDetailsDataSet()));
        }

        [Fact]
        public void CreatingAnAnalysisFromAListKeepsTheRetentionTimesOnAColumnOfItsOwn()
        {
            TestDatabase.Create();
            // The four fields after RT describe the analysis's column. The list also becomes an
            // analysis named after its file.
            ImportFileWizardData data = Run(CompoundAndIonImporter.IMPORT_MODE.SIR_LC, true, Header + ",Chemistry,Particle,Length,Diameter", "Caffeine,,,ES+,195.1,,30,,2.5,C18,1.7,50,2.1");

            Assert.True(Import(data));
            // A second list for the same compound has RT 2.6, chemistry "c18" in lower case and
            // length 100. It gives a second method and column; the asserts that follow pick out
            // the first list's rows.
            Assert.True(Import(Run(CompoundAndIonImporter.IMPORT_MODE.SIR_LC, true, Header + ",Chemistry,Particle,Length,Diameter", "Caffeine,,,ES+,195.1,,30,,2.6,c18,1.7,100,2.1")));

            AnalysesDataRow analysis = Rows<AnalysesDataRow>(new AnalysesDataset()).First();
            Assert.Equal(Path.GetFileNameWithoutExtension(data.ImportFileName), analysis.Name);
            QuantitationDetailsDataRow quantitation = Rows<QuantitationDetailsDataRow>(new QuantitationDetailsDataSet()).First();
            Assert.Equal(analysis.MethodID, quantitation.QuantitationDetails_MethodID);
            // 2.5 is the first list's RT, stored on the quantitation row for its analysis's
            // method.
            Assert.Equal(2.5f, quantitation.QuantitationDetails_RT);
            Assert.Equal(quantitation.QuantitationDetails_IonDetailsID, Rows<CompoundsInAnalysesDataRow>(new CompoundsInAnalysesDataSet(analysis.AnalysisID)).Single().IonDetailsID);
            // Both lists name the same ion, so one SIR row is expected, not two.
            Assert.Equal(195.1f, Rows<SIRAcquisitionDetailsDataRow>(new SIRAcquisitionDetailsDataSet()).Single().Mass);

            List<MethodsDataRow> methods = Rows<MethodsDataRow>(new MethodsDataset());
            // Guid.Parse throws on text that is not a GUID, which fails Assert.All.
            Assert.All(methods, method => System.Guid.Parse(method.GUID));
            Assert.NotEqual(methods[0].GUID, methods[1].GUID);
            List<CompositeColumnDataRow> columns = Rows<CompositeColumnDataRow>(new CompositeColumnDataset(true));
            CompositeColumnDataRow column = columns.Single(c => c.ColumnID == methods[0].ColumnID);
            Assert.Equal(new[] { "C18", "1.7", "50", "2.1" }, new[] { column.Chemistry, column.Particle, column.Length, column.Diameter });
            // "c18" is expected to match the stored "C18", so both columns share one chemistry row
            // while differing in length.
            Assert.Equal(column.ChemistryID, columns[1].ChemistryID);
            Assert.Single(Rows<ColumnBaseDataRow>(new ColumnChemistryDataset()));
        }

        [Fact]
        public void AListWithoutItsColumnMakesNoAnalysisAndWritesNothing()
        {
            TestDatabase.Create();
            // The importer is built directly rather than through the processor, so its Errors list
            // can be read after the failed import.
            CompoundAndIonImporter importer = new CompoundAndIonImporter(GlobalDatabase.DB, CompoundAndIonImporter.IMPORT_MODE.SIR_LC, ImportPreferencesManager.Instance, null, null);

            Assert.False(importer.Import(Write("list.csv", Header + ",Chemistry,Particle,Length", "Caffeine,,,ES+,195.1,,30,,2.5,C18,1.7,50"), true));

            // The whole list is refused over the missing Diameter column. No compound is written,
            // even though the line is otherwise complete.
            Assert.Equal("No line gives the Diameter of the analysis's column.", importer.Errors.Single());
            Assert.Empty(Rows<CompoundDataRow>(new CompoundDataset()));
        }

        [Fact]
        public void ExistingCompoundsAreKeptOverwrittenOrUpdatedAsThePreferenceSays()
        {
            TestDatabase.Create();
            Assert.True(Import(Run(CompoundAndIonImporter.IMPORT_MODE.COMPOUNDS, false, Header, "Caffeine,C8H10N4O2,58-08-2")));
            // The second list names the stored compound in capitals with a new formula and no CAS,
            // and adds Atrazine, which is new.
            ImportFileWizardData data = Run(CompoundAndIonImporter.IMPORT_MODE.COMPOUNDS, false, Header, "CAFFEINE,C8H10N4O3", "Atrazine");
            // With new items ignored, Atrazine is never added. Existing items use the default
            // mode, which the asserts show keeps Caffeine unchanged.
            ImportPreferencesManager.Instance.CompoundImportPrefs.NewItemImportMode = ImportPreferences.IMPORT_MODE_NEW_ITEM.IGNORE_NEW_ITEM;

            Assert.True(Import(data));
            Assert.Equal("C8H10N4O2", Rows<CompoundDataRow>(new CompoundDataset()).Single().Formula);
            Assert.Contains("1 kept, 1 ignored", data.Summary);

            // The same file is imported again each time, under whatever mode is now set on
            // Instance; Atrazine stays ignored throughout.
            ImportPreferencesManager.Instance.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.UPDATE_EXISTING_ITEM;
            Assert.True(Import(data));
            CompoundDataRow compound = Rows<CompoundDataRow>(new CompoundDataset()).Single();
            // Update takes the new formula but keeps the stored name and the CAS that the line
            // leaves empty.
            Assert.Equal(new[] { "Caffeine", "C8H10N4O3", "58-08-2" }, new[] { compound.Name, compound.Formula, compound.CAS });

            ImportPreferencesManager.Instance.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.OVERWRITE_EXISTING_ITEM;
            Assert.True(Import(data));
            // Overwrite replaces the whole row, so the CAS the line leaves empty becomes "".
            Assert.Equal("", Rows<CompoundDataRow>(new CompoundDataset()).Single().CAS);
        }

        [Fact]
        public void ImportingAFolderOfOptimisedMSMethodsAddsTheFilesOfTheModesKind()
        {
            TestDatabase.Create();
            // One compound over two functions that share parent mass 195.1 and CV 30, with product
            // masses 138.1 and 110.1.
            string file = Write("Caffeine_MRM.exp", "Template=1", "Function=1;Compound=Caffeine;IonMode=ES+;ParentMass=195.1;ProductMass=138.1;CV=30;CE=20",
                "Function=2;Compound=Caffeine;IonMode=ES+;ParentMass=195.1;ProductMass=110.1;CV=30;CE=25;RT=2.5");
            ImportQuanOptimiseDirectoryWizardData data = new ImportQuanOptimiseDirectoryWizardData(true, QuanOptimiseMultipleMSMethodsImporter.GetFileFilter(CompoundDatabase.TransMode.TM_MRM));
            // The MRM filter accepts this "_MRM" name and rejects an "_SIR" one.
            Assert.True(data.FileFilter.IsMatch(Path.GetFileName(file)));
            Assert.False(data.FileFilter.IsMatch("Caffeine_SIR.exp"));
            data.FileNames.Add(file);

            Assert.True(Import(data));

            Assert.Equal("Caffeine", Rows<CompoundDataRow>(new CompoundDataset()).Single().Name);
            Assert.Equal((int)CompoundDatabase.TransMode.QUALIFIER_ION, Rows<IonDetailsDataRow>(new IonDetailsDataSet()).Single().Type);
            Assert.Equal(new[] { 20.0f, 25.0f }, Rows<MRMAcquisitionDetailsDataRow>(new MRMAcquisitionDetailsDataSet()).Select(t => t.CE));
        }

        [Fact]
        public void ImportingASpectralLibraryAddsEachEntrysIonAtItsBasePeakWithItsSpectrum()
        {
            TestDatabase.Create();
            ImportNistLibraryWizardData data = new ImportNistLibraryWizardData(true);
            // Two peaks: 138.1 at intensity 999 and 195.1 at 400.
            data.ImportFileName = Write("library.msp", "Name: Caffeine", "Formula: C8H10N4O2", "CAS#: 58-08-2", "IonMode: ES+", "Num Peaks: 2", "138.1 999", "195.1 400");

            Assert.True(Import(data));

            Assert.Equal("58-08-2", Rows<CompoundDataRow>(new CompoundDataset()).Single().CAS);
            IonDetailsDataRow ion = Rows<IonDetailsDataRow>(new IonDetailsDataSet()).Single();
            // The ion's mass is the base peak, the one with the larger intensity: 138.1 at 999.
            Assert.Equal(138.1f, Rows<SIRAcquisitionDetailsDataRow>(new SIRAcquisitionDetailsDataSet()).Single().Mass);
            // The spectrum is stored as "mass intensity" pairs joined by "; " in file order, and
            // is tied to the ion through its SpectrumID.
            Assert.Equal("138.1 999; 195.1 400", Rows<SpectrumDataRow>(new SpectrumDataset()).Single(spectrum => spectrum.SpectrumID == ion.SpectrumID).Spectrum);
        }

        [Fact]
        public void AnExistingIonIsKeptOverwrittenOrUpdatedAsThePreferenceSays()
        {
            TestDatabase.Create();
            Assert.True(Import(Run(CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_SINGLE_INLET, true, Header, "Caffeine,,,ES+,195.1,138.1,30,20,")));
            // The first line repeats the stored 195.1 → 138.1 transition with CV 35 and CE 22. The
            // second line adds a 110.1 transition that Caffeine does not have yet.
            ImportFileWizardData data = Run(CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_SINGLE_INLET, true, Header, "Caffeine,,,ES+,195.1,138.1,35,22,", "Caffeine,,,ES+,195.1,110.1,30,25,");

            Assert.True(Import(data));
            // Under the default mode the existing compound's ion is left as it is: CE stays 20 and
            // the new 110.1 transition is not added either.
            Assert.Equal(new[] { 20.0f }, Rows<MRMAcquisitionDetailsDataRow>(new MRMAcquisitionDetailsDataSet()).Select(t => t.CE));

            ImportPreferencesManager.Instance.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.UPDATE_EXISTING_ITEM;
            Assert.True(Import(data));
            // Update changes the stored transition's CE to 22 and adds the new transition at 25.
            Assert.Equal(new[] { 22.0f, 25.0f }, Rows<MRMAcquisitionDetailsDataRow>(new MRMAcquisitionDetailsDataSet()).Select(t => t.CE));

            // A fresh list with only a 100.1 transition. Run copies this data's preferences, so
            // Overwrite is set after it.
            data = Run(CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_SINGLE_INLET, true, Header, "Caffeine,,,ES+,195.1,100.1,30,15,");
            ImportPreferencesManager.Instance.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.OVERWRITE_EXISTING_ITEM;
            Assert.True(Import(data));
            IonDetailsDataRow ion = Rows<IonDetailsDataRow>(new IonDetailsDataSet()).Single();
            MRMAcquisitionDetailsDataRow transition = Rows<MRMAcquisitionDetailsDataRow>(new MRMAcquisitionDetailsDataSet()).Single();
            // Overwrite leaves the ion with only the new transition: slot 1 holds its ID, slot 2
            // is 0, and the old rows are gone.
            Assert.Equal(new[] { transition.AcquisitionDetailsID, 0 }, new[] { ion.AcquisitionDetails1, ion.AcquisitionDetails2 });
            Assert.Equal(100.1f, transition.ProductMass);
        }

        [Fact]
        public void ConeVoltagesAreConvertedOnlyWithAChosenMapping()
        {
            TestDatabase.Create();
            ImportFileWizardData data = Run(CompoundAndIonImporter.IMPORT_MODE.SIR_1INLET, true, Header, "Caffeine,,,ES+,195.1,,30,,");
            // Conversion is asked for but no mapping is chosen, so CV 30 is stored as given.
            data.ConversionData = new ConversionData { ConvertConeVoltages = true };
            Assert.True(Import(data));
            Assert.Equal(30.0f, Rows<SIRAcquisitionDetailsDataRow>(new SIRAcquisitionDetailsDataSet()).Single().CV);

            // A new database, so the same list imports into an empty file again instead of meeting
            // the compound it just wrote.
            TestDatabase.Create();
            // The points (10, 20) and (20, 40) double the voltage. 30 V lies past the last point
            // and becomes 40 + (30 − 20) × 2 = 60 V, the value asserted.
            data.ConversionData.InstrumentMapping = new InstrumentMapping("Doubling", new[] { new KeyValuePair<float, float>(10, 20), new KeyValuePair<float, float>(20, 40) });
            Assert.True(Import(data));
            Assert.Equal(60.0f, Rows<SIRAcquisitionDetailsDataRow>(new SIRAcquisitionDetailsDataSet()).Single().CV);
        }
    }
}
