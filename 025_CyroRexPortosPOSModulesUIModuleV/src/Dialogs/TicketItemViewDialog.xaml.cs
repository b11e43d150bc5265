/*
 * Code-behind for a dialog that edits a ticket item through quantity, price, discount and comment
 * inputs, with numeric and QWERTY on-screen keyboards. Outside the designer, the view model comes
 * from the service locator, and its ActionHint is bound one-way onto this control. On load, the
 * inner text boxes of the four key/value controls are looked up and hooked once, and the box
 * matching the hint gets focus. A focused box has its text selected and gets the matching
 * keyboard. A change in enabled state refocuses the hinted box when needed.
 */
using System;
using CyroRex.Common.Wpf.Controls;
using CyroRex.Portos.POS.Common.Controls.Keyboards;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.TicketItemConfirmation;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for TicketItemViewDialog.xaml
    /// </summary>
    public partial class TicketItemViewDialog : UserControl
    {
        public static readonly DependencyProperty ActionHintProperty =
            DependencyProperty.Register("ActionHint", typeof(object), typeof(TicketItemViewDialog), new PropertyMetadata());
        
        public object ActionHint
        {
            get { return GetValue(ActionHintProperty); }
            set { SetValue(ActionHintProperty, value); }
        }

        public TicketItemViewDialog()
        {
            InitializeComponent();

            // In the designer the constructor stops here, so no view model is resolved, no binding
            // is set and no handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DataContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<object>("TicketItemDialogViewModel");
            // The binding has no explicit source, so it resolves against the DataContext assigned
            // just above and carries the view model's ActionHint into this control's property.
            SetBinding(ActionHintProperty,
                new Binding($"{nameof(ActionHint)}") {Mode = BindingMode.OneWay});

            Loaded += OnLoaded;
        }

        #region Private Methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the control enters the visual tree, so this flag keeps the
            // handlers from being attached more than once.
            if (!subscribedToTextBoxes)
            {
                qtyTextBox = quantityKeyValueControl.GetInnerTextBox();
                qtyTextBox.GotFocus += TextBox_GotFocus;
                qtyTextBox.IsEnabledChanged += TextBox_IsEnabledChanged;

                priceTextBox = priceKeyValueControl.GetInnerTextBox();
                priceTextBox.GotFocus += TextBox_GotFocus;
                priceTextBox.IsEnabledChanged += TextBox_IsEnabledChanged;

                discountTextBox = discountKeyValueControl.GetInnerTextBox();
                discountTextBox.GotFocus += TextBox_GotFocus;
                discountTextBox.IsEnabledChanged += TextBox_IsEnabledChanged;

                commentTextBox = commentKeyValueControl.GetInnerTextBox();
                commentTextBox.GotFocus += TextBox_GotFocus;
                commentTextBox.IsEnabledChanged += TextBox_IsEnabledChanged;

                subscribedToTextBoxes = true;
            }

            // This runs on every load, so the hinted box is focused each time the dialog is shown,
            // not just the first time.
            GetElementByActionHintOrDefault()?.Focus();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox_GotFocus((TextBox)sender, e);
        }

        private void TextBox_GotFocus(TextBox sender, RoutedEventArgs e)
        {
            sender.SelectAll();
            HandleKeyboardsVisibility(sender);
        }

        private void TextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox_IsEnabledChanged((TextBox)sender, e);
        }

        /// <summary>
        /// A disabled text box cannot take focus. When the hinted box changes enabled state and is
        /// not already focused, this gives it focus, for example once it becomes enabled after
        /// loading.
        /// </summary>
        private void TextBox_IsEnabledChanged(TextBox sender, DependencyPropertyChangedEventArgs e)
        {
            var elementByActionHintOrDefault = GetElementByActionHintOrDefault();
            if (sender == elementByActionHintOrDefault && !sender.IsFocused)
            {
                sender.Focus();
            }
        }

        private TextBox GetElementByActionHintOrDefault()
        {
            // ActionHint is cast to TicketItemActionHint. Any value outside the four handled cases
            // falls back to the quantity box.
            switch ((TicketItemActionHint)ActionHint)
            {
                case TicketItemActionHint.Quantity:
                    return qtyTextBox;
                case TicketItemActionHint.Price:
                    return priceTextBox;
                case TicketItemActionHint.Discount:
                    return discountTextBox;
                case TicketItemActionHint.Comment:
                    return commentTextBox;
                default:
                    return qtyTextBox;
            }
        }

        private void HandleKeyboardsVisibility(TextBox focusedInput)
        {
            if (focusedInput == null)
            {
                throw new ArgumentNullException(nameof(focusedInput));
            }

            // Only the comment box takes free text, so it gets the QWERTY keyboard. Quantity,
            // price and discount get the numeric pad. One keyboard is shown at a time, and it
            // targets the focused box.
            if (focusedInput != commentTextBox)
            {
                kbQwerty.Visibility = Visibility.Collapsed;
                kbNumeric.Visibility = Visibility.Visible;
                kbNumeric.TextBox = focusedInput;
            }
            else
            {
                kbNumeric.Visibility = Visibility.Collapsed;
                kbQwerty.Visibility = Visibility.Visible;
                kbQwerty.TextBox = focusedInput;
            }
        }

        #endregion Private Methods

        #region Private Fields

        private TextBox qtyTextBox;
        private TextBox priceTextBox;
        private TextBox discountTextBox;
        private TextBox commentTextBox;

        private bool subscribedToTextBoxes;

        #endregion Private Fields
    }
}
