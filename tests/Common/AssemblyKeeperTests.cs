using System;
using WorkflowForms;
using Xunit;

namespace CommonTests
{
    public class AssemblyKeeperTests
    {
        public AssemblyKeeperTests() => Locale.Init();

        [Fact]
        public void FindsTypeByAssemblyAndName()
        {
            Assert.Same(typeof(ValueConverter), AssemblyKeeper.GetTypeByAssembly("Common", "WorkflowForms.ValueConverter"));
        }

        [Theory]
        [InlineData("NoSuchAssembly", "WorkflowForms.ValueConverter", "NoSuchAssembly")]
        [InlineData("Common", "WorkflowForms.NoSuchType", "WorkflowForms.NoSuchType")]
        public void MissingAssemblyOrTypeIsReported(string assemblyName, string typeName, string named)
        {
            var e = Assert.Throws<Exception>(() => AssemblyKeeper.GetTypeByAssembly(assemblyName, typeName));
            Assert.Contains(named, e.Message);
        }
    }
}
