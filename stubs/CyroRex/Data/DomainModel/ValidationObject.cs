// Stand-in for the maker's CyroRex.Data.DomainModel.ValidationObject: a notification object checked by its validator.
using System;
using System.ComponentModel;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;

namespace CyroRex.Data.DomainModel
{
    public abstract class ValidationObject : NotificationObject, IDataErrorInfo
    {
        private readonly IValidator validator;

        protected ValidationObject(IValidator validator)
        {
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        public string Error => string.Join(Environment.NewLine, Validate().Errors.Select(e => e.ErrorMessage));

        public string this[string columnName] => string.Join(Environment.NewLine,
            Validate().Errors.Where(e => e.PropertyName == columnName).Select(e => e.ErrorMessage));

        private ValidationResult Validate()
        {
            return validator.Validate(new ValidationContext<object>(this));
        }
    }
}
