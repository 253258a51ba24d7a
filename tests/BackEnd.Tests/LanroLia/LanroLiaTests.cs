using System.Diagnostics;
using System.Reflection;
using LanroLia;
using MiveRel.VSA;

namespace BackEnd.Tests.LanroLia
{
    public class LanroLiaTests
    {
        [Fact]
        public void FilePropertiesComeFromProductBuildInfo()
        {
            var assembly = typeof(ProductBuildInfo).Assembly;
            var info = FileVersionInfo.GetVersionInfo(assembly.Location);

            Assert.Equal(new Version(ProductBuildInfo.AssemblyVersion), assembly.GetName().Version);
            Assert.Equal(ProductBuildInfo.AssemblyFileVersion, info.FileVersion);
            Assert.Equal(ProductBuildInfo.AssemblyInformationalVersion, info.ProductVersion);
            Assert.Equal(ProductBuildInfo.AssemblyTitle, info.FileDescription);
            Assert.Equal(ProductBuildInfo.AssemblyProduct, info.ProductName);
            Assert.Equal(ProductBuildInfo.AssemblyCompany, info.CompanyName);
            Assert.Equal(ProductBuildInfo.AssemblyCopyright, info.LegalCopyright);
            Assert.Equal(ProductBuildInfo.AssemblyDescription, assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description);
        }

        [Fact]
        public async Task WaitDebuggerReturnsAtOnceWithoutTheOption()
        {
            var wait = Task.Run(() => DebugUtils.WaitDebuggerIfRequested(new[] { "--other" }));

            Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(5))));
        }

        [Fact]
        public async Task WaitDebuggerWaitsWithTheOptionInDebugBuild()
        {
            var wait = Task.Run(() => DebugUtils.WaitDebuggerIfRequested(new[] { DebugUtils.WaitDebuggerOption }));
            var first = await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(2)));
#if DEBUG
            Assert.NotSame(wait, first);
#else
            Assert.Same(wait, first);
#endif
        }
    }
}
