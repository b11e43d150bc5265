/*
 * Reads the rounding threshold from the Rounding settings module and hands money amounts to the
 * shared rounding helper together with it. Rounding starts at a configured moment; before that
 * moment the helper is given a threshold of zero.
 */
using CyroRex.Math;
using CyroRex.mPOS.Core.Helpers;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal class RoundingService : IRoundingService
    {
        /// <summary>
        /// Set to true at construction only when the start moment has already passed; while it is
        /// null, each call checks the clock again.
        /// </summary>
        private readonly bool? isRoundingEnabled = null;
        private readonly DateTime enableFrom;
        private readonly decimal roundingTreshold;

        public RoundingService(IAppSettings appSettings)
        {
            if (appSettings is null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            var settings = appSettings.GetSettingsForModule("Rounding");
            roundingTreshold = settings.GetValue("RoundingTreshold", (decimal?)null) ?? 0.05m; // 0.05m

            var nullableDate = settings.GetValue("EnableFrom", (DateTime?)null);
            if (nullableDate != null)
            {
                DateTime.SpecifyKind(nullableDate.Value, DateTimeKind.Local);
            }

            enableFrom = nullableDate ?? new DateTime(2022, 7, 1, 0, 0, 0, DateTimeKind.Local);

            if (DateTime.Now > enableFrom)
            {
                isRoundingEnabled = true;
            }
        }

        /// <summary>
        /// Parses as (isRoundingEnabled ?? Now &gt; enableFrom) ? threshold : 0, so a service built
        /// before the start moment begins using the threshold once the clock passes it.
        /// </summary>
        private decimal GetRoundingTreshold() => isRoundingEnabled ?? DateTime.Now > enableFrom
            ? roundingTreshold
            : 0m;

        public Money RoundAmount(Money amount) => RoundingHelper.RoundAmount(amount, GetRoundingTreshold());

        public Money GetRoundingAmount(Money amount) => RoundingHelper.GetRoundingAmount(amount, GetRoundingTreshold());
    }
}
