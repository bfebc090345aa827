namespace Startup
{
    class StartupStub
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Noop()
        {
        }

        /// <summary>
        /// Runs once, on first use of the type. Calling Noop is enough to attach the resolver.
        /// </summary>
        static StartupStub()
        {
            AssemblyResolving.AssemblyResolver.HookAssemblyResolve();
        }

        public StartupStub()
        {
        }
    }
}
