/*
 * Displays a module loading failure, binding to itself for the exception and a message flattened
 * from its inner exceptions. When a module initialization error was caused by a Unity resolution
 * failure, the message starts below both wrappers, at the exception inside the
 * ResolutionFailedException. In every other case, including a missing inner exception at either
 * level, it starts at the given exception.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Unity;
using Prism.Modularity;

using CyroRex.Portos.POS.Common.Extensions;

namespace CyroRex.Portos.POS.Views
{
    /// <summary>
    /// Interaction logic for ModuleLoadingErrorView.xaml
    /// </summary>
    public partial class ModuleLoadingErrorView : UserControl
    {
        public ModuleLoadingErrorView(ModularityException ex)
        {
            InitializeComponent();

            DataContext = this;

            Exception = ex;

            if (ex is ModuleInitializeException moduleInitializeExeption &&
                moduleInitializeExeption.InnerException != null)
            {
                if (moduleInitializeExeption.InnerException is ResolutionFailedException resolutionFailedException &&
                    resolutionFailedException.InnerException != null)
                {
                    FlattenedMessage = resolutionFailedException.InnerException.FlattenErrorMessageFromInnerExceptions();
                    return;
                }
            }

            FlattenedMessage = ex.FlattenErrorMessageFromInnerExceptions();
        }

        public ModularityException Exception { get; }

        public string FlattenedMessage { get; }
    }
}
