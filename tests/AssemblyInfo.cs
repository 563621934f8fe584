// The forms and the stand-in servers share one display and one process: run the tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    // Mono's WindowsFormsSynchronizationContext posts every worker's end to one control, made on the thread
    // that first made a context; the runner may go on with the tests on another thread, and the control is
    // then made again there, so what a test's workers post reaches the thread that pumps its forms (for the
    // tests that wait for a worker's end, and the sync whose notices show on its thread).
    sealed class OnTestThreadAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        static int thread;
        static readonly System.Reflection.FieldInfo control = typeof(System.Windows.Forms.WindowsFormsSynchronizationContext).GetField("invoke_control", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

        public override void Before(System.Reflection.MethodInfo methodUnderTest)
        {
            if (control == null || thread == System.Threading.Thread.CurrentThread.ManagedThreadId)
                return;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(System.Windows.Forms.WindowsFormsSynchronizationContext).TypeHandle);
            var c = new System.Windows.Forms.Control();
            c.CreateControl();
            control.SetValue(null, c);
            thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }
    }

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
