// Assembly attributes from the PrivateAssemblyInfo of the assembly that compiles this file; the
// shell compiles it too, so the registry path of its per-user settings gets its product and version.
using System.Reflection;

[assembly: AssemblyDescription(PrivateAssemblyInfo.Description)]
[assembly: AssemblyConfiguration(PrivateAssemblyInfo.Configuration)]
[assembly: AssemblyCompany("QuabeTro")]
[assembly: AssemblyProduct(PrivateAssemblyInfo.Product)]
[assembly: AssemblyCopyright(PrivateAssemblyInfo.Copyright)]
[assembly: AssemblyVersion(PrivateAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(PrivateAssemblyInfo.Version)]
