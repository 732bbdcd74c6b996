using System.Reflection;
using System.Runtime.InteropServices;

// The project sets GenerateAssemblyInfo=false (Directory.Build.props), so the assembly's identity is written here.
// This version is the client's version: the About box shows it and the upgrade check compares it with the provisioned one.
[assembly: AssemblyTitle("Infrastructure")]
[assembly: AssemblyDescription("Shared library of the Drarator SIP client")]
[assembly: AssemblyProduct("Drarator Phone W10")]
[assembly: AssemblyCompany("Drarator")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("2.0.0.0")]
