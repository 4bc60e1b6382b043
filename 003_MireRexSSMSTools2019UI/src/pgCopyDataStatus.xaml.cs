/*
 * Builds a status page that gives a copy-data view model direct references to the page's own named
 * controls. The constructor that takes an object first makes that object the page's DataContext.
 * It then assigns one control at a time to the view model's matching properties, going through the
 * MVVMData cast each time. After that, the view model can update these controls itself.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
    public partial class pgCopyDataStatus : Page
    {
        private Thread _updateLayoutThread = null;

        /// <summary>
        /// Loads the page's markup, which fills in the named control fields used below. The other
        /// constructor chains here, so those fields are set before they are handed out.
        /// </summary>
        public pgCopyDataStatus()
        {
            this.InitializeComponent();
        }

        public pgCopyDataStatus(object DataContext) :
            this()
        {
            // This has to run before the assignments below, because MVVMData reads DataContext. An
            // object that is not a frmCopyDataMVVM makes the first cast throw
            // InvalidCastException, and null makes the first assignment throw
            // NullReferenceException.
            this.DataContext = DataContext;

            // Each assignment hands over a reference to a control owned by this page, so the view
            // model ends up holding the live controls rather than copies of their values.
            MVVMData.TableDataOf = grbCreatingTableData;

            MVVMData.MinimizingMetaData = prbMinimizingMetaData;
            MVVMData.MissingMetaDataTableColumns = prbMissingMetaDataTableColumns;
            MVVMData.MissingMetaDataIndexesColumns = prbMissingMetaDataIndexesColumns;
            MVVMData.MissingMetaDataForeignKeysColumns = prbMissingMetaDataForeignKeysColumns;
            MVVMData.MissingMetaDataPrimaryKeys = prbMissingMetaDataPrimaryKeys;
            MVVMData.MissingMetaDataAssemblies = prbMissingMetaDataAssemblies;
            MVVMData.MissingMetaDataAssembliesData = prbMissingMetaDataAssembliesData;

            MVVMData.MissingTableFunctionDependencies = prbMissingTableFunctionDependencies;

            MVVMData.MetaDataRefrencesSchemaID = prbMetaDataRefrencesSchemaID;
            MVVMData.MetaDataRefrencesDataTypeID = prbMetaDataRefrencesDataTypeID;
            MVVMData.MetaDataRefrencesAssemblyID = prbMetaDataRefrencesAssemblyID;
            MVVMData.MetaDataRefrencesTableID = prbMetaDataRefrencesTableID;
            MVVMData.MetaDataRefrencesColumnID = prbMetaDataRefrencesColumnID;
            MVVMData.MetaDataRefrencesIndexID = prbMetaDataRefrencesIndexID;
            MVVMData.MetaDataRefrencesForeignKeyID = prbMetaDataRefrencesForeignKeyID;

            MVVMData.MetaDataTableFunctionDependenciesID = prbMetaDataTableFunctionDependenciesID;

            MVVMData.CreatingMetaDataFilesDataType = prbCreatingMetaDataFilesDataType;
            MVVMData.CreatingMetaDataFilesAssembly = prbCreatingMetaDataFilesAssembly;
            MVVMData.CreatingMetaDataFilesAssemblyXDataType = prbCreatingMetaDataFilesAssemblyXDataType;
            MVVMData.CreatingMetaDataFilesSchema = prbCreatingMetaDataFilesSchema;
            MVVMData.CreatingMetaDataFilesTable = prbCreatingMetaDataFilesTable;
            MVVMData.CreatingMetaDataFilesTableColumns = prbCreatingMetaDataFilesTableColumns;
            MVVMData.CreatingMetaDataFilesIndex = prbCreatingMetaDataFilesIndex;
            MVVMData.CreatingMetaDataFilesForeignKey = prbCreatingMetaDataFilesForeignKey;
            MVVMData.CreatingMetaDataFilesIndexColumns = prbCreatingMetaDataFilesIndexColumns;
            MVVMData.CreatingMetaDataFilesForeignKeyColumns = prbCreatingMetaDataFilesForeignKeyColumns;
            MVVMData.CreatingMetaDataFilesPrimaryKey = prbCreatingMetaDataFilesPrimaryKey;
            MVVMData.CreatingTableData = prbCreatingTableData;
            MVVMData.CreatingMetaDataTableFunctionDependencies = prbCreatingMetaDataTableFunctionDependencies;
            MVVMData.CreatingMetaDataFilesCheckConstraint = prbCreatingMetaDataFilesCheckConstraint;

            MVVMData.FileCreationFile = prbFileCreationFile;
            MVVMData.FileCreationEncryption = prbFileCreationEncryption;
        }

        /// <summary>
        /// Typed access to DataContext. Setting it replaces the page's DataContext, and getting it
        /// casts DataContext back to frmCopyDataMVVM each time.
        /// </summary>
        private frmCopyDataMVVM MVVMData
        {
            set { this.DataContext = value; }
            get { return (frmCopyDataMVVM) this.DataContext; }
        }
    }
}
