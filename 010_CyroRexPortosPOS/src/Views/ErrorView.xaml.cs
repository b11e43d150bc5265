/*
 * Displays an exception by making it the view's data context, so the XAML binds directly to its
 * properties.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CyroRex.Portos.POS.Views
{
    public partial class ErrorView : UserControl
    {
        public ErrorView(Exception e)
        {
            InitializeComponent();
            DataContext = e;
        }
    }
}
