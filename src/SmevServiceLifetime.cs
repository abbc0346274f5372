/*
 * Windows-service lifetime that keeps the base class's behaviour and also fetches a hosted service
 * from the container when it is constructed.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SMEVService
{
    public class SmevServiceLifetime : WindowsServiceLifetime
    {
        private readonly IHostedService _service;

        public SmevServiceLifetime(IHostEnvironment environment,
            IHostApplicationLifetime applicationLifetime, ILoggerFactory loggerFactory,
            IOptions<HostOptions> optionsAccessor, IServiceProvider serviceProvider)
            : base(environment, applicationLifetime, loggerFactory, optionsAccessor)
        {

            // Throws if no IHostedService is registered. If several are registered, the last one
            // is returned.
            _service = serviceProvider.GetRequiredService<IHostedService>();
        }
    }
}
