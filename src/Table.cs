using System;
using System.Linq;
using System.ComponentModel;
using TeltaTroEasyLoaderResources;
using System.IO;

namespace EasyLoaderCore
{
    /// <summary>
    /// Per-table upload progress and messages for the layer grid; setters raise change events so
    /// bound cells refresh.
    /// </summary>
    public class TableUploadStatus : INotifyPropertyChanged
    {
        #region Fields
        protected bool _uploaded;
        protected bool _hasError;
        protected bool _hasWarning;
        protected long _currentRowReported;
        protected long _currentRowUploaded;
        protected long _rowCount;
        protected long _rowsInserted;
        protected string _errorMessage;
        protected string _warningMessage;
        private long _lastRowUploaded;
        #endregion

        #region Events
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion

        #region Interface

        public void OnPropertyChanged(string info)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region Properties
        public bool Uploaded
        {
            get
            {
                return _uploaded;
            }
            set
            {
                _uploaded = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("Uploaded"));
                // IsUploading is derived from _uploaded, so it must be announced as well or the
                // grid would keep a stale value.
                raise_PropertyChanged(this, new PropertyChangedEventArgs("IsUploading"));
            }
        }

        public bool HasError
        {
            get
            {
                return _hasError;
            }
            set
            {
                _hasError = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
            }
        }

