/*
 * View models for a permissions editor laid out as three checkbox rows and one grid of columns
 * keyed by media plan status. Each cell is a PermissionViewModel that raises change notices for
 * its own state. Rows and columns re-raise their Permissions property when their collection
 * reports a change. PermissionsViewModel in turn re-raises the name of whichever row or grid
 * changed, so a view bound to a top-level property is told to refresh when anything inside it
 * changes.
 */
using System.Collections.Generic;
using CommonUtils;
using CommonUtils.Collections;
using MediaIntegration.BL;
using MediaIntegration.BL.Models.Enums;
using MediaIntegration.Properties;

namespace MediaIntegration.ViewModels.Permissions
{
	public class PermissionsViewModel : BaseNotifier
	{
		private PermissionRowViewModel _createMediaPlanPermissionsRow;
		private PermissionRowViewModel _modifyMediaPlanPermissionsRow;
		private PermissionRowViewModel _modifyMediaPlanSpotsPermissionsRow;
		private PermissionGridViewModel _changeMediaPlanStatusPermissionsGrid;
		

		/// <summary>
		/// Each of the four setters below follows one pattern: ignore an equal value, detach the
		/// handler from the old child, store the new one, attach to it, then notify.
		/// </summary>
		public PermissionRowViewModel CreateMediaPlanPermissionsRow
		{
			get { return _createMediaPlanPermissionsRow; }
			set
			{
				if (Equals(value, _createMediaPlanPermissionsRow)) return;
				// Detaching stops a replaced row from still raising notices on this object and
				// from staying reachable through the handler.
				if (_createMediaPlanPermissionsRow != null)
				{
					_createMediaPlanPermissionsRow.PropertyChanged -= CreateMediaPlanPermissionsRowPropertyChanged;
				}

				_createMediaPlanPermissionsRow = value;

				// A null value is allowed and simply leaves nothing subscribed.
				if (_createMediaPlanPermissionsRow != null)
				{
					_createMediaPlanPermissionsRow.PropertyChanged += CreateMediaPlanPermissionsRowPropertyChanged;
				}

				OnPropertyChanged(nameof(CreateMediaPlanPermissionsRow));
			}
		}

		public PermissionRowViewModel ModifyMediaPlanPermissionsRow
		{
			get
			{
				return _modifyMediaPlanPermissionsRow;
			}
			set
			{
				if (Equals(value, _modifyMediaPlanPermissionsRow)) return;
				if (_modifyMediaPlanPermissionsRow != null)
				{
					_modifyMediaPlanPermissionsRow.PropertyChanged -= ModifyMediaPlanPermissionsRowPropertyChanged;
				}

				_modifyMediaPlanPermissionsRow = value;

				if (_modifyMediaPlanPermissionsRow != null)
				{
					_modifyMediaPlanPermissionsRow.PropertyChanged += ModifyMediaPlanPermissionsRowPropertyChanged;
				}

				OnPropertyChanged(nameof(ModifyMediaPlanPermissionsRow));
			}
		}

		public PermissionRowViewModel ModifyMediaPlanSpotsPermissionsRow
		{
			get
			{
				return _modifyMediaPlanSpotsPermissionsRow;
			}
			set
			{
				if (Equals(value, _modifyMediaPlanSpotsPermissionsRow)) return;
				if (_modifyMediaPlanSpotsPermissionsRow != null)
				{
					_modifyMediaPlanSpotsPermissionsRow.PropertyChanged -= ModifyMediaPlanSpotsPermissionsRowPropertyChanged;
				}

				_modifyMediaPlanSpotsPermissionsRow = value;

				if (_modifyMediaPlanSpotsPermissionsRow != null)
				{
					_modifyMediaPlanSpotsPermissionsRow.PropertyChanged += ModifyMediaPlanSpotsPermissionsRowPropertyChanged;
				}

				OnPropertyChanged(nameof(ModifyMediaPlanSpotsPermissionsRow));
			}
		}

