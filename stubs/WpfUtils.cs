// Stand-in for the host SDK's WpfUtils library: commands, window view models, the base view and the dialog manager.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using CommonUtils;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace WpfUtils.Notifiers
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, null) { }

        public RelayCommand(Action execute, Func<bool> can_execute) : this(_ => execute(), can_execute) { }

        public RelayCommand(Action<object> execute) : this(execute, null) { }

        private RelayCommand(Action<object> execute, Func<bool> can_execute)
        {
            _execute = execute;
            _canExecute = can_execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public class RelayCommandAsync : RelayCommand
    {
        public RelayCommandAsync(Func<Task> execute, Func<bool> can_execute)
            : base(async () =>
            {
                await execute();
                CommandManager.InvalidateRequerySuggested();
            }, can_execute)
        {
        }
    }
}

namespace WpfUtils.Windows.BaseViewModels
{
    public abstract class BaseWindowViewModel : BaseNotifier
    {
        public virtual string WindowTitle { get; set; }

        public virtual Window CurrentWindow { get; set; }

        public nint ParentWindow { get; set; }
    }
}

namespace WpfUtils.Windows.BaseViewModels.Dialogs
{
    public abstract class BaseEditorDialogViewModel : BaseWindowViewModel
    {
        protected BaseEditorDialogViewModel()
        {
            OkCommand = new RelayCommand(Ok);
            CancelCommand = new RelayCommand(() => Close(false));
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        protected abstract void ModelToViewModel();

        protected abstract bool CheckViewModel();

        protected abstract bool ViewModelToModel();

        private void Ok()
        {
            if (CheckViewModel() && ViewModelToModel()) Close(true);
        }

        private void Close(bool result)
        {
            if (CurrentWindow != null) CurrentWindow.DialogResult = result;
        }
    }
}

namespace WpfUtils.Windows.BaseViews
{
    public class BaseView : Window
    {
        public BaseView(Window owner)
        {
            Owner = owner;
            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// Whether the Enter key runs the OK command of the dialog's view model.
        /// </summary>
        public bool CanFireOkCommandOnEnterKey { get; set; } = true;

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && CanFireOkCommandOnEnterKey && DataContext is BaseEditorDialogViewModel view_model)
            {
                view_model.OkCommand.Execute(null);
            }
        }
    }
}

namespace WpfUtils.Windows.BaseViews.Dialogs
{
    public enum DialogType
    {
        Utility
    }

    public class DialogInfo
    {
        public DialogInfo(DialogType type, Func<Window> create_view, bool resizable, bool restore_window_position)
        {
            CreateView = create_view;
            Resizable = resizable;
        }

        public Func<Window> CreateView { get; }

        public bool Resizable { get; }
    }

    public abstract class BaseDialogManager
    {
        public abstract Dictionary<Type, DialogInfo> ViewInfoDictionary { get; }

        public bool? ShowDialog<T>(T dialog_view_model, nint parent_window, bool restore_window_position) where T : BaseWindowViewModel
        {
            var view = CreateView(dialog_view_model);
            new WindowInteropHelper(view).Owner = parent_window;
            return view.ShowDialog();
        }

        public bool? ShowDialog<T>(T dialog_view_model, Window parent_window, bool restore_window_position) where T : BaseWindowViewModel
        {
            var view = CreateView(dialog_view_model);
            view.Owner = parent_window;
            return view.ShowDialog();
        }

        private Window CreateView(BaseWindowViewModel view_model)
        {
            var info = ViewInfoDictionary[view_model.GetType()];
            var view = info.CreateView();
            view.DataContext = view_model;
            view.Title = view_model.WindowTitle;
            view.ResizeMode = info.Resizable ? ResizeMode.CanResize : ResizeMode.NoResize;
            view.WindowStyle = WindowStyle.ToolWindow; // every dialog here is DialogType.Utility
            view_model.CurrentWindow = view;
            return view;
        }
    }
}
