using System;
using D23API.Base;
using FluentValidation;
using Newtonsoft.Json;

namespace MediaIntegration.Utils
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Base notify model class for changable objects
    /// </summary>
    /// <inheritdoc cref="System.ComponentModel.INotifyPropertyChanged"/>
    /// <inheritdoc cref="IBaseModel"/>
    public abstract class BaseNotifyDataErrorInfoModel : BaseDataErrorInfoNotifier, IBaseModel
    {
        private int _id;
        private ModelStateEnum _modelState;

        /// <inheritdoc cref="IBaseModel.Id"/>
        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get => _id;
            set
            {
                if (value == _id) return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        
        /// <inheritdoc cref="IBaseModel.ModelState"/>
        public ModelStateEnum ModelState
        {
            get => _modelState;
            set
            {
                if (value == _modelState) return;
                _modelState = value;
                OnPropertyChanged(nameof(ModelState));
            }
        }
        
        /// <inheritdoc cref="IBaseModel.ModelStateChanged"/>
        public event EventHandler<ModelStateEnum> ModelStateChanged;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="validator">Валидатор</param>
        protected BaseNotifyDataErrorInfoModel(IValidator validator)
            : this(0, validator) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор объекта в БД</param>
        /// <param name="validator">Валидатор</param>
        protected BaseNotifyDataErrorInfoModel(int id, IValidator validator)
            : base(validator) => _id = id;

        /// <inheritdoc cref="IBaseModel.ModelState"/>
        /// <param name="state">Состояние (Детали см. <see cref="ModelStateEnum"/>)</param>
        /// <param name="forced">Принудительная установка статуса модели. По умолчанию: нет.</param>
        public void SetModelState(ModelStateEnum state, bool forced = false)
        {
            if (!forced)
            {
                if (ModelState is ModelStateEnum.New or ModelStateEnum.Deleted &&
                    state is ModelStateEnum.Modified) return;
            }

            ModelState = state;
            ModelStateChanged?.Invoke(this, ModelState);
        }
    }
}
