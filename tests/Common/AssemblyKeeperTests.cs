/*
 * Pins down how AssemblyKeeper.GetTypeByAssembly finds a type from a short assembly name and a
 * full type name, optionally narrowed to types carrying a given attribute. It also checks that a
 * failed lookup throws a plain Exception whose message names whatever was missing, the assembly or
 * the type.
 */
using System;
using WorkflowForms;
using Xunit;

namespace CommonTests
{
    public class AssemblyKeeperTests
    {
        /// <summary>
        /// Loads the localized strings once for the whole run, before any test in this class.
        /// </summary>
        public AssemblyKeeperTests() => Locale.Init();

        [Fact]
        public void FindsTypeByAssemblyAndName()
        {
            Assert.Same(typeof(ValueConverter), AssemblyKeeper.GetTypeByAssembly("Common", "WorkflowForms.ValueConverter"));
        }

        [Fact]
        public void AttributedTypesAreKeptPerAssembly()
        {
            Type attribute = typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute);
            // Both assemblies hold a type named "<>c" that carries this attribute. So the two
            // assertions show the search stays inside the named assembly instead of returning a
            // match from anywhere.
            Assert.Same(typeof(ValueConverter).Assembly, AssemblyKeeper.GetTypeByAssembly("Common", "<>c", attribute).Assembly);
            Assert.Same(typeof(System.Windows.Forms.Form).Assembly, AssemblyKeeper.GetTypeByAssembly("Portation", "<>c", attribute).Assembly);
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
