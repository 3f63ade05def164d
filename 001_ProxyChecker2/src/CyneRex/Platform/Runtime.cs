using System;

namespace CyneRex.Platform.Runtime
{
    /// <summary>
    /// The services of a running program, for code that is not created by the container:
    /// DefaultContext.ServiceProvider resolves them.
    /// </summary>
    public class RuntimeContext
    {
        public static RuntimeContext DefaultContext { get; set; }

        public IServiceProvider ServiceProvider { get; set; }
    }

    public static class RuntimeContextExtensions
    {
        /// <summary>
        /// Makes <paramref name="context"/> the program's default context over these services.
        /// </summary>
        public static IServiceProvider UsePlatformRuntime(this IServiceProvider serviceProvider, RuntimeContext context)
        {
            context.ServiceProvider = serviceProvider;
            RuntimeContext.DefaultContext = context;
            return serviceProvider;
        }
    }
}
