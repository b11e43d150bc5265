/*
 * Settings for the notification module; adds nothing and only passes the base POS module settings
 * on to the base constructor.
 */
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    public sealed class NotificationModuleSettings : PosModuleSettings
    {
        public NotificationModuleSettings(PosModuleSettings baseSettings)
            : base(baseSettings)
        {
        }
    }
}
