/*
 * Holds view name constants; nameof makes each value equal its own identifier, so ToastView holds
 * the text "ToastView".
 */
namespace CyroRex.Portos.POS.Modules.InteractionModule.Resources
{
    internal class ViewNames
	{
		internal const string ActivityView = nameof(ActivityView);
		internal const string ProgressActivityView = nameof(ProgressActivityView);
		internal const string NotificationView = nameof(NotificationView);
		internal const string ConfirmationView = nameof(ConfirmationView);
		internal const string MessageBoxView = nameof(MessageBoxView);
		internal const string SelectionView = nameof(SelectionView);
		internal const string ToastView = nameof(ToastView);
	}
}
