/*
 * Adds IDataErrorInfo validation and Save/Cancel commands to a dirty-tracking view model. At
 * construction it reflects over the runtime type's public properties and caches the
 * ValidationAttribute list and a value getter for each property that has any attributes. Derived
 * classes then register custom validators by property name through AddValidator. The indexer
 * answers per-property errors for bindings, while Error, IsValid and the Save command's condition
 * use the full list built by GetValidationErrors. MustValidate switches all of it off at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Management.MMC.UI.Validation;
using WELVALIA.Utilities.Meta;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public abstract class ValidatedViewModel : DirtyViewModel, IDataErrorInfo
    {
        private bool _mustValidate = true;
        public bool MustValidate
        {
            get { return _mustValidate; }
            set
            {
                _mustValidate = value;
                // Raising a change for all properties makes bindings query the indexer again, so
                // error marks appear or vanish at once.
                NotifyAll();
            }
        }

        private Dictionary<string, Func<ValidatedViewModel, object>> _propertyGetters = new Dictionary<string, Func<ValidatedViewModel, object>>();
        private Dictionary<string, ValidationAttribute[]> _validationAttributes = new Dictionary<string, ValidationAttribute[]>();
        private Dictionary<string, ICustomValidator> _customValidators = new Dictionary<string, ICustomValidator>();

        public RelayCommand SaveCommand { get; protected set; }
        public RelayCommand CancelCommand { get; protected set; }

        public event EventHandler OnSave;
        public event EventHandler OnCancel;

        protected ValidatedViewModel()
        {
            // The second delegate of each command is its condition: Save needs unsaved changes
            // that pass validation, and Cancel needs only unsaved changes. Both raise events for
            // the owner to handle.
            SaveCommand = new RelayCommand(() => RaiseEvent(OnSave), () => IsDirty && IsValid);
            CancelCommand = new RelayCommand(() => RaiseEvent(OnCancel), () => IsDirty);

            SetupValidation();
        }

        private void SetupValidation()
        {
            // GetType returns the derived type, so its attributed properties are found even though
            // this runs in the base constructor.
            var properties = GetType().GetProperties();
            _validationAttributes = properties.Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, p => GetValidations(p));
            _propertyGetters = properties.Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, p => GetValueGetter(p));
        }

        public string this[string propertyName]
        {
            get
            {
                // Attribute validation comes first: a property with attributes returns its first
                // failing message, or null when all pass, and its custom validator is not
                // consulted here. Other properties fall back to their custom validator, and
                // anything else yields an empty string.
                if (MustValidate)
                {
                    if (_propertyGetters.ContainsKey(propertyName))
                    {
                        var value = _propertyGetters[propertyName](this);
                        var errors = _validationAttributes[propertyName].Where(v => !v.IsValid(value)).Select(v => v.ErrorMessage);
                        return errors.FirstOrDefault();
                    }
                    if (_customValidators.ContainsKey(propertyName) && !_customValidators[propertyName].IsValid)
                    {
                        return _customValidators[propertyName].ErrorMessage;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// First error across all properties, null when there are none, and empty when validation
        /// is off.
        /// </summary>
        public string Error => MustValidate ? GetValidationErrors().FirstOrDefault() : string.Empty;

        public bool IsValid => !MustValidate || GetValidationErrors().Count == 0;

        /// <summary>
        /// Only a plain member access such as () =&gt; Name is accepted. The member name becomes
        /// the key, so a later call for the same name replaces the earlier validator.
        /// </summary>
        public void AddValidator<T>(Expression<Func<T>> propertyExpression, ICustomValidator validator)
        {
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Expression contains no Member", "propertyExpression");
            }

            string propertyName = memberExpression.Member.Name;
            _customValidators[propertyName] = validator;
        }

        private List<string> GetValidationErrors()
        {
            var errors = new List<string>();
            foreach (var propValidator in _validationAttributes)
            {
                // Every failing attribute adds its own message, so one property can contribute
                // several errors.
                errors.AddRange(propValidator.Value.Where(v => !v.IsValid(_propertyGetters[propValidator.Key](this))).Select(v => v.ErrorMessage));
            }
            foreach (var validator in _customValidators)
            {
                var customValidator = validator.Value;
                if (!customValidator.IsValid)
                {
                    errors.Add(customValidator.ErrorMessage);
                }
            }

            return errors;
        }

        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            // Ordered attributes come first, sorted by Order, followed by the rest in the order
            // reflection returns them. For example, Order 2, unordered, Order 1 becomes Order 1,
            // Order 2, unordered. List.Sort is not stable, so attributes with equal Order values
            // may swap.
            var validations = ((ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true));
            if (validations.Length > 0)
            {
                var orderedValidations = validations
                    .Where(attribute => attribute.GetType().IsImplementationOf(typeof(IOrderedValidationAttribute)))
                    .Cast<IOrderedValidationAttribute>().ToList();
                orderedValidations.Sort((IOrderedValidationAttribute a1, IOrderedValidationAttribute a2) => a1.Order.CompareTo(a2.Order));
                var result = orderedValidations.Cast<ValidationAttribute>().ToList();
                result.AddRange(validations.Where(va => !va.GetType().IsImplementationOf(typeof(IOrderedValidationAttribute))));
                return result.ToArray();
            }
            return new ValidationAttribute[0];
        }

        private Func<ValidatedViewModel, object> GetValueGetter(PropertyInfo property)
        {
            // Reads the property through reflection on every call instead of storing a value.
            return vm => property.GetValue(vm, null);
        }
    }
}
