/*
 * Shows a customer profile taken from the service event passed to the constructor, with the page
 * as its own binding context. Each time the page appears, OnAppearing rebuilds the preference
 * rows, sorts the notes and copies the memo. Each setter also raises the matching Blank flag.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Maui.Core.Extensions;
using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class CustomerDetailsPage : ContentPage, INotifyPropertyChanged
{
	public class PreferencesViewModel
	{
		public string CategoryTypeName { get; set; } = "";
		public string TypeName { get; set; } = "";
		public string DefaultValue { get; set; } = "";
	}

	readonly TechnicianServiceEventDto _se;

	readonly TechnicianCustomerProfileDto _profile;

	ObservableCollection<PreferencesViewModel> preferences;
	public bool BlankPreferences => Preferences == null || Preferences?.Count < 1;
	public ObservableCollection<PreferencesViewModel> Preferences
	{
		get => preferences;
		set
		{
			if (preferences != value)
			{
				preferences = value; 
				OnPropertyChanged();
				OnPropertyChanged(nameof(BlankPreferences)); 
			}
		}
	}

	string memo = "";
	public bool BlankMemo => string.IsNullOrEmpty(memo);
	public string Memo
	{
		get => memo;
		set
		{
			if (memo != value)
			{
				memo = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(BlankMemo));
			}
		}
	}

	ObservableCollection<TechnicianNoteItemDto> notes = new();
	public bool BlankNotes => Notes?.Count == 0 || Notes == null;
	public ObservableCollection<TechnicianNoteItemDto> Notes
	{
		get => notes;
		set
		{
			if (notes != value)
			{
				notes = value; 
				OnPropertyChanged();
				OnPropertyChanged(nameof(BlankNotes)); 
			}
		}
	}

	public CustomerDetailsPage (TechnicianServiceEventDto se)
	{
		InitializeComponent();

		_se = se;
		// A null event leaves _profile null, so OnAppearing yields no preferences, null Notes and
		// a null Memo.
		_profile = _se?.CustomerProfile;
		BindingContext = this;

		preferences = new ObservableCollection<PreferencesViewModel>();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		// Clearing first keeps repeated appearances from duplicating rows.
		preferences.Clear();
		foreach (var p in _profile?.ProfilePreferences?.ToObservableCollection() ?? new ObservableCollection<TechnicianCustomerPreferenceItemDto>())
		{
			preferences.Add(new PreferencesViewModel()
				{
					CategoryTypeName = p.CustProfilePrefTypeCategoryTypeName,
					TypeName = p.CustomerPreferenceTypeName,
					DefaultValue = p.DefaultValue
				}); 
		}

		// Reassigning the same instance fails the inequality check and raises nothing, so the two
		// calls below are what notify bindings after the in-place refill.
		Preferences = preferences;
		OnPropertyChanged(nameof(Preferences));
		OnPropertyChanged(nameof(BlankPreferences));

		// Notes are sorted by note type code. A missing profile or note list sets Notes to null,
		// which BlankNotes reports as blank.
		Notes = _profile?.Notes?.ToList().OrderBy(x => x.CustomerAccountNoteTypeCode)?.ToObservableCollection();
		Memo  = _profile?.MemoText;		
	}
}
