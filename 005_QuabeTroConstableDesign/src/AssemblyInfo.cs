using System.Reflection;

[assembly: AssemblyTitle("QuabeTro.Constable.Design")]
[assembly: AssemblyDescription(PrivateAssemblyInfo.Description)]
[assembly: AssemblyConfiguration(PrivateAssemblyInfo.Configuration)]
[assembly: AssemblyCompany("QuabeTro")]
[assembly: AssemblyProduct(PrivateAssemblyInfo.Product)]
[assembly: AssemblyCopyright(PrivateAssemblyInfo.Copyright)]
[assembly: AssemblyVersion(PrivateAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(PrivateAssemblyInfo.Version)]
