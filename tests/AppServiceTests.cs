/*
 * The tests drive AppService through the host builder the service uses. Starting must write the
 * configured addresses to the config file. Execute after a stop must return an empty string and
 * write nothing. A write failure must come back as returned text.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;

namespace SMEVService.Tests
{
    public class AppServiceTests
    {
        private const string PathConfig = "app_config.json";

        [Fact]
        public async Task StartWritesConfiguredServersForEngine()
        {
            // Removing any leftover file first means only this start can satisfy the asserts.
            File.Delete(PathConfig);
            using var host = Program.CreateHostBuilder(new[]
            {
                "--Configuration:NameServer:0:Address=127.0.0.1:7001",
                "--Configuration:NameServer:1:Address=127.0.0.1:7002",
                "--Configuration:WebServer:Address=127.0.0.1:7080",
            }).Build();

            await host.StartAsync();
            // The file is read between start and stop, because the test expects it to exist once
            // StartAsync has returned.
            var written = File.ReadAllText(PathConfig);
            await host.StopAsync();

            Assert.Contains("127.0.0.1:7001", written);
            Assert.Contains("127.0.0.1:7002", written);
            Assert.Contains("127.0.0.1:7080", written);
        }

        [Fact]
        public async Task ExecuteAfterStopStartsNothing()
        {
            var service = (AppService)Program.CreateHostBuilder(new string[0]).Build().Services.GetRequiredService<IHostedService>();
            // Stopping first and then deleting the file lets the asserts show that Execute did no
            // work once stopped.
            await service.StopAsync(CancellationToken.None);
            File.Delete(PathConfig);

            Assert.Equal(string.Empty, await service.Execute());
            Assert.False(File.Exists(PathConfig));
        }

        [Fact]
        public async Task MistakesAreCaught()
        {
            var options = new ServiceCollection().AddOptions().BuildServiceProvider().GetRequiredService<IOptionsMonitor<Configuration>>();
            var service = new AppService(NullLogger<AppService>.Instance, options);

            File.Delete(PathConfig);
            // A directory at the file's path makes the write fail, which exercises the error path.
            Directory.CreateDirectory(PathConfig);
            try
            {
                Assert.StartsWith("Ошибка: ", await service.Execute());
            }
            finally
            {
                // Deleting the directory lets later tests create the file again.
                Directory.Delete(PathConfig);
            }
        }
    }
}
