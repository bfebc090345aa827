namespace Startup
{
    class StartupStub
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Noop()
        {
        }

        static StartupStub()
        {
        }

        public StartupStub()
        {
        }
    }
}