		public PermissionGridViewModel ChangeMediaPlanStatusPermissionsGrid
		{
			get
			{
				return _changeMediaPlanStatusPermissionsGrid;
			}
			set
			{
				if (Equals(value, _changeMediaPlanStatusPermissionsGrid)) return;
				if (_changeMediaPlanStatusPermissionsGrid != null)
				{
					_changeMediaPlanStatusPermissionsGrid.PropertyChanged -= ChangeMediaPlanStatusPermissionsGridPropertyChanged;
				}

				_changeMediaPlanStatusPermissionsGrid = value;

				if (_changeMediaPlanStatusPermissionsGrid != null)
				{
					_changeMediaPlanStatusPermissionsGrid.PropertyChanged += ChangeMediaPlanStatusPermissionsGridPropertyChanged;
				}

				OnPropertyChanged(nameof(ChangeMediaPlanStatusPermissionsGrid));
			}
		}

		/// <summary>
		/// Whatever property the row raised, the parent reports the whole row as changed, so the
		/// event args are not inspected.
		/// </summary>
		private void CreateMediaPlanPermissionsRowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(CreateMediaPlanPermissionsRow));
		}

		private void ModifyMediaPlanPermissionsRowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(ModifyMediaPlanPermissionsRow));
		}
		private void ModifyMediaPlanSpotsPermissionsRowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(ModifyMediaPlanSpotsPermissionsRow));
		}
		private void ChangeMediaPlanStatusPermissionsGridPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(ChangeMediaPlanStatusPermissionsGrid));
		}
	}

	/// <summary>
	/// One column of the status grid, holding the status it belongs to and its cells.
	/// </summary>
	public class PermissionColumnViewModel : BaseNotifier
	{
		/// <summary>
		/// Fixed size values, 20 high and 80 wide, exposed for binding.
		/// </summary>
		public int Height => 20;

		public MediaPlanStatus Status { get; set; }
		public TrulyObservableCollection<PermissionViewModel> Permissions { get; set; }

		public int Width => 80;
		public PermissionColumnViewModel()
		{
			Permissions = new TrulyObservableCollection<PermissionViewModel>();
			// Any add, remove or reported change in the cells is raised as a change of Permissions
			// itself.
			Permissions.CollectionChanged += (s, a) =>
			{
				OnPropertyChanged(nameof(Permissions));
			};
		}
	}
	/// <summary>
	/// Grid of status columns under the localized change-status header.
	/// </summary>
	public class PermissionGridViewModel : BaseNotifier
	{
		public int Height => 20;

		public string Header => Resources.ChangeMediaPlanStatus;
		public TrulyObservableCollection<PermissionColumnViewModel> PermissionColumns { get; set; }
		/// <summary>
		/// Read from PermissionsFactory on each access, not stored.
		/// </summary>
		public IEnumerable<MediaPlanStatus> Statuses => PermissionsFactory.SameMediaPlannerOrderStatuses;

		public PermissionGridViewModel()
		{
			PermissionColumns = new TrulyObservableCollection<PermissionColumnViewModel>();
			// Column changes bubble up the same way as changes to a row's cells.
			PermissionColumns.CollectionChanged += (s, a) =>
			{
				OnPropertyChanged(nameof(PermissionColumns));
			};
		}
	}
	/// <summary>
	/// A single labelled row of permission cells.
	/// </summary>
	public class PermissionRowViewModel : BaseNotifier
	{
		public string Header { get; set; }
		public TrulyObservableCollection<PermissionViewModel> Permissions { get; set; }
		public PermissionRowViewModel()
		{
			Permissions = new TrulyObservableCollection<PermissionViewModel>();
			Permissions.CollectionChanged += (s, a) =>
			{
				OnPropertyChanged(nameof(Permissions));
			};
		}
	}
	/// <summary>
	/// A single permission cell; each setter skips unchanged values, so bindings are notified only
	/// on real changes.
	/// </summary>
	public class PermissionViewModel : BaseNotifier
	{
		private MediaPlanStatus _status;
		private bool _isChecked;
		private bool _isEnabled;
		private string _toolTip;

		public int Width => 80;
		public int Height => 20;
		public MediaPlanStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				if (value == _status) return;
				_status = value;
				OnPropertyChanged(nameof(Status));
			}
		}
		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (value == _isChecked) return;
				_isChecked = value;
				OnPropertyChanged(nameof(IsChecked));
			}
		}
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (value == _isEnabled) return;
				_isEnabled = value;
				OnPropertyChanged(nameof(IsEnabled));
			}
		}
		public string ToolTip
		{
			get
			{
				return _toolTip;
			}
			set
			{
				// Strings compare by value here, so assigning an equal string raises nothing.
				if (value == _toolTip) return;
				_toolTip = value;
				OnPropertyChanged(nameof(ToolTip));
			}
		}
		
	}
}