        public bool HasWarning
        {
            get
            {
                return _hasWarning;
            }
            set
            {
                _hasWarning = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("HasWarning"));
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
            }
        }

        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                _warningMessage = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("WarningMessage"));
            }
        }

        public bool IsUploading
        {
            get
            {
                // A lastRowUploaded of -1 means upload has not started. Setting lastRowUploaded
                // raises no event, so IsUploading only refreshes when Uploaded changes.
                return (!_uploaded && _lastRowUploaded >= 0);
            }
        }

        public long currentRowReported
        {
            get
            {
                return _currentRowReported;
            }
            set
            {
                _currentRowReported = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("currentRowReported"));
            }
        }

        public long rowsInserted
        {
            get
            {
                return _rowsInserted;
            }
            set
            {
                _rowsInserted = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("rowsInserted"));
            }
        }

        public long rowCount
        {
            get
            {
                return _rowCount;
            }
            set
            {
                _rowCount = value;
                raise_PropertyChanged(this, new PropertyChangedEventArgs("rowCount"));
                raise_PropertyChanged(this, new PropertyChangedEventArgs("rowCountString"));
            }
        }

        public long lastRowUploaded
        {
            get
            {
                return _lastRowUploaded;
            }
            set
            {
                _lastRowUploaded = value;
            }
        }

        #endregion

        #region Constructor
        public TableUploadStatus()
        {
            // Reset sets this to 0 instead, so a fresh status and a reset one differ.
            _rowCount = 100;
            // -1 keeps IsUploading false until a row has been reported.
            _lastRowUploaded = -1;
        }
        #endregion

        #region Methods

        public void Reset()
        {
            rowCount = 0;
            _lastRowUploaded = -1;
            currentRowReported = 0;
            _currentRowUploaded = 0;
            rowsInserted = 0;

            // clear error state
            Uploaded = false;
            HasError = false;
            // The messages are nulled so the next AddError or AddWarning starts a new text instead
            // of appending.
            ErrorMessage = null;
            HasWarning = false;
            WarningMessage = null;
        }

        public void AddError(string message)
        {
            // The cap is checked before appending, so the text can pass 1024 once. For example,
            // 1000 chars plus a 500-char message gives 1501, and every later message is dropped.
            if (_errorMessage == null || _errorMessage.Length <= 1024)
            {
                if (_errorMessage == null)
                    ErrorMessage = message;
                else
                    ErrorMessage = _errorMessage + "\n" + message;
            }
        }

        public void AddWarning(string message)
        {
            if (_warningMessage == null || _warningMessage.Length <= 1024)
            {
                if (_warningMessage == null)
                    WarningMessage = message;
                else
                    WarningMessage = _warningMessage + "\n" + message;
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents the details of a layer selected for processing by the end user
    /// It is also the data context for the layer datagrid - this means that any changes to 
    /// table properties (such as its server name) will be automatically reflected in the DataGrid
    /// </summary>
    public class Table : INotifyPropertyChanged
    {
        #region Private Variables
        private bool _addToMapCatalog;
        private Enum _operation;
        private string _operationName;
        private string _serverTable;
        #endregion

        #region Events
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion

        #region Interface

        public void OnPropertyChanged(string info)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region Properties and Private

        private bool _initialized;

        /// <summary>
        /// True if the table has finished being initialized by the load engine
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }

        private string _fileName;

        /// <summary>
        /// The full filename of the table
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private string _sourceTable;

        /// <summary>
        /// The name of the source table without its path or extension
        /// </summary>
        public string SourceTable
        {
            get { return _sourceTable; }
            set { _sourceTable = value; }
        }


        /// <summary>
        /// The name of the table in the server
        /// </summary>
        public string ServerTable
        {
            get
            {
                return _serverTable;
            }
            set
            {
                // Raising only on a real change avoids redundant grid refreshes.
                if (value != _serverTable)
                {
                    _serverTable = value;
                    raise_PropertyChanged(this, new PropertyChangedEventArgs("ServerTable"));
                    // The cached SourceFolder depends on the target settings, so it is cleared
                    // once the load engine has initialized the table. Before that, the cache is
                    // left alone.
                    if (_initialized)
                        _sourceFolder = null;
                }
            }
        }

        public string ServerTableNameString
        {
            get
            {
                // take the source table if the server table hasn't been set
                if (string.IsNullOrEmpty(ServerTable))
                    return _sourceTable;
                else
                    return ServerTable;
            }
        }

        /// <summary>
        /// Should this table be added as an entry to the __map_catalog table? This will allow the table to be visible as a WMS/WFS layer
        /// </summary>
        public bool AddToMapCatalog
        {
            get { return _addToMapCatalog; }
            set
            {
                // Same rule as ServerTable: notify and invalidate the cached folder only on
                // change.
                if (value != _addToMapCatalog)
                {
                    _addToMapCatalog = value;
                    raise_PropertyChanged(this, new PropertyChangedEventArgs("AddToMapCatalog"));
                    if (_initialized)
                        _sourceFolder = null;
                }
            }
        }

        /// <summary>
        /// An element of the Operation enum that indicates how the data should be applied to the server
        /// </summary>
        public Enum Operation
        {
            get { return _operation; }
            set
            {
                // This is a reference comparison. The constructor nulls _operation first so its
                // initial assignment always counts as a change.
                if (value != _operation)
                {
                    _operation = value;
                    // OperationName is cached here from the localized Description, or the enum
                    // name when there is none. No event is raised for OperationName, only for
                    // Operation.
                    object[] attrs = _operation.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                        _operationName = StringResources.GetStringResource(((DescriptionAttribute)attrs[0]).Description);
                    else
                        _operationName = _operation.ToString();
                    raise_PropertyChanged(this, new PropertyChangedEventArgs("Operation"));
                    if (_initialized)
                        _sourceFolder = null;
                }
            }
        }

        public string OperationName
        {
            get { return _operationName; }
        }

        private string _rangeString;

        /// <summary>
        /// A string representing the range of values in this table (if any)
        /// </summary>
        public string RangeString
        {
            get { return _rangeString; }
            set { _rangeString = value; }
        }


        private TableUploadStatus _uploadStatus;

        /// <summary>
        /// Additional Status Details for the upload operation for this table
        /// </summary>
        public TableUploadStatus TableUploadStatus
        {
            get { return _uploadStatus; }
            set { _uploadStatus = value; }
        }


        private unsafe CMITAB* _pMITabImpl;

        /// <summary>
        /// A pointer to the native load engine's opened information about this table. 
        /// You need to pin the TableLoader that has a reference to this table for the pointer to still be valid
        /// </summary>
        public unsafe CMITAB* pMITabImpl
        {
            set { _pMITabImpl = value; }
            get { return _pMITabImpl; }
        }

        private unsafe CMIDBUpload* _pUploader;

        /// <summary>
        /// A pointer to the native load engine's opened upload information about this table. 
        /// You need to pin the TableLoader that has a reference to this table for the pointer to still be valid
        /// </summary>
        public unsafe CMIDBUpload* pUploader
        {
            set { _pUploader = value; }
            get { return _pUploader; }
        }

        private string _sourceFolder;

        /// <summary>
        /// A cached form of the full folder containing the source of the data in this layer. 
        /// It needs to take into account things like LoadIntoNewTable and LocalFolder and load from a zip file if it subsequently has a LocalFolder in a directory for a new server target
        /// </summary>
        public string SourceFolder
        {
            get { return _sourceFolder; }
            set { _sourceFolder = value; }
        }

        #endregion

        #region Constructor
        public unsafe Table(string fileName)
        {
            _fileName = fileName;
            string sourceName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            _sourceTable = sourceName;
            // This goes through the setter while _initialized is still false, so SourceFolder is
            // not cleared.
            ServerTable = sourceName;

            _uploadStatus = new TableUploadStatus();

            // Both are cleared so the Operation setter below sees a change and fills
            // _operationName.
            _operation = null;
            _operationName = null;
            Operation = EasyLoaderCore.Operation.Replace;

            // Assigned to the field directly, so no AddToMapCatalog event fires during
            // construction.
            _addToMapCatalog = true;
            _pMITabImpl = null;
            _pUploader = null;
            _rangeString = null;
            _sourceFolder = null;
            // Until the load engine sets this, target changes leave SourceFolder untouched.
            _initialized = false;
        }
        #endregion
    }
}
