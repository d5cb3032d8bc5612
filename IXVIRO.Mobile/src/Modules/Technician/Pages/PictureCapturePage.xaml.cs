/*
 * Code-behind for a page where a technician views and adds photos of a service event, grouped into
 * one tile per attachment type. The constructor takes the event and its attachments, and the page
 * binds to itself. OnAppearing loads the attachment types, from the cache or else the API, builds
 * the tiles once, and sorts the event's attachments into them. TakePhotoCommand first selects a
 * tile and, on a second tap of the same tile, picks or captures a photo and uploads it. Each new
 * attachment goes into both the page's list and the tile's collection. SelectedPicType decides
 * which tile's collection SelectedAttachments exposes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using MetroLog;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using IXVIRO.Common.Enums;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Interfaces; // <- IIxviroApi
using IXVIRO.Mobile.Modules.Technician.Services; // <- IPhotoUploadService

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class PictureCapturePage : ContentPage
{
    private readonly IPhotoUploadService _uploader;
    private readonly IIxviroApi _api;
    private readonly CancellationTokenSource _cts = new();
    private Guid _id;
    /// <summary>
    /// Holds the selected tile's PictureType as an int; UpdateSelectedCollections and
    /// TakePhotoAsync compare it against (int)item.Type.
    /// </summary>
    private int SelectedPicType;


    // 🔸 All attachments of the service event
    private List<AttachmentDto> _attachments = [];
    private TechnicianServiceEventDto _se;
    private List<AttachmentTypeDto> _attachmentTypes = [];

    // ✅ Computed property for UI binding
    public bool IsNotBusy => !IsBusy;
    private ObservableCollection<AttachmentDto> _selectedAttachments = new();
    public ObservableCollection<AttachmentDto> SelectedAttachments
    {
        get => _selectedAttachments;
        private set
        {
            // Raises PropertyChanged only when a different collection instance is assigned, not
            // when items inside it change.
            if (_selectedAttachments != value)
            {
                _selectedAttachments = value;
                OnPropertyChanged(nameof(SelectedAttachments));
            }
        }
    }
    public ObservableCollection<PictureTypeItem> PictureTypes { get; } = new();
  
    public IAsyncRelayCommand<PictureTypeItem> TakePhotoCommand { get; }
    public IRelayCommand<AttachmentDto> ViewAttachmentCommand { get; }

    public PictureCapturePage(IPhotoUploadService uploader, TechnicianServiceEventDto se, IIxviroApi api)
    {
        InitializeComponent();
        BindingContext = this;

        _uploader = uploader ?? throw new ArgumentNullException(nameof(uploader));
        _api = api;
        _se = se;
        _id = _se.ServiceEventId;
        _attachments = _se?.Attachments?.ToList();
        TakePhotoCommand = new AsyncRelayCommand<PictureTypeItem>(TakePhotoAsync);

        ViewAttachmentCommand = new RelayCommand<AttachmentDto>(async attachment =>
        {
            // An attachment with neither a Url nor a ThumbnailUrl cannot be shown, so the tap is
            // ignored.
            if (attachment == null || (string.IsNullOrWhiteSpace(attachment.Url) && string.IsNullOrWhiteSpace(attachment.ThumbnailUrl)))
                return;

            try
            {
                var path = attachment.Url ?? attachment.ThumbnailUrl;

                // A path starting with "http" (which also covers https) loads from the network;
                // any other path is treated as a local file.
                ImageSource imgSource = path!.StartsWith("http")
                    ? ImageSource.FromUri(new Uri(path))
                    : ImageSource.FromFile(path);

                await Navigation.PushAsync(new ViewImagePage(imgSource));
            }
            catch (Exception ex)
            {
                // Failures while building the source or navigating are only written to the
                // console; the user sees nothing.
                Console.WriteLine("Failed to load attachment image: " + ex.Message);
            }
        });

        SelectedAttachments = new ObservableCollection<AttachmentDto>();
    }

    /// <summary>
    /// Loads the attachment types (from the cache or the API), builds the picture types
    /// and sorts the service event's attachments into them.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        IsBusy = true;
        OnPropertyChanged(nameof(IsNotBusy));

        // A non-empty cached list is used as is; a null or empty result reaches the API.
        var cached = CacheHelper.Load<List<AttachmentTypeDto>>("AttachmentTypes");

        if (cached is { Count: > 0 })
        {
            _attachmentTypes = cached;
        }
        else
        {
            // cache miss → hit API
            List<AttachmentTypeDto> list;
            try
            {
                var response = await _api.AttachmentTypeListAsync();
                list = response?.Data?.ToList() ?? [];
            }
            catch (Exception)
            {
                list = [];
            }
            // A failed or empty response is cached as an empty list, which a later visit treats
            // as a miss and retries.
            CacheHelper.Save("AttachmentTypes", list);
            _attachmentTypes = list;
        }

        // Tiles are built only on the first appearance, so returning to the page does not add
        // duplicates.
        if (PictureTypes.Count == 0)
        {
            foreach (var t in _attachmentTypes)
            {
                // code -> enum
                var named = t.Name?.Replace(" Picture", "") ?? "";

                PictureTypes.Add(new PictureTypeItem(MapCodeToEnum(t.Code), named, t.Code, t.Id));
            }
        }

        // This runs on every appearance, so the per-type collections are rebuilt from _attachments
        // each time.
        LoadServiceEventAttachments();   // populates per-type Attachments collections
        IsBusy = false;
        OnPropertyChanged(nameof(IsNotBusy));
    }

    private void LoadServiceEventAttachments()
    {
        if (_attachments != null)
        {
            // Clear all attachment collections
            foreach (var pic in PictureTypes)
                pic.Attachments.Clear();

            // Populate based on TypeCode
            foreach (var attachment in _attachments)
            {
                // Attachments with no TypeCode, or a code that matches no tile, are left out of
                // every tile.
                if (!string.IsNullOrEmpty(attachment.TypeCode))
                {
                    var typeItem = PictureTypes.FirstOrDefault(x => x.Code == attachment.TypeCode);
                    typeItem?.Attachments.Add(attachment);
                }
            }
        }

        // Update the collection of the currently selected picture type
        UpdateSelectedCollections();
    }

    /// <summary>
    /// Any code not listed, including null, falls back to Unspecified, so several types can share
    /// that enum value.
    /// </summary>
    private PictureType MapCodeToEnum(string code) => code switch
    {
        "STPIC" => PictureType.SpareTire,
        "OT" => PictureType.Other,
        "UNSPD" => PictureType.Unspecified,
        "OSPIC" => PictureType.OnSite,
        "RPPIC" => PictureType.Repair,
        "DGPIC" => PictureType.Damage,
        "LPPIC" => PictureType.LicensePlate,
        "VEPIC" => PictureType.Vehicle,
        "PTPIC" => PictureType.Parts,
        _ => PictureType.Unspecified
    };

    private void UpdateSelectedCollections()
    {
        // The first tile whose Type matches wins; if several tiles map to the same enum value,
        // only the first one's attachments are shown.
        var selectedItem = PictureTypes.FirstOrDefault(x => (int)x.Type == SelectedPicType);

        // This assigns the tile's own collection instance, so items later added to
        // item.Attachments show up in SelectedAttachments without another call. When no tile
        // matches, an empty collection is assigned instead.
        SelectedAttachments = selectedItem?.Attachments ?? [];
    }

    private async Task TakePhotoAsync(PictureTypeItem item)
    {
        if (item == null) return;
        // The type id is the tapped tile's own, so it always matches the code sent with the
        // upload.
        Guid _pictureType = item.id;
        string _pictureTypeCode = item.Code;

        // A tap on a tile that is not selected only selects it and shows its attachments. The
        // photo flow starts only when the tile tapped is already the selected one.
        if (SelectedPicType != (int)item.Type)
        {
            SelectedPicType = (int)item.Type;
            UpdateSelectedCollections();
            return;
        }

        try
        {
            // Ask permissions
            var camPerm = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
            var photoPerm = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>();
            // Only the camera result decides whether to continue, and it is checked even when the
            // user goes on to pick from the library.
            if (camPerm != PermissionStatus.Granted)
            {
                await DisplayAlert("Permissions", "Camera permission is required.", "OK");
                return;
            }

            FileResult photo = null;
            // DisplayActionSheet returns the chosen button's text, so the checks below compare
            // against those exact strings. Choosing Cancel or dismissing the sheet leaves photo
            // null.
            string source = await DisplayActionSheet("Upload a photo", "Cancel", null, "Choose from library", "Take photo");

            if (source == "Choose from library")
            {
                photo = await MediaPicker.PickPhotoAsync(); // <-- file picker
            }
            else if (source == "Take photo")
            {
                photo = await MediaPicker.CapturePhotoAsync(
                        new MediaPickerOptions
                        {
                            Title = $"{item.DisplayName}-{DateTime.UtcNow:yyyyMMdd_HHmmss}.jpg"
                        }
                );
            }

            IsBusy = true;
            OnPropertyChanged(nameof(IsNotBusy));
            // The uploader returns a success flag plus the new attachment and pic, either of which
            // may be null. The flag alone decides which alert is shown.
            var (isUploaded, addedAttachment, addedPic) = await _uploader.UploadPhotoAsync(photo, 
                                                            _pictureTypeCode, 
                                                            _pictureType, 
                                                            item.DisplayName, 
                                                            _se.ServiceEventId,
                                                            _se.CompanyCode,
                                                            _se.ServiceEventNumber.ToString());

            if (_attachments == null)
                _attachments = new List<AttachmentDto>();

            if (addedAttachment is not null)
            {
                // Adding to _attachments as well as to the tile keeps the new photo when
                // LoadServiceEventAttachments rebuilds the tiles on a later appearance.
                _attachments.Add(addedAttachment);
                item.Attachments.Add(addedAttachment);
            }

            if (addedPic is not null)
                item.Pics.Add(addedPic);

            UpdateSelectedCollections();

            if (isUploaded)
            {
                await DisplayAlert("Success", $"{item.DisplayName} photo uploaded successfully.", "OK");
            }
            else
            {
                await DisplayAlert("Error", $"Failed to upload {item.DisplayName} photo.", "OK");

            }
        }
        catch (FeatureNotSupportedException)
        {
            await DisplayAlert("Not supported", "This device does not support capturing photos.", "OK");
        }
        catch (PermissionException pex)
        {
            await DisplayAlert("Permission error", pex.Message, "OK");
        }
        catch (OperationCanceledException)
        {
            // user canceled; no-op
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(IsNotBusy));
        }
    }

}
