using System.Reflection;
using System.Runtime.CompilerServices;
using LanroLia;

[assembly: AssemblyVersion(ProductBuildInfo.AssemblyVersion)]
[assembly: AssemblyFileVersion(ProductBuildInfo.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(ProductBuildInfo.AssemblyInformationalVersion)]
[assembly: AssemblyTitle(ProductBuildInfo.AssemblyTitle)]
[assembly: AssemblyProduct(ProductBuildInfo.AssemblyProduct)]
[assembly: AssemblyCompany(ProductBuildInfo.AssemblyCompany)]
[assembly: AssemblyCopyright(ProductBuildInfo.AssemblyCopyright)]
[assembly: AssemblyDescription(ProductBuildInfo.AssemblyDescription)]
[assembly: InternalsVisibleTo("BackEnd.Tests")]
[assembly: InternalsVisibleTo("examples")]
