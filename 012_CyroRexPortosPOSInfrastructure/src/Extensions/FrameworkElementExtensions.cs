using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;

namespace CyroRex.Portos.POS.Infrastructure.Extensions
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Sets the view model registered under the name as the element's DataContext; in the
        /// designer, where no container exists, nothing is set.
        /// </summary>
        public static void SetDataContextIfNotInDesignMode(this FrameworkElement self, string viewModelName)
        {
            if (DesignerProperties.GetIsInDesignMode(self))
            {
                return;
            }

            self.DataContext = ServiceLocator.Current.GetInstance<object>(viewModelName);
        }
    }
}
