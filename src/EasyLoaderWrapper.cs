/*
 * Wraps a native upload engine and the settings and catalog data that surround it. Uploader holds
 * raw pointers to native connection, loader, options and log objects plus running counters;
 * FinishUpload ends one upload and frees its options block, while Term shuts the engine down.
 * UploadSettings and MapCatalog are data objects that raise PropertyChanged so bound views
 * refresh, and UploadSettings.CopyOptionsFrom moves option values from one settings object to
 * another. The remaining types support the native side: exception_ptr copying and destruction, a
 * handler stack run when the domain unloads or the process exits, and blocks of fixed byte size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using TeltaTro.Tools;

namespace EasyLoaderCore
{
    public partial class Uploader
    {
        /// <summary>
        /// Static, so one value is shared by every Uploader; HaveOracle reads it without needing an
        /// instance.
        /// </summary>
        protected static bool m_bHaveOracle;

        /// <summary>
        /// Leaves every native pointer null and every counter zero, so FinishUpload and Term can
        /// test the pointers before freeing them. Because m_bHaveOracle is static, building any new
        /// Uploader sets it back to false for all instances.
        /// </summary>
        public unsafe Uploader()
        {
            this.m_ofs = null;
            this.m_DBConn = null;
            this.m_DBLoader = null;
            // Resets the shared static flag, not a per-instance value.
            Uploader.m_bHaveOracle = false;
            this.m_bNetworkStatusChanged = false;
            this.m_TotalTableRowsUploaded = 0L;
            this.m_SuccessTablesLoaded = 0;
            this.m_pOptions = null;
            this.m_pStartTime = null;
            this.m_TableCount = 0;
            this.m_TotalTableCount = 0;
            this.m_TotalRowCount = 0L;
            // With m_UploadStarted false, FinishUpload does nothing until another member of the
            // class starts an upload.
            this.m_UploadStarted = false;
            this.m_UploadingData = false;
            this.m_LogPath = null;
            this.m_nTableUploadErrors = 0L;
            this.m_nInsertErrors = 0L;
        }

        /// <summary>
        /// Ends the current upload only when one is under way, so a second call, or a call before
        /// any start, returns at once. The steps run in order: the engine is told to end the upload
        /// with the caller's rollback choice, the log is closed using the options, success count
        /// and start time, the options are destroyed and freed, and both upload flags are cleared.
        /// </summary>
        public unsafe void FinishUpload(UploadSettings settings, bool rollback)
        {
            if (this.m_UploadStarted)
            {
                // Runs before the options block is freed, so the native upload ends while its
                // options still exist.
                Module1.EndUpload(settings, rollback);
                CMIOptions* options = this.m_pOptions;
                // EndLog receives the options pointer while it is still valid; freeing it first
                // would hand EndLog a dangling pointer.
                this.EndLog(options, m_SuccessTablesLoaded, this.m_pStartTime);
                // The pointer is read from the field again before it is freed.
                options = this.m_pOptions;
                if (options != null) {
                    Module1.DestroyOptions(options);
                    // The options block is freed with its 264-byte size, after DestroyOptions has
                    // released what it holds.
                    Module1.delete(options, 264ul);
                    // Clearing the field keeps later code from seeing a freed block; together with
                    // m_UploadStarted turning false, a repeated FinishUpload cannot free it twice.
                    this.m_pOptions = null;
                }
                // Both flags fall to false together, so IsUploading reports false from here on.
                this.m_UploadStarted = false;
                this.m_UploadingData = false;
            }
        }

        /// <summary>
        /// Reports only m_UploadStarted, which FinishUpload clears; m_UploadingData is not
        /// consulted.
        /// </summary>
        public bool IsUploading()
        {
            return this.m_UploadStarted;
        }

        /// <summary>
        /// Returns null until some code stores a log path, because the constructor leaves the field
        /// null.
        /// </summary>
        public string GetLogFullPath()
        {
            return this.m_LogPath;
        }

        /// <summary>
        /// Shuts the engine down in a fixed order: Module1.bih is called first, then the loader
        /// object is deleted if one exists, then ALTerm runs, then the log and connection are
        /// closed, and last the resource string buffer is released. CloseLog and CloseConnection
        /// run after ALTerm, so the log and connection outlast the engine shutdown.
        /// </summary>
        public unsafe void Term()
        {
            Module1.bih();
            // The null test covers an Uploader that never created a loader.
            if (this.m_DBLoader != null) {
                Module1.delete(this.m_DBLoader, 1ul);
            }
            Module1.ALTerm();
            this.CloseLog();
            this.CloseConnection();
            Module1.DeleteResourceStringBuffer();
        }

        public static bool HaveOracle()
        {
            return Uploader.m_bHaveOracle;
        }

        public void SetNetworkStatusChanged(bool status)
        {
            this.m_bNetworkStatusChanged = status;
        }

        public bool IsNetworkStatusChanged()
        {
            return this.m_bNetworkStatusChanged;
        }

        /// <summary>
        /// Public raw pointer to a native output file stream; callers reach it directly, so its
        /// lifetime is not managed by the garbage collector.
        /// </summary>
        public unsafe std.ofstream* m_ofs;
        /// <summary>
        /// Native connection pointer, null from construction until set; Term calls CloseConnection
        /// after ALTerm.
        /// </summary>
        protected unsafe CMIDBConn* m_DBConn;
        protected unsafe CMIDBClassLoader* m_DBLoader;

        protected int m_CurrentTable;

        protected long m_TotalTableRowsUploaded;
        protected int m_SuccessTablesLoaded;
        /// <summary>
        /// Options block owned by this Uploader: FinishUpload destroys it, frees it and sets the
        /// field back to null.
        /// </summary>
        protected unsafe CMIOptions* m_pOptions;
        /// <summary>
        /// Held as ValueType, so the start time is boxed; FinishUpload passes it to EndLog
        /// unchanged.
        /// </summary>
        protected ValueType m_pStartTime;
        protected int m_TableCount;
        protected int m_TotalTableCount;
        protected long m_TotalRowCount;
        protected long m_nTableUploadErrors;
        protected long m_nInsertErrors;
        /// <summary>
        /// True while an upload is active; it is the guard that makes FinishUpload act, and
        /// IsUploading returns it.
        /// </summary>
        protected bool m_UploadStarted;
        protected bool m_UploadingData;
        protected bool m_bNetworkStatusChanged;
        protected string m_LogPath;
    }
}

namespace std
{
    /// <summary>
    /// Sequential 16-byte layout matching the native exception_ptr; the single long field does not
    /// fill the whole size, and the Size attribute fixes it.
    /// </summary>
    [System.Runtime.CompilerServices.NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct exception_ptr
    {
        private long _ptr;
        [SpecialName]
        public unsafe static void CopyFrom(exception_ptr* destination, exception_ptr* source)
        {
            Module1.__ExceptionPtrCopy(destination, source);
        }
        [SpecialName]
        public unsafe static void Destroy(exception_ptr* exception)
        {
            Module1.__ExceptionPtrDestroy(exception);
        }
    }
}
namespace CrtImplementationDetails
{
    /// <summary>
    /// A Stack of EventHandler delegates with one shared instance, run when the AppDomain unloads
    /// or the process exits. Stack enumerates newest first, so handlers run in the reverse of the
    /// order in which they were added.
    /// </summary>
    internal class ModuleUninitializer: Stack
    {
        /// <summary>
        /// Created once in the static constructor and reachable from any code in the assembly.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;
        /// <summary>
        /// One lock object serializes AddHandler against SingletonDomainUnload, so no handler is
        /// pushed while the stack is being walked from another thread.
        /// </summary>
        private static object @lock;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Prepares the delegate's target ahead of time, so running it later during unload
                // does not first need to compile it.
                RuntimeHelpers.PrepareDelegate(handler);
                base.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            ModuleUninitializer.@lock = new object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = this.SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
                // Enumerating the stack leaves the handlers in place, so they stay stored after
                // this runs.
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler) enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // Stack's enumerator is disposed only if it implements IDisposable, and the as
                    // test checks that before disposing it.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ModuleUninitializer.@lock);
                }
            }
        }
    }
    /// <summary>
    /// Serializable exception type; the protected constructor rebuilds it from SerializationInfo
    /// when it is deserialized.
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException: Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}


namespace EasyLoaderCore
{
    /// <summary>
    /// Holds upload options and raises PropertyChanged when a notifying property changes. The
    /// connection, TabFileType and OutputDirectory properties are plain accessors that raise no
    /// event.
    /// </summary>
    public class UploadSettings: INotifyPropertyChanged
    {
        // Fields
        private Enum _SpatialObjectType;

        private bool _ExclusiveUser;

        private bool _GrantPublicFullAccess;

        private bool _CreatePrimaryKey;

        private bool _CreateSpatialIndex;

        private bool _CreateIdentityColumn;

        private bool _CreateIndexes;

        private bool _ConvertTimeToTimestamp;

        private bool _UseStyleColumn;

        private string _StyleColumnName;

        private long _CommitInterval;

        private int _TableUploadErrorThreshold;

        private int _InsertRowErrorThreshold;

        private string _Schema;

        /// <summary>
        /// The TabFileType property reads and writes tabFileType, not this field.
        /// </summary>
        private Enum _TabFileType;

        private string _LogFileName;

        private bool _QuitWhenDone;

        private bool _StartPaused;

        private bool _AppendAll;

        private string _AppendAllServerTableName;

        private Operation _AppendAllBaseOperation;

        private string _TableList;

        /// <summary>
        /// Backing delegate for the PropertyChanged event; it stays null while nothing is
        /// subscribed.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;

        private bool _convertWKBOnOracle;

        private Connection _connection;

        private Enum tabFileType;

        private string outputDirectory;
        public ObservableCollection<Table> Tables;

        /// <summary>
        /// Both accessors are Synchronized, so they lock on this instance and two threads cannot
        /// lose each other's subscriptions while they combine or remove delegates.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.PropertyChangedEvent = (PropertyChangedEventHandler) Delegate.Combine(this.PropertyChangedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.PropertyChangedEvent = (PropertyChangedEventHandler) Delegate.Remove(this.PropertyChangedEvent, value);
            }
        }

        /// <summary>
        /// Copies the delegate into a local first, so a handler removed by another thread between
        /// the null test and the call cannot leave a null reference to invoke.
        /// </summary>
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChangedEvent;
            if (handler != null)
            {
                handler.Invoke(sender, e);
            }
        }
        #region Properties

        public Connection connection
        {
            get => _connection;
            set => _connection = value;
        }

        /// <summary>
        /// Reads and writes the tabFileType field and raises no PropertyChanged, unlike most
        /// properties here.
        /// </summary>
        public Enum TabFileType
        {
            get => tabFileType;
            set => tabFileType = value;
        }

        public String OutputDirectory
        {
            get => outputDirectory;
            set => outputDirectory = value;
        }

        /// <summary>
        /// Enum is a reference type, so the != test compares boxed references, not values;
        /// assigning a newly boxed value equal to the current one still counts as a change and
        /// raises the event.
        /// </summary>
        public Enum SpatialObjectType
        {
            get => this._SpatialObjectType;
            set
            {
                if (value != this._SpatialObjectType)
                {
                    this._SpatialObjectType = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("SpatialObjectType"));
                }
            }
        }

        public bool ExclusiveUser
        {
            get => this._ExclusiveUser;
            set
            {
                if (value != this._ExclusiveUser)
                {
                    this._ExclusiveUser = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("ExclusiveUser"));
                }
            }
        }

        public bool GrantPublicFullAccess
        {
            get => this._GrantPublicFullAccess;
            set
            {
                if (value != this._GrantPublicFullAccess)
                {
                    this._GrantPublicFullAccess = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("GrantPublicFullAccess"));
                }
            }
        }

        public bool CreatePrimaryKey
        {
            get => this._CreatePrimaryKey;
            set
            {
                if (value != this._CreatePrimaryKey)
                {
                    this._CreatePrimaryKey = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CreatePrimaryKey"));
                }
            }
        }

        public bool CreateSpatialIndex
        {
            get => this._CreateSpatialIndex;
            set
            {
                if (value != this._CreateSpatialIndex)
                {
                    this._CreateSpatialIndex = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CreateSpatialIndex"));
                }
            }
        }

        public bool CreateIdentityColumn
        {
            get => this._CreateIdentityColumn;
            set
            {
                if (value != this._CreateIdentityColumn)
                {
                    this._CreateIdentityColumn = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CreateIdentityColumn"));
                }
            }
        }

        public bool CreateIndexes
        {
            get => this._CreateIndexes;
            set
            {
                if (value != this._CreateIndexes)
                {
                    this._CreateIndexes = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CreateIndexes"));
                }
            }
        }

        public bool ConvertTimeToTimestamp
        {
            get => this._ConvertTimeToTimestamp;
            set
            {
                if (value != this._ConvertTimeToTimestamp)
                {
                    this._ConvertTimeToTimestamp = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("ConvertTimeToTimestamp"));
                }
            }
        }

        public bool UseStyleColumn
        {
            get => this._UseStyleColumn;
            set
            {
                if (value != this._UseStyleColumn)
                {
                    this._UseStyleColumn = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("UseStyleColumn"));
                }
            }
        }

        /// <summary>
        /// String != compares contents, so assigning an equal string raises no event.
        /// </summary>
        public String StyleColumnName
        {
            get => this._StyleColumnName;
            set
            {
                if (value != this._StyleColumnName)
                {
                    this._StyleColumnName = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("StyleColumnName"));
                }
            }
        }

        /// <summary>
        /// Example: with the constructor's 1000 in place, setting 1000 again raises nothing, while
        /// setting 500 stores it and raises PropertyChanged with "CommitInterval".
        /// </summary>
        public long CommitInterval
        {
            get => this._CommitInterval;
            set
            {
                if (value != this._CommitInterval)
                {
                    this._CommitInterval = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CommitInterval"));
                }
            }
        }

        public int InsertRowErrorThreshold
        {
            get => this._InsertRowErrorThreshold;
            set
            {
                if (value != this._InsertRowErrorThreshold)
                {
                    this._InsertRowErrorThreshold = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("InsertRowErrorThreshold"));
                }
            }
        }

        public int TableUploadErrorThreshold
        {
            get => this._TableUploadErrorThreshold;
            set
            {
                if (value != this._TableUploadErrorThreshold)
                {
                    this._TableUploadErrorThreshold = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("TableUploadErrorThreshold"));
                }
            }
        }

        public String Schema
        {
            get => this._Schema;
            set
            {
                if (value != this._Schema)
                {
                    this._Schema = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("Schema"));
                }
            }
        }

        public String LogFileName
        {
            get => this._LogFileName;
            set
            {
                if (value != this._LogFileName)
                {
                    this._LogFileName = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("LogFileName"));
                }
            }
        }

        public bool QuitWhenDone
        {
            get => this._QuitWhenDone;
            set
            {
                if (value != this._QuitWhenDone)
                {
                    this._QuitWhenDone = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("QuitWhenDone"));
                }
            }
        }

        public String TableList
        {
            get => this._TableList;
            set
            {
                if (value != this._TableList)
                {
                    this._TableList = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("TableList"));
                }
            }
        }

        public bool StartPaused
        {
            get => this._StartPaused;
            set
            {
                if (value != this._StartPaused)
                {
                    this._StartPaused = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("StartPaused"));
                }
            }
        }

        public bool AppendAll
        {
            get => this._AppendAll;
            set
            {
                if (value != this._AppendAll)
                {
                    this._AppendAll = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("AppendAll"));
                }
            }
        }

        public String AppendAllServerTableName
        {
            get => this._AppendAllServerTableName;
            set
            {
                if (value != this._AppendAllServerTableName)
                {
                    this._AppendAllServerTableName = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("AppendAllServerTableName"));
                }
            }
        }

        public bool ConvertWKBOnOracle
        {
            get => (this._convertWKBOnOracle);
            set
            {
                if (value != this._convertWKBOnOracle)
                {
                    this._convertWKBOnOracle = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("ConvertWKBOnOracle"));
                }
            }
        }

        public Operation AppendAllBaseOperation
        {
            get => this._AppendAllBaseOperation;
            set
            {
                if (value != this._AppendAllBaseOperation)
                {
                    this._AppendAllBaseOperation = value;
                    this.raise_PropertyChanged(this, new PropertyChangedEventArgs("AppendAllBaseOperation"));
                }
            }
        }
#endregion

        // Methods

        public UploadSettings()
        {
            this.CommitInterval = 1000;
            this.InsertRowErrorThreshold = 30;
            this.TableUploadErrorThreshold = 30;
            // Tables is a public field with no notifying property; it starts as an empty
            // collection, never null.
            this.Tables = new ObservableCollection<Table>();
            // Writes the field directly, boxing the Live value into the Enum-typed field without
            // raising an event.
            this.tabFileType = EasyLoaderCore.TabFileType.Live;
            this.LogFileName = "";
            this.ExclusiveUser = false;
            this.GrantPublicFullAccess = false;
            this.CreatePrimaryKey = true;
            this.CreateSpatialIndex = true;
            this.CreateIdentityColumn = true;
            this.CreateIndexes = false;
            this.ConvertTimeToTimestamp = true;
            this.UseStyleColumn = true;
            this.StyleColumnName = "MI_STYLE";
            this.Schema = "";
            this.QuitWhenDone = false;
            // The field is already null, so this assignment raises no event.
            this.SpatialObjectType = null;
            this.StartPaused = false;
            this.AppendAll = false;
            this.AppendAllServerTableName = "";
            this.AppendAllBaseOperation = Operation.Replace;
            this.TableList = "";
            this.ConvertWKBOnOracle = false;
        }

        /// <summary>
        /// Copies option values from source through the setters, so this object's subscribers hear
        /// only about values that really change. tabFileType and _connection are assigned straight
        /// to fields with no event, and Tables and OutputDirectory are not copied. A null source
        /// throws NullReferenceException on the first line.
        /// </summary>
        public void CopyOptionsFrom(UploadSettings source)
        {
            this.SpatialObjectType = source._SpatialObjectType;
            this.ExclusiveUser = source._ExclusiveUser;
            this.GrantPublicFullAccess = source._GrantPublicFullAccess;
            this.CreatePrimaryKey = source._CreatePrimaryKey;
            this.CreateSpatialIndex = source._CreateSpatialIndex;
            this.CreateIdentityColumn = source._CreateIdentityColumn;
            this.CreateIndexes = source._CreateIndexes;
            this.ConvertTimeToTimestamp = source._ConvertTimeToTimestamp;
            this.UseStyleColumn = source._UseStyleColumn;
            this.StyleColumnName = source._StyleColumnName;
            this.CommitInterval = source._CommitInterval;
            this.InsertRowErrorThreshold = source._InsertRowErrorThreshold;
            this.TableUploadErrorThreshold = source._TableUploadErrorThreshold;
            this.Schema = source._Schema;
            // Assigned to the field, so no PropertyChanged is raised for TabFileType.
            this.tabFileType = source.tabFileType;
            this.LogFileName = source._LogFileName;
            this.QuitWhenDone = source._QuitWhenDone;
            this.StartPaused = source._StartPaused;
            this.AppendAll = source._AppendAll;
            this.AppendAllServerTableName = source._AppendAllServerTableName;
            // The connection reference is assigned directly, so both settings objects then point
            // at the same Connection instance.
            this._connection = source._connection;
            this.TableList = source._TableList;
        }

        /// <summary>
        /// Raises PropertyChanged for any name the caller gives, whether or not that property
        /// changed.
        /// </summary>
        public void OnPropertyChanged(String info)
        {
            this.raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

    /// <summary>
    /// Holds one column's name and type as plain strings with no change notification.
    /// </summary>
    public class MapCatalogColumnDefinition
    {
        private string columnName;
        private string columnType;

        #region Properties
        public string ColumnName
        {
            get { return this.columnName; }
            set { this.columnName = value; }
        }

        public string ColumnType
        {
            get { return this.columnType; }
            set { this.columnType = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the map catalog: a list of owners, the catalog's column definitions and its rows, each
    /// row stored as a list of strings. The three collections are public fields of
    /// FastObservableCollection, and notifications for all three can be suspended and resumed
    /// together.
    /// </summary>
    public class MapCatalog: INotifyPropertyChanged
    {
        #region Fields

        public FastObservableCollection<string> Owners;
        public FastObservableCollection<List<String>> CatalogDataEntry;
        public FastObservableCollection<MapCatalogColumnDefinition> CatalogColumns;
        /// <summary>
        /// Position of the table-name column among the catalog columns; -1 means none has been
        /// found yet.
        /// </summary>
        public int TableNameColumnIndex;

        private PropertyChangedEventHandler PropertyChangedEvent;
        private string _currentOwner;
        #endregion

        #region Properties

        /// <summary>
        /// Raises PropertyChanged on every set, even when the new owner equals the current one,
        /// unlike the setters in UploadSettings.
        /// </summary>
        public string CurrentOwner
        {
            get => this._currentOwner;
            set
            {
                this._currentOwner = value;
                this.raise_PropertyChanged(this, new PropertyChangedEventArgs("CurrentOwner"));
            }
        }

        #endregion

        #region Constructors

        public MapCatalog()
        {
            // The constructor starts at -1 so that code reading the index can tell that no
            // table-name column has been chosen yet.
            this.TableNameColumnIndex = -1;
            this.Owners = new FastObservableCollection<string>();
            this.CatalogDataEntry = new FastObservableCollection<List<string>>();
            this.CatalogColumns = new FastObservableCollection<MapCatalogColumnDefinition>();
            // Assigned to the field, so constructing a MapCatalog raises no CurrentOwner event.
            this._currentOwner = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Synchronized accessors lock on this instance while delegates are combined or removed.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.PropertyChangedEvent = (PropertyChangedEventHandler) Delegate.Combine(this.PropertyChangedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.PropertyChangedEvent = (PropertyChangedEventHandler) Delegate.Remove(this.PropertyChangedEvent, value);
            }
        }

        /// <summary>
        /// The local copy guards against a handler being removed between the null test and the
        /// call.
        /// </summary>
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChangedEvent;
            if (handler != null)
            {
                handler.Invoke(sender, e);
            }
        }

        public void OnPropertyChanged(String info)
        {
            this.raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Calls SuspendCollectionChangeNotification on Owners, CatalogDataEntry and CatalogColumns
        /// in that order.
        /// </summary>
        public void SuspendAllCollectionsNotification()
        {
            this.Owners.SuspendCollectionChangeNotification();
            this.CatalogDataEntry.SuspendCollectionChangeNotification();
            this.CatalogColumns.SuspendCollectionChangeNotification();
        }

        /// <summary>
        /// Counterpart to SuspendAllCollectionsNotification: calls NotifyChanges on the same three
        /// collections in the same order.
        /// </summary>
        public void ResumeAllCollectionsNotification()
        {
            this.Owners.NotifyChanges();
            this.CatalogDataEntry.NotifyChanges();
            this.CatalogColumns.NotifyChanges();
        }
        #endregion
    }

}

/// <summary>
/// The Size attribute fixes the struct at 35 bytes, larger than its single 8-byte field, so code
/// can hold or point at a block of exactly that size.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 35)]
internal struct NativeBlock35
{
	private long _unused;
}

/// <summary>
/// Fixed at 36 bytes by the Size attribute, whatever its single field occupies.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeBlock36
{
	private long _unused;
}

/// <summary>
/// Fixed at 37 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 37)]
internal struct NativeBlock37
{
	private long _unused;
}

/// <summary>
/// Fixed at 38 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 38)]
internal struct NativeBlock38
{
	private long _unused;
}

/// <summary>
/// Fixed at 39 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 39)]
internal struct NativeBlock39
{
	private long _unused;
}

/// <summary>
/// Fixed at 40 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct NativeBlock40
{
	private long _unused;
}

/// <summary>
/// Fixed at 41 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 41)]
internal struct NativeBlock41
{
	private long _unused;
}

/// <summary>
/// Fixed at 42 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 42)]
internal struct NativeBlock42
{
	private long _unused;
}

/// <summary>
/// Fixed at 43 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 43)]
internal struct NativeBlock43
{
	private long _unused;
}

/// <summary>
/// Fixed at 44 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct NativeBlock44
{
	private long _unused;
}

/// <summary>
/// Fixed at 45 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 45)]
internal struct NativeBlock45
{
	private long _unused;
}

/// <summary>
/// Fixed at 46 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 46)]
internal struct NativeBlock46
{
	private long _unused;
}

/// <summary>
/// Fixed at 47 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 47)]
internal struct NativeBlock47
{
	private long _unused;
}

/// <summary>
/// Fixed at 49 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 49)]
internal struct NativeBlock49
{
	private long _unused;
}

/// <summary>
/// Fixed at 50 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 50)]
internal struct NativeBlock50
{
	private long _unused;
}

/// <summary>
/// Fixed at 51 bytes by the Size attribute.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 51)]
internal struct NativeBlock51
{
	private long _unused;
}

/// <summary>
/// Fixed at 52 bytes by the Size attribute, whatever its single 8-byte field occupies.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 52)]
internal struct NativeBlock52
{
	private long _unused;
}
