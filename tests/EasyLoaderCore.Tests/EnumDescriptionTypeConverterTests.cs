/*
 * Checks that EnumDescriptionTypeConverter shows an enum value as resource text found through its
 * Description key. A value with no Description shows its own name, and null gives an empty string.
 */
using System.ComponentModel;
using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class EnumDescriptionTypeConverterTests
    {
        [Fact]
        public void OperationShowsItsResourceText()
        {
            Assert.Equal("Replace existing table", TypeDescriptor.GetConverter(typeof(Operation)).ConvertToString(Operation.Replace));
        }

        [Fact]
        public void ValueWithoutDescriptionShowsItsNameAndNullShowsNothing()
        {
            EnumDescriptionTypeConverter converter = new EnumDescriptionTypeConverter(typeof(TabFileType));

            Assert.Equal("Live", converter.ConvertTo(TabFileType.Live, typeof(string)));
            Assert.Equal("", converter.ConvertTo(null, null, null, typeof(string)));
        }
    }
}
