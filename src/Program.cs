/*
 * Builds the generic host that runs AppService, with the "Configuration" section bound to options
 * and Serilog logging to the console; the tests reuse CreateHostBuilder with command-line
 * overrides.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;

namespace SMEVService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseWindowsService()
                .UseSerilog((context, logger) => logger.WriteTo.Console())
                .ConfigureServices((context, services) =>
                {
                    services.Configure<Configuration>(context.Configuration.GetSection("Configuration"));
                    services.AddHostedService<AppService>();
                    if (WindowsServiceHelpers.IsWindowsService())
                    {
                        // Registered after UseWindowsService, so this is the IHostLifetime the
                        // container resolves.
                        services.AddSingleton<IHostLifetime, SmevServiceLifetime>();
                    }
                });
    }
}
