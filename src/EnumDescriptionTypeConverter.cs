/*
 * Converts enum values to display text: a value whose field has a non-empty Description attribute
 * shows the resource string that the description names, looked up for the given culture. Other
 * enum values show their own name, and null shows an empty string. Conversions to any type other
 * than string go to the base EnumConverter.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using TeltaTroEasyLoaderResources.Properties;
using System.Resources;

namespace EasyLoaderCore
{
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        #region Constructor
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }
        #endregion

        #region Methods

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string))
            {
                if (value != null)
                {
                    // Get the Description attribute value for the enum value
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    // GetField finds nothing when the value's text is not a single declared name,
                    // such as a combined flags value "A, B" or an undefined number "5". That case
                    // ends at string.Empty.
                    if (fi != null)
                    {
                        object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        DescriptionAttribute attr = attributes.Length > 0 ? (DescriptionAttribute)attributes[0] : null;
                        ResourceManager manager = new ResourceManager("TeltaTroEasyLoaderResources.Properties.Resources", typeof(TeltaTroEasyLoaderResources.Properties.Resources).Assembly);

                        if (attributes.Length > 0 && !String.IsNullOrEmpty(attr.Description))
                        {
                            // The description is used as a resource key, not as the shown text.
                            return manager.GetString(attr.Description, culture);
                        }
                        else
                        {
                            return value.ToString();
                        }
                    }
                }

                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destType);
        }
        #endregion
    }
}
