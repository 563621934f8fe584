// The forms and the stand-in servers share one display and one process: run the tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    static class TestProcess
    {
        // Jobs that end on the thread pool (workers, socket callbacks) must not wait behind the threads
        // that earlier tests' servers and sync loops still hold: give the pool room from the start.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            System.Threading.ThreadPool.SetMinThreads(64, 64);
            // Mono's file dialogs open on the folder last used, the desktop among them: a desktop has one.
            System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
