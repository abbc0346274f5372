// Stand-in for the Smev.Server engine, which is not in this repository and no registry serves:
// it reads the configuration file it is given and logs its start and stop; it runs no server.
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Smev.Server
{
    public class Starter : IDisposable
    {
        private readonly ILogger _logger;

        public Starter(ILogger logger)
        {
            _logger = logger;
        }

        public async Task Start(string pathConfig)
        {
            using var config = JsonDocument.Parse(await File.ReadAllTextAsync(pathConfig));
            _logger.LogInformation("Smev.Server stand-in started with servers {Servers}", config.RootElement.GetRawText());
        }

        public void Dispose()
        {
            _logger.LogInformation("Smev.Server stand-in stopped.");
        }
    }
}
