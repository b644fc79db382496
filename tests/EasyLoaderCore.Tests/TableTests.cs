using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class TableTests
    {
        [Fact]
        public void NewTableNamesItsReplaceOperationFromTheResourceTable()
        {
            Table table = new Table("roads.TAB");

            Assert.Equal(Operation.Replace, table.Operation);
            Assert.Equal("Replace existing table", table.OperationName);
        }
    }
}
