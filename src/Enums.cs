using System;
using System.ComponentModel;

namespace EasyLoaderCore
{
    /// <summary>
    /// How a table's data is applied to the server. Each Description is a key into the shared
    /// resource table, shown through EnumDescriptionTypeConverter.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum Operation
    {
        [Description("OperationReplace")]
        Replace
    }

    public enum TabFileType
    {
        Live
    }
}
