/*
 * Serves as a serializable base for models that raise PropertyChanged, and keeps a per-property
 * store of error messages. AddModelError replaces a property's messages with a single message and
 * then announces a change to HasErrors. HasErrors, GetErrors and Validate read or reset that
 * store. RaisePropertyChanged accepts either a name string or a lambda such as () => HasErrors,
 * from which GetPropertyName extracts the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Collections;


namespace DataModel.Models
{
    [Serializable()]
    public class ModelBaseClass : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The error store is not serialized, so a deserialized instance holds null here.
        /// HasErrors, Validate, GetErrors and AddModelError check for that.
        /// </summary>
        [NonSerialized()] protected Dictionary<string, IEnumerable<string>> controlErrorMessage = new Dictionary<string, IEnumerable<string>>();

        /// <summary>
        /// True only if at least one property holds at least one message; a key that maps to an
        /// empty list does not count.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (controlErrorMessage == null) return false;
                return controlErrorMessage.Values.Any(v => v.Any());
            }
        }

        /// <summary>
        /// Resets the store, creating it when it is null after deserialization; this raises no
        /// change notification.
        /// </summary>
        public void Validate()
        {
            if (controlErrorMessage == null)
                controlErrorMessage = new Dictionary<string, IEnumerable<string>>();
            controlErrorMessage.Clear();
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Returns null, not an empty sequence, for a null name, a missing store or a property
            // that has no entry.
            if (propertyName == null || controlErrorMessage == null || controlErrorMessage.ContainsKey(propertyName) == false) return null;
            return controlErrorMessage[propertyName];
        }

        public void AddModelError(string propertyName, string errorMessage)
        {
            if (controlErrorMessage == null)
                controlErrorMessage = new Dictionary<string, IEnumerable<string>>();
            // Any earlier messages for the property are discarded, so each property keeps only the
            // latest message.
            if (controlErrorMessage.ContainsKey(propertyName)) controlErrorMessage.Remove(propertyName);
            controlErrorMessage.Add(propertyName, new[] {errorMessage});
            RaisePropertyChanged(() => HasErrors);
        }

        /// <summary>
        /// Recomputes one property's errors from its ValidationAttributes and stores the list of
        /// failing messages. When every attribute passes, an empty list is stored, so the key
        /// remains present but HasErrors ignores it.
        /// </summary>
        private void ValidateModelProperty(object value, PropertyInfo propertyInfo)
        {
            if (controlErrorMessage.ContainsKey(propertyInfo.Name))
                controlErrorMessage.Remove(propertyInfo.Name);

            var errorMessages =
                propertyInfo.GetCustomAttributes(true).OfType<ValidationAttribute>().Where(
                    validationAttribute => !validationAttribute.IsValid(value)).Select(
                        validationAttribute => validationAttribute.FormatErrorMessage(string.Empty)).ToList();

            controlErrorMessage.Add(propertyInfo.Name, errorMessages);
        }

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                var propertyName = GetPropertyName(propertyExpression);

                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Accepts only a lambda whose body is a plain property access. () =&gt; HasErrors yields
        /// "HasErrors". A field access yields a MemberExpression whose member is not a
        /// PropertyInfo, which gives "Argument is not a property". A value-type property boxed as
        /// Func&lt;object&gt; has a Convert body, which gives "Invalid argument".
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");

            var body = propertyExpression.Body as MemberExpression;

            if (body == null)
                throw new ArgumentException("Invalid argument", "propertyExpression");

            var property = body.Member as PropertyInfo;

            if (property == null)
                throw new ArgumentException("Argument is not a property", "propertyExpression");

            return property.Name;
        }
    }
}
