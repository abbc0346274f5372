/*
 * Runs the app as a generic-host service. StartAsync launches Execute without awaiting it. Execute
 * writes the currently monitored configuration to a JSON file and passes that path to a new
 * Starter. StopAsync and Dispose dispose that Starter and cancel the shared token source. Both
 * shutdown paths check the starter field for null because it is set only once Execute reaches it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using Smev.Server;
using Microsoft.Extensions.Options;

namespace SMEVService
{
    public class AppService : IHostedService, IDisposable
    {
        private readonly ILogger _logger;
        private Task _executingTask;
        private readonly CancellationTokenSource _stoppingCts = new CancellationTokenSource();
        private Starter starter;
        private readonly IOptionsMonitor<Configuration> _smevConfig;

        public AppService(ILogger<AppService> logger, IOptionsMonitor<Configuration> smevConfig)
        {
            _logger = logger;
            _smevConfig = smevConfig;
            // If any of the address lists is null, Select throws, and the empty catch skips the
            // remaining log lines instead of failing construction.
            try
            {
                _logger.LogInformation("App configuration NameServer: {@NameServer}", _smevConfig.CurrentValue.NameServer.Select(X => X.Address));
                _logger.LogInformation("App configuration MessageServer: {@MessageServer}", _smevConfig.CurrentValue.MessageServer.Select(X => X.Address));
                _logger.LogInformation("App configuration SMEVms: {@SMEVms}", _smevConfig.CurrentValue.SMEVms.Select(X => X.Address));
                _logger.LogInformation("App configuration WebServer: {@WebServer}", _smevConfig.CurrentValue.WebServer);
            }
            catch { }
        }

        /// <inheritdoc />
        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Execute runs synchronously up to its first await, so the config file is written on
            // the host's start-up call.
            _executingTask = Execute();

            // Returns an already completed task, so the host goes on without waiting for the app
            // to finish starting.
            return Task.FromResult(string.Empty);
        }

        /// <inheritdoc />
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (starter != null)
                {
                    starter.Dispose();
                }
            }
            catch { }

            // The fixed five-second wait ignores cancellationToken, so stopping always takes at
            // least this long.
            await Task.Delay(5000);

            _stoppingCts.Cancel();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            try
            {
                if (starter != null)
                {
                    starter.Dispose();
                }
            }
            catch { }

            _stoppingCts.Cancel();
        }

        /// <summary>
        ///    Логика запуска службы
        /// </summary>
        public async Task<string> Execute()
        {
            try
            {
                // The body always returns on its first pass, so the loop only decides whether to
                // start at all.
                while (!_stoppingCts.IsCancellationRequested)
                {
                    _logger.LogInformation("_smevConfig: {@_smevConfig}", _smevConfig.CurrentValue);

                    _logger.LogInformation("Create config file...");
                    // Путь к файлу конфигурации
                    var pathConfig = "app_config.json";
                    // The relative path resolves against the working directory, and the file is
                    // overwritten each run.
                    System.IO.File.WriteAllText(pathConfig, System.Text.Json.JsonSerializer.Serialize(_smevConfig.CurrentValue));

                    _logger.LogInformation("Starting app...");

                    // Assigned before Start is awaited, so a stop during start-up can still
                    // dispose it.
                    starter = new Starter(_logger);
                    await starter.Start(pathConfig);

                    _logger.LogInformation("App started.");
                    return string.Empty;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Неотлавливаемая ошибка");
                // The error comes back as the task's result text rather than as a faulted task.
                return "Ошибка: " + ex.Message;
            }
        }
    }
}
