using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Converters;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Validation;
using FluentValidation;

namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification, and proxy properties that raise
    /// their change when a property of a model they show changes (MapProperty).
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyPropertyChanging, IDataErrorInfo
    {
        private readonly PropertyProxyMap propertyProxyMap = new PropertyProxyMap();
        private readonly HashSet<INotifyPropertyChanged> boundSources = new HashSet<INotifyPropertyChanged>();
        private readonly IValidator validator;
        private IInteractionService interactivity;
        private string errorMessage;

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// The validator checks this view model; its errors show on the properties they name.
        /// </summary>
        protected ViewModelBase(IValidator validator)
        {
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// The interaction service of the application, taken from the service locator on first use.
        /// </summary>
        protected IInteractionService Interactivity
        {
            get => interactivity ?? (interactivity = ServiceLocator.Current.GetInstance<IInteractionService>());
            set => interactivity = value;
        }

        #region Validation

        /// <summary>
        /// A message to show, such as the error of the last failed action.
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetValue(ref errorMessage, value);
        }

        public bool HasErrors => Validate().HasErrors;

        public bool IsValid => !HasErrors;

        public string Error => string.Join(Environment.NewLine, Validate().Errors.Select(e => e.ErrorMessage));

        public string this[string columnName] => string.Join(Environment.NewLine, Validate(columnName).Errors.Select(e => e.ErrorMessage));

        protected void ClearErrorMessage()
        {
            ErrorMessage = null;
        }

        public virtual ValidationResult Validate()
        {
            if (validator is null)
                return ValidationResult.Create(null);

            var result = validator.Validate(new ValidationContext<object>(this));
            return ValidationResult.Create(result.Errors.Select(e => new MemberValidationFailure(e.PropertyName, e.ErrorMessage)));
        }

        public virtual ValidationResult Validate(string propertyName)
        {
            return ValidationResult.Create(Validate().Errors.Where(e => e.PropertyName == propertyName));
        }

        #endregion

        #region Property change

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs; returns whether it did.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            RaisePropertyChanging(propertyName);
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetValue<T, TProperty>(ref T field, T value, Expression<Func<TProperty>> property)
        {
            return SetValue(ref field, value, GetPropertyName(property));
        }

        /// <summary>
        /// As SetValue; when the value changed, the handler gets the old and the new value.
        /// </summary>
        protected bool SetValueAndReturnIfChanged<T>(ref T field, T value, Action<T, T> changed, [CallerMemberName] string propertyName = null)
        {
            var oldValue = field;
            if (!SetValue(ref field, value, propertyName))
                return false;

            changed?.Invoke(oldValue, value);
            return true;
        }

        /// <summary>
        /// As SetValue; when the value changed, the event handler is raised with the new value.
        /// </summary>
        protected bool SetValueAndReturnIfChanged<T>(ref T field, T value, EventHandler<T> changed, [CallerMemberName] string propertyName = null)
        {
            if (!SetValue(ref field, value, propertyName))
                return false;

            changed?.Invoke(this, value);
            return true;
        }

        protected void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(this, propertyName);
        }

        protected void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            RaisePropertyChanged(GetPropertyName(property));
        }

        /// <summary>
        /// An empty property name tells listeners that every property may have changed.
        /// </summary>
        protected void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Raises PropertyChanged of this view model; sender is the object whose change caused it,
        /// this view model or a mapped model.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string GetPropertyName<TProperty>(Expression<Func<TProperty>> property)
        {
            return (property?.Body as MemberExpression)?.Member.Name ?? throw new ArgumentException("A property access is expected.", nameof(property));
        }

        #endregion

        #region Text of model amounts

        // An amount of the model is edited as text: the field keeps the text as typed (null means
        // "format it from the model again"), and text that converts to a number is written to the
        // model at once.

        protected string GetMoneyAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Money>> property, [CallerMemberName] string propertyName = null)
            => GetAmountText(ref field, model, property, m => m.Amount.ToString("0.00", CultureInfo.CurrentCulture));

        protected string GetMoneyAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Money>> property, ValueConverter<string, decimal> converter)
            => GetMoneyAmount(ref field, model, property);

        protected void SetMoneyAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Money>> property, string value, [CallerMemberName] string propertyName = null)
            => SetMoneyAmount(ref field, model, property, value, ValueConverters.StringToDecimalValueConverter, propertyName);

        protected void SetMoneyAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Money>> property, string value, ValueConverter<string, decimal> converter, [CallerMemberName] string propertyName = null)
            => SetAmountText(ref field, model, property, value, converter, (m, amount) => new Money(amount, m.CurrencyLabel), propertyName);

        protected string GetQuantityAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Quantity>> property, [CallerMemberName] string propertyName = null)
            => GetAmountText(ref field, model, property, q => q.Amount.ToString("0.##########", CultureInfo.CurrentCulture));

        protected string GetQuantityAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Quantity>> property, ValueConverter<string, decimal> converter)
            => GetQuantityAmount(ref field, model, property);

        protected void SetQuantityAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Quantity>> property, string value, [CallerMemberName] string propertyName = null)
            => SetQuantityAmount(ref field, model, property, value, ValueConverters.StringToDecimalValueConverter, propertyName);

        protected void SetQuantityAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, Quantity>> property, string value, ValueConverter<string, decimal> converter, [CallerMemberName] string propertyName = null)
            => SetAmountText(ref field, model, property, value, converter, (q, amount) => new Quantity(amount, q.Unit), propertyName);

        protected string GetValue<TModel>(ref string field, TModel model, Expression<Func<TModel, decimal>> property, [CallerMemberName] string propertyName = null)
            => GetAmountText(ref field, model, property, d => d.ToString("0.##########", CultureInfo.CurrentCulture));

        protected string GetValue<TModel>(ref string field, TModel model, Expression<Func<TModel, decimal>> property, ValueConverter<string, decimal> converter)
            => GetValue(ref field, model, property);

        protected void SetValue<TModel>(ref string field, TModel model, Expression<Func<TModel, decimal>> property, string value, [CallerMemberName] string propertyName = null)
            => SetValue(ref field, model, property, value, ValueConverters.StringToDecimalValueConverter, propertyName);

        protected void SetValue<TModel>(ref string field, TModel model, Expression<Func<TModel, decimal>> property, string value, ValueConverter<string, decimal> converter, [CallerMemberName] string propertyName = null)
            => SetAmountText(ref field, model, property, value, converter, (d, amount) => amount, propertyName);

        protected string GetMoneyInfoAmount<TModel>(ref string field, TModel model, Expression<Func<TModel, MoneyInfo>> property, [CallerMemberName] string propertyName = null)
            => GetAmountText(ref field, model, property, m => m.Amount.ToString("0.00", CultureInfo.CurrentCulture));

        /// <summary>
        /// Keeps the text; when it converts, moneyInfo gets the new amount in its own currency.
        /// </summary>
        protected void SetMoneyInfoAmount(ref string field, ref MoneyInfo moneyInfo, string value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            var converter = ValueConverters.StringToDecimalValueConverter;
            if (converter.CanConvert(value, CultureInfo.CurrentCulture))
                moneyInfo = new MoneyInfo(converter.Convert(value, CultureInfo.CurrentCulture), moneyInfo.CurrencyLabel);

            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Writes the value to the model's property, and raises the change of this view model's
        /// property when it differs.
        /// </summary>
        protected bool SetProperty<TModel, TValue>(TModel model, Expression<Func<TModel, TValue>> property, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (model == null)
                return false;

            if (EqualityComparer<TValue>.Default.Equals(property.Compile()(model), value))
                return false;

            RaisePropertyChanging(propertyName);
            GetPropertyInfo(property).SetValue(model, value);
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string GetAmountText<TModel, TValue>(ref string field, TModel model, Expression<Func<TModel, TValue>> property, Func<TValue, string> format)
        {
            if (field == null && model != null)
                field = format(property.Compile()(model));

            return field;
        }

        private void SetAmountText<TModel, TValue>(ref string field, TModel model, Expression<Func<TModel, TValue>> property, string value,
            ValueConverter<string, decimal> converter, Func<TValue, decimal, TValue> withAmount, string propertyName)
        {
            RaisePropertyChanging(propertyName);
            field = value;

            if (model != null && converter.CanConvert(value, CultureInfo.CurrentCulture))
            {
                var amount = converter.Convert(value, CultureInfo.CurrentCulture);
                GetPropertyInfo(property).SetValue(model, withAmount(property.Compile()(model), amount));
                // The model raised its own change, which may have cleared the text; keep the
                // text as typed.
                field = value;
            }

            RaisePropertyChanged(propertyName);
        }

        private static PropertyInfo GetPropertyInfo<TModel, TValue>(Expression<Func<TModel, TValue>> property)
        {
            return ((property?.Body as MemberExpression)?.Member as PropertyInfo) ?? throw new ArgumentException("A property access is expected.", nameof(property));
        }

        #endregion

        #region Property proxies

        /// <summary>
        /// A change of source's property is raised as a change of this view model's
        /// propertyProxyName (by default the same name).
        /// </summary>
        protected void MapProperty(object source, string propertyName, string propertyProxyName = null)
        {
            propertyProxyMap.Add(source, propertyName, propertyProxyName ?? propertyName);
            Bind(source);
        }

        /// <summary>
        /// Maps every public property of source to the property of the same name here.
        /// </summary>
        protected void MapAllProperties(object source)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            foreach (var property in source.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                MapProperty(source, property.Name);
        }

        protected void UnMapAllProperties(object source)
        {
            propertyProxyMap.RemoveAll(source);
        }

        /// <summary>
        /// Starts relaying the changes of source through its mapped proxies.
        /// </summary>
        protected void Bind(object source)
        {
            if (source is INotifyPropertyChanged notifying && boundSources.Add(notifying))
                notifying.PropertyChanged += Source_PropertyChanged;
        }

        protected void UnBind(object source)
        {
            if (source is INotifyPropertyChanged notifying && boundSources.Remove(notifying))
                notifying.PropertyChanged -= Source_PropertyChanged;
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                if (propertyProxyMap.HasProxies(sender))
                    OnPropertyChanged(sender, e.PropertyName);
                return;
            }

            foreach (var proxyName in propertyProxyMap.GetPropertyProxyNames(sender, e.PropertyName))
                OnPropertyChanged(sender, proxyName);
        }

        #endregion
    }
}
