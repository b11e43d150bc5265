/*
 * Adapts Prism's ILoggerFacade to a Microsoft.Extensions.Logging ILogger by mapping each Prism
 * category to a log level.
 */
using Microsoft.Extensions.Logging;
using Prism.Logging;
using System;

namespace CyroRex.Portos.POS
{
    internal sealed class LoggerFacade : ILoggerFacade
    {
        private readonly ILogger logger;

        public LoggerFacade(ILogger logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        void ILoggerFacade.Log(string message, Category category, Priority priority)
        {
            // Priority is ignored, and only the category picks the level. Any category other than
            // these four throws NotImplementedException.
            switch (category)
            {
                case Category.Debug: logger.LogDebug(message); break;
                case Category.Info: logger.LogInformation(message); break;
                case Category.Warn: logger.LogWarning(message); break;
                case Category.Exception: logger.LogError(message); break;
                default: throw new NotImplementedException();
            }
        }
    }
}
