/*
 * Holds one data source connection: either an ODBC connection string or an Oracle string of the
 * form user/password@server, chosen by ServerOrDSN being "O" (Oracle) or "S" (ODBC). Setting the
 * Oracle server, user or password rebuilds the combined string through
 * RefreshOracleConnectionString. Setting ConnectionString in Oracle mode parses the string back
 * into those three fields. ODBC parameters are never stored separately; GetDSNParam reads them
 * from the semicolon-separated string on demand. Every setter raises PropertyChanged for its own
 * property and for derived ones such as DisplayString and IsConnectEnabled, and the mode must be
 * set before ConnectionString, because the string is stored in whichever backing field the current
 * mode selects.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using TeltaTro.Tools;
using TeltaTroEasyLoaderResources;

namespace EasyLoaderCore
{
	/// <summary>
	/// Represents a data source connection. For ODBC connections, this means the ODBC connection string.
	/// For OLE DB connections, this means the OLE DB provider name and connection string.
	/// This class offers some utility functions which allow access to specific parameters of 
	/// the ODBC connection string (e.g. server, user ID, DSN...) without actually sticking these 
	/// in the class as separate parameters.
	/// </summary>
	[Serializable]
	public class Connection : INotifyPropertyChanged
	{
		/// <summary>
		/// Private backing field for the <see cref="FriendlyName"/> property
		/// </summary>
		private string _friendlyName;

		/// <summary>
		/// Backing store for ConnectionString whenever ServerOrDSN is not "O", including when it is
		/// still empty.
		/// </summary>
		private string _odbcConnectionString;
		private string _oracleConnectionString;
		private string _oracleServer;
		private string _oraclePassword;
		private string _oracleUserID;
		private bool _useOperatingSystemAuthentication;

		private string _errorMessage;
		private bool _hasError;

		private string _warningMessage;
		private bool _hasWarning;

		/// <summary>
		/// Returns the text after the first '=' of the first ';'-separated field that starts with
		/// param. The match is a case-sensitive prefix test, so "UID" on "DSN=Sales;UID=u1" gives
		/// "u1", while " UID=u1" with a leading space would not match.
		/// </summary>
		private string GetDSNParam(string param)
		{
			if (!string.IsNullOrEmpty(_odbcConnectionString))
			{
				var fields = _odbcConnectionString.Split(new[] { ';' });
				for (var i = 0; i < fields.Length; i++)
				{
					var field = fields[i];
					// look for the requested parameter
					if (field.StartsWith(param))
					{
						// A matching field with no '=' gives -1 + 1 = 0, so the whole field is
						// returned.
						var eqPos = field.IndexOf("=") + 1;
						return field.Substring(eqPos);
					}
				}
			}
			// Empty result covers a null or empty string and a parameter that is not present.
			return "";
		}

		private void RefreshOracleConnectionString()
		{
			_oracleConnectionString = "";
			if (!_useOperatingSystemAuthentication)
			{
				_oracleConnectionString = _oracleUserID + "/" + _oraclePassword;
			}
			
			_oracleConnectionString += "@" + _oracleServer;
		}
        
		/// <summary>
		/// Server or DSN
		/// </summary>
		[XmlElement(Order = 9)]
		public string ServerOrDSN { get; set; }

        /// <summary>
        /// Acts only on a real change. Turning the flag on clears user and password and rebuilds
        /// the string. Turning it off leaves the stored values and string as they are.
        /// </summary>
        [XmlElement(Order = 8)]
        public bool UseOperatingSystemAuthentication
        {
            get { return _useOperatingSystemAuthentication; }
            set
            {
                if (value != _useOperatingSystemAuthentication)
                {
                    _useOperatingSystemAuthentication = value;
                    if (value)
                    {
                        // Blank out the user ID and password
                        OracleUserId = String.Empty;
                        OraclePassword = String.Empty;
                        RefreshOracleConnectionString();
                    }
                    
                    // PropertyChanged starts with an empty handler, so it can be invoked here
                    // without a null check even when nothing is subscribed.
                    PropertyChanged(this, new PropertyChangedEventArgs("UseOperatingSystemAuthentication"));
                    PropertyChanged(this, new PropertyChangedEventArgs("OracleUserIdAndPwdEnabled"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
                }
            }
        }
        
		/// <summary>
		/// Any ServerOrDSN other than "O" or "S", including "", makes both IsOracle and IsODBC
		/// false. XML orders 1 and 2 come before ConnectionString (4), so on deserialization the
		/// mode is in place before the string is assigned.
		/// </summary>
		[XmlElement(Order = 1)]
        public bool IsOracle
		{
            get { return String.Compare(ServerOrDSN, "O") == 0; }
            set
			{
                // Writes the mode unconditionally and raises the notifications even when the value
                // does not change.
                ServerOrDSN = value ? "O" : "S";

                PropertyChanged(this, new PropertyChangedEventArgs("IsODBC"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsOracle"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsOracleAndEnabled"));
                PropertyChanged(this, new PropertyChangedEventArgs("OracleUserIdAndPwdEnabled"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
            }
        }

        public bool IsOracleAndEnabled
        {
            // Also requires Uploader.HaveOracle() to return true, so Oracle-only fields can be
            // shown but disabled.
            get { return (IsOracle && Uploader.HaveOracle()); }
        }

		public bool HaveOracle
		{
			get { return Uploader.HaveOracle(); }
		}

        public bool OracleUserIdAndPwdEnabled
        {
            // User ID and password are editable only for Oracle with OS authentication off.
            get { return (IsOracle && Uploader.HaveOracle() && !_useOperatingSystemAuthentication); }
        }

        /// <summary>
        /// True when enough connection details are set to attempt a connection.
        /// </summary>
        public bool IsConnectEnabled
        {
            get
            {
                bool result = false;
				if (IsOracle)
				{
					// Oracle needs a server plus either OS authentication or a user ID. A password
					// is not required.
					if (!string.IsNullOrEmpty(_oracleServer) && (_useOperatingSystemAuthentication || !string.IsNullOrEmpty(_oracleUserID)))
					{
						result = true;
					}
				}
                else if (!string.IsNullOrEmpty(_odbcConnectionString))
                {
                    result = true;
                }
                return result;
            }
        }
		[XmlElement(Order = 2)]
        public bool IsODBC
		{
            get { return String.Compare(ServerOrDSN, "S") == 0; }
            set
            {
                ServerOrDSN = value ? "S" : "O";

                PropertyChanged(this, new PropertyChangedEventArgs("IsODBC"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsOracle"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsOracleAndEnabled"));
                PropertyChanged(this, new PropertyChangedEventArgs("OracleUserIdAndPwdEnabled"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
            }
		}

        /// <summary>
        /// The getter returns the Oracle or ODBC backing string by mode. In Oracle mode the setter
        /// parses the new value into server, password and user, each in its own try block so that
        /// one failed part becomes empty without affecting the others.
        /// </summary>
        [XmlElement(Order=4)]  public string ConnectionString
		{
            get
            {
                if (IsOracle)
                {
                    return _oracleConnectionString;
                }
                return _odbcConnectionString;
            }
            set
            {
                if (IsOracle)
                {
                    if (String.Compare(value, _oracleConnectionString) != 0)
                    {
                        _oracleConnectionString = value;

                        bool parsed = true;
                        try
                        {
                            // For "u/p@srv", the '@' is at 3, so the server is "srv". Without '@',
                            // IndexOf gives -1 + 1 = 0 and the whole string becomes the server.
                            int atpos = _oracleConnectionString.IndexOf("@") + 1;
                            _oracleServer = _oracleConnectionString.Substring(atpos);
                        }
                        catch (Exception)
                        {
                            _oracleServer = String.Empty;
                        }
                        
                        try
                        {
                            int slpos;
                            int atpos;
                            if (IsOracle)
                            {
                                // For "u/p@srv", the start is 2 and the length is 3 - 2 = 1,
                                // giving "p". For "@srv", both are 0 and the password is "".
                                // Without '@' the length is negative, Substring throws and the
                                // password is cleared.
                                slpos = _oracleConnectionString.IndexOf("/") + 1;
                                atpos = _oracleConnectionString.IndexOf("@");
                                _oraclePassword = _oracleConnectionString.Substring(slpos, atpos - slpos);
                            }
                        }
                        catch (Exception)
                        {
                            _oraclePassword = String.Empty;
                        }

                        try
                        {
                            int slpos;
                            if (IsOracle)
                            {
                                // With no '/' the index is -1, Substring throws and the user ID
                                // becomes empty, e.g. for "@srv".
                                slpos = _oracleConnectionString.IndexOf("/");
                                _oracleUserID = _oracleConnectionString.Substring(0, slpos);
                            }
                         }
                        catch (Exception)
                        {
                            _oracleUserID = String.Empty;
                        }

                        PropertyChanged(this, new PropertyChangedEventArgs("OracleServer"));
                        PropertyChanged(this, new PropertyChangedEventArgs("OracleUserId"));
                        PropertyChanged(this, new PropertyChangedEventArgs("OraclePassword"));

                        if (parsed)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
                            PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
                            PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
                        }
                    }
                }
                else
                {
                    if (String.Compare(value, _odbcConnectionString) != 0)
                    {
                        // Only the raw string is kept. DSN, ODBCDatabase and ODBCUserId are
                        // re-read from it, hence their notifications.
                        _odbcConnectionString = value;

                        PropertyChanged(this, new PropertyChangedEventArgs("DSN"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ODBCDatabase"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ODBCUserId"));

                        PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
                        PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
                        PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
                    }
                }
			}
		}
		[XmlElement(Order = 3)]
        public string FriendlyName
		{
			get { return _friendlyName; }
			set
			{
				// Notifies only on a real change, because DisplayString depends on this name.
				if (String.Compare(value, _friendlyName) != 0)
				{
					_friendlyName = value;
					PropertyChanged(this, new PropertyChangedEventArgs("FriendlyName"));
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
				}
			}
		}
        /// <summary>
        /// The friendly name wins when set. Otherwise the mode code and raw string are joined, e.g.
        /// "S:DSN=Sales".
        /// </summary>
        public string DisplayString
        {
            get 
            {
                if (!string.IsNullOrEmpty(_friendlyName))
                {
                    return _friendlyName;
                }
                return ServerOrDSN + ":" + ConnectionString;
            }
        }
        /// <summary>
        /// Falls back in steps: friendly name, then the Oracle server or the ODBC DSN (or its
        /// Server parameter), then DisplayString when all of those are empty.
        /// </summary>
        public string FriendlyDisplayString
        {
            get
            {
                if (!string.IsNullOrEmpty(_friendlyName))
                {
                    return _friendlyName;
                }
                string result;
                if (IsOracle)
                {
                    result = OracleServer;
                }
                else
                {
                    result = DSN;
                    if (string.IsNullOrEmpty(result))
                    {
                        result = GetDSNParam("Server");
                    }
                }
                if (string.IsNullOrEmpty(result))
                {
                    result = DisplayString;
                }
                return result;
            }
        }
        
		[XmlElement(Order = 5)]
        public string OracleServer
		{
            get { return _oracleServer; }
            set
			{
                // Outside Oracle mode the value is dropped silently. There is no change check, so
                // notifications fire even for the same value.
                if (IsOracle)
                {
					_oracleServer = value;
					RefreshOracleConnectionString();

					PropertyChanged(this, new PropertyChangedEventArgs("OracleServer"));
					PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
					PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
				}
            }
        }
        public string DSN
        {
            get
            {
                // Empty unless ODBC mode, even if an ODBC string is stored.
                if (IsODBC)
                {
                    return GetDSNParam("DSN");
                }
                return "";
            }
        }
		[XmlElement(Order=6)]
		public string OracleUserId
		{
            get { return _oracleUserID; }
            set
			{
                // Ignored unless Oracle mode. The combined string is rebuilt at once, so
                // ConnectionString reflects the new user.
                if (IsOracle)
                {
					_oracleUserID = value;
					RefreshOracleConnectionString();

					PropertyChanged(this, new PropertyChangedEventArgs("OracleUserId"));
					PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
					PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
				}
            }
        }
        public string ODBCUserId
        {
            get
            {
                if (IsODBC)
                {
                    // Reads the "UID" parameter with the same case-sensitive prefix match.
                    return GetDSNParam("UID");
                }
                return "";
            }
        }
		[XmlElement(Order=7)]
		public string OraclePassword
		{
            get { return _oraclePassword; }
            set 
			{
                // Ignored unless Oracle mode, and it rebuilds the combined string like the server
                // and user setters.
                if (IsOracle)
                {
					_oraclePassword = value;
					RefreshOracleConnectionString();

					PropertyChanged(this, new PropertyChangedEventArgs("OraclePassword"));
					PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayString"));
					PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnabled"));
				}
			}
        }
        public string ODBCDatabase
        {
            get 
            {
                if (IsODBC)
                {
                    // Reads the "DATABASE" parameter, so a string using "Database=" returns "".
                    return GetDSNParam("DATABASE");
                }
                return "";
            }
        }
        /// <summary>
        /// Error and warning state are excluded from XML and are not copied by CopyFrom or compared
        /// by ==.
        /// </summary>
        [XmlIgnore]
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set 
            {
                _errorMessage = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
            }
        }
        [XmlIgnore]
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                _hasError = value;
                PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
            }
        }

        [XmlIgnore]
        public string WarningMessage
        {
            get { return _warningMessage; }
            set 
            {
                _warningMessage = value;
                PropertyChanged(this, new PropertyChangedEventArgs("WarningMessage"));
            }
        }
        [XmlIgnore]
        public bool HasWarning
        {
            get { return _hasWarning; }
            set
            {
                _hasWarning = value;
                PropertyChanged(this, new PropertyChangedEventArgs("HasWarning"));
            }
        }

		/// <summary>
		/// Construct a Connection object based on a source Connection object, copying the source properties
		/// </summary>
		/// <param name="source">the source connection object to copy</param>
		public Connection(Connection source)
		{
			// Starts from default field values and fills them only through CopyFrom.
			CopyFrom(source);
		}

		/// <summary>
		/// Blank Connection constructor
		/// </summary>
		public Connection()
		{
			// Goes through the setters, so change notifications already fire here. The event field
			// initializer runs before this body.
			ServerOrDSN = "";
			_oracleConnectionString = "";
			_odbcConnectionString = "";
			FriendlyName = "";
            UseOperatingSystemAuthentication = false;
            this.HasError = false;
            this.HasWarning = false;
		}

		/// <summary>
		/// ServerOrDSN is copied first so that ConnectionString lands in the matching backing
		/// field, and in Oracle mode it is re-parsed into server, user and password. The flag is
		/// copied last, so a source with OS authentication on clears user and password again. A
		/// null source throws on the first property read.
		/// </summary>
		public void CopyFrom(Connection source)
		{
			ServerOrDSN = source.ServerOrDSN;
			ConnectionString = source.ConnectionString;
			FriendlyName = source._friendlyName;
            this.UseOperatingSystemAuthentication = source._useOperatingSystemAuthentication;
		}

		/// <summary>
		/// Merges two Connection instances. Updates any blank properties to the values available from the from argument
		/// </summary>
		/// <param name="from">the instance to take the property values from to update this instance before returning it</param>
		public void Merge(Connection from)
		{
			// A null argument leaves this instance unchanged. Only empty values are filled, and
			// each goes through its setter.
			if (!ReferenceEquals(from, null))
			{
				// The string is stored under this instance's current mode, because ServerOrDSN is
				// merged only at the end.
				if (string.IsNullOrEmpty(ConnectionString))
				{
					ConnectionString = from.ConnectionString;
				}
				
				if (string.IsNullOrEmpty(_friendlyName))
				{
					FriendlyName = from._friendlyName;
				}

				// These three setters store nothing unless this instance is already in Oracle
				// mode.
				if (string.IsNullOrEmpty(_oracleServer))
				{
					OracleServer = from._oracleServer;
				}
				if (string.IsNullOrEmpty(_oracleUserID))
				{
					OracleUserId = from._oracleUserID;
				}
				if (string.IsNullOrEmpty(_oraclePassword))
				{
					OraclePassword = from._oraclePassword;
				}

				if (string.IsNullOrEmpty(ServerOrDSN))
				{
					ServerOrDSN = from.ServerOrDSN;
				}
			}
		}

		/// <summary>
		/// Compares contents of connections for inequality
		/// </summary>
		public static bool operator !=(Connection me, Connection rhs)
		{
			// Defined through == so both operators apply the same rules.
			return !(me == rhs);
		}

		/// <summary>
		/// Compares contents of connections for equality
		/// </summary>
		public static bool operator ==(Connection me, Connection rhs)
		{
			// Two null references are equal, and null is never equal to a non-null connection.
			if (ReferenceEquals(me, null))
			{
				return ReferenceEquals(rhs, null);
			}
			if (ReferenceEquals(rhs, null))
			{
				return false;
			}

			// When either side has no friendly name, connection strings are compared ignoring
			// case, and ServerOrDSN and the OS-authentication flag must match as well.
			// Otherwise all four values must match, case-sensitively.
			if (string.IsNullOrEmpty(rhs._friendlyName) || string.IsNullOrEmpty(me._friendlyName))
			{
				// Example: names "A" and "", strings "DSN=x" and "dsn=X", same mode and flag:
				// equal. If this check fails, the strict check below still runs.
				if ((string.Compare(me.ConnectionString, rhs.ConnectionString, StringComparison.OrdinalIgnoreCase) == 0) && (
					(string.Compare(me.ServerOrDSN, rhs.ServerOrDSN) == 0) &&
						(me._useOperatingSystemAuthentication == rhs._useOperatingSystemAuthentication)))
				{
					return true;
				}
			}
			// Strict check: name, string and mode compare case-sensitively. A null name and an
			// empty one differ here.
			if ((string.Compare(me._friendlyName, rhs._friendlyName) == 0) &&
				(string.Compare(me.ConnectionString, rhs.ConnectionString) == 0) && (
				(string.Compare(me.ServerOrDSN, rhs.ServerOrDSN) == 0) &&
					(me._useOperatingSystemAuthentication == rhs._useOperatingSystemAuthentication)))
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// The empty delegate keeps the event non-null from construction onward.
		/// </summary>
		public virtual event PropertyChangedEventHandler PropertyChanged = delegate { };
		/// <summary>
		/// Lets outside code raise a change notification for any property name.
		/// </summary>
		public void OnPropertyChanged(string info)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(info));
		}


	}
}
