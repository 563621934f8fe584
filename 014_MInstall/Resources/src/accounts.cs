// Stands in for the accounting program's main exe in the setup payload: the install copies it and
// compares its file version; it does nothing when run.
using System.Reflection;

[assembly: AssemblyVersion("1.0.9030.0")]
[assembly: AssemblyFileVersion("1.0.9030.0")]

class Program
{
    static int Main() { return 0; }
}
