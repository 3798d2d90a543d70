/*
 * Backs an editor dialog that exposes two selectable lists, schedules and tariff scales, each with
 * a current selection that raises a change notification when it moves to a different item. The
 * three editor hooks inherited from BaseEditorDialogViewModel do no work here: nothing is copied
 * in, validation always passes and saving reports success. The dialog's outcome therefore rests
 * only on what the base class does with these results.
 */
using System.Collections.Generic;
using System.Windows;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using MediaIntegration.BL.Models;
using MediaIntegration.ViewModels.Dialogs;
using MediaIntegration;

namespace MediaIntegration.ViewModels.Dialogs
{
    public class ApiUserScheduleEditorDialogViewModel : BaseEditorDialogViewModel
    {
        public sealed override string WindowTitle { get; set; } = MediaIntegration.Properties.Resources.ApiUserSchedulesEditor;

        #region Fields

        private Schedule _selectedSchedule;
        private TariffScale _selectedTariffScale;

        #endregion fields

        #region Implementation of BaseEditorDialogViewModel

        protected override void ModelToViewModel()
        {

        }

        protected override bool CheckViewModel()
        {
            return true;
        }

        protected override bool ViewModelToModel()
        {
            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Equals guards against redundant notifications, so selecting the same item again, or null
        /// twice, raises nothing.
        /// </summary>
        public Schedule SelectedSchedule
        {
            get => _selectedSchedule;
            set
            {
                if (Equals(value, _selectedSchedule)) return;
                _selectedSchedule = value;
                OnPropertyChanged(nameof(SelectedSchedule));
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so a binding only sees a collection
        /// assigned before it first reads the property.
        /// </summary>
        public IEnumerable<Schedule> Schedules { get; set; }

        public TariffScale SelectedTariffScale
        {
            get => _selectedTariffScale;
            set
            {
                if (Equals(value, _selectedTariffScale)) return;
                _selectedTariffScale = value;
                OnPropertyChanged(nameof(SelectedTariffScale));
            }
        }

        public IEnumerable<TariffScale> TariffScales { get; set; }

        #endregion Properties
    }
}
