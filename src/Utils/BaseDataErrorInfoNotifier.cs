using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonUtils;
using FluentValidation;
using FluentValidation.Results;

namespace MediaIntegration.Utils
{
    /// <summary>
    /// Пользовательский класс, реализующий уведомлениие об изменении свойств.
    /// Во вьюху гнать не внутри, как раньше, а только результат
    /// Use as TDataErrorInfo
    /// </summary>
    public abstract class BaseDataErrorInfoNotifier : BaseNotifier, INotifyDataErrorInfo
    {
        private readonly IValidator _validator;

        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        /// <summary>
        /// Validation result
        /// </summary>
        private ValidationResult ValidationResult => _validator.Validate(new ValidationContext<object>(this));

        /// <summary>
        /// Показать ошибки для навзвания свойства
        /// </summary>
        /// <param name="property_name">Название свойства</param>
        /// <returns>Ошибка</returns>
        public IEnumerable GetErrors(string property_name)
        {
            if (!HasErrors) yield break;

            foreach (var f in ValidationResult.Errors)
                if (f.PropertyName == property_name)
                    yield return f.ErrorMessage;
        }

        /// <summary>
        /// Все ошибки валидации
        /// </summary>
        public string GetAllErrors => ValidationResult.ToString();

        /// <summary>
        /// Есть ли проблемы с валидацией
        /// </summary>
        public bool HasErrors => !ValidationResult.IsValid;

        /// <summary>
        /// Регистрация об появлении ошибок
        /// </summary>
        /// <param name="property_name">Название свойства</param>
        public void OnErrorsChanged([CallerMemberName] string? property_name = null)
        {
            var args = new DataErrorsChangedEventArgs(property_name);
            ErrorsChanged?.Invoke(this, args);
        }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        protected BaseDataErrorInfoNotifier(IValidator validator) => _validator = validator;
    }
}
