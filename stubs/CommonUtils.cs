// Stand-in for the host SDK's CommonUtils library: notifiers, base models, collections and log helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using D23API.Base;

namespace CommonUtils
{
    public abstract class BaseNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}

namespace CommonUtils.ModelProviders
{
    public abstract class BaseModel : BaseNotifier, IBaseModel
    {
        private int _id;
        private ModelStateEnum _modelState;

        public int Id
        {
            get => _id;
            set
            {
                if (value == _id) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        public ModelStateEnum ModelState
        {
            get => _modelState;
            set
            {
                if (value == _modelState) return;
                _modelState = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler<ModelStateEnum> ModelStateChanged;

        /// <summary>
        /// A new or deleted model stays so when it is asked to become modified.
        /// </summary>
        public void SetModelState(ModelStateEnum state, bool notify = true)
        {
            if (ModelState is ModelStateEnum.New or ModelStateEnum.Deleted && state is ModelStateEnum.Modified) return;

            ModelState = state;
            if (notify) ModelStateChanged?.Invoke(this, ModelState);
        }
    }

    public abstract class BaseNamedModel : BaseModel
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }
    }
}

namespace CommonUtils.Collections
{
    /// <summary>
    /// An observable collection that also raises CollectionChanged (as Reset, so a bound list keeps its selection)
    /// when a property of one of its items changes.
    /// </summary>
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection() { }

        public TrulyObservableCollection(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            if (item != null) item.PropertyChanged += ItemPropertyChanged;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Unsubscribe(this[index]);
            if (item != null) item.PropertyChanged += ItemPropertyChanged;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) Unsubscribe(item);
            base.ClearItems();
        }

        private void Unsubscribe(T item)
        {
            if (item != null) item.PropertyChanged -= ItemPropertyChanged;
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public static class CollectionExtensions
    {
        public static TrulyObservableCollection<T> ToTrulyObservableCollection<T>(this IEnumerable<T> items)
            where T : INotifyPropertyChanged => new TrulyObservableCollection<T>(items);
    }

    public static class FamilyListsHelper
    {
        /// <summary>
        /// Hands each parent the list of the children with its key (an empty list where there are none).
        /// </summary>
        public static void CombineChildrenToParents<TParent, TChild, TKey>(
            IEnumerable<TParent> parents,
            IEnumerable<TChild> children,
            Func<TParent, TKey> parent_key,
            Func<TChild, TKey> child_key,
            Action<TParent, List<TChild>> set_children)
        {
            var by_key = children.ToLookup(child_key);
            foreach (var parent in parents)
            {
                set_children(parent, by_key[parent_key(parent)].ToList());
            }
        }
    }
}

namespace CommonUtils.Log.Helpers
{
    public static class ExceptionExpander
    {
        /// <summary>
        /// The messages of the exception and of its inner ones, with the stack.
        /// </summary>
        public static string Expand(Exception ex)
        {
            if (ex == null) return null;

            var messages = new List<string>();
            for (var e = ex; e != null; e = e.InnerException)
            {
                messages.Add($"{e.GetType().Name}: {e.Message}");
            }

            return string.Join(" ---> ", messages) + Environment.NewLine + ex.StackTrace;
        }
    }
}
