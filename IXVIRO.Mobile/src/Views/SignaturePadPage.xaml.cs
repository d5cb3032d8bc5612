/*
 * Collects a printed name and a finger-drawn signature for a service event and uploads them. Touch
 * handlers build each stroke point by point, showing it through the drawable's TempStroke while
 * dragging and committing it to Strokes on release; the drawable reads both whenever the pad is
 * invalidated. Saving checks the name and strokes, renders them onto a white bitmap sized to the
 * pad, base64-encodes it into a SignatureCreateDto, sends it through the API, and pops the page on
 * success. The page is its own binding context, and its setters re-announce dependent properties.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics.Platform;
using IXVIRO.Common.Constants;
using IXVIRO.Common.Enums;
using IXVIRO.Common.Extensions;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.DTOs.Response;
using IXVIRO.Mobile.Interfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;

namespace IXVIRO.Mobile.Views;

public partial class SignaturePadPage : ContentPage, INotifyPropertyChanged
{
    private readonly IIxviroApi _api;    
    private TechnicianServiceEventDto _se;
    public ObservableCollection<PointF[]> Strokes { get; } = new();
    private List<PointF> _currentStroke = new();
    public SignatureDrawable SignatureDrawable { get; }

    string _username = string.Empty;
    public string Username
    {
        get => _username;
        set { _username = value; OnPropertyChanged(nameof(Username)); }
    }

    private string _message;
    public string Message
    {
        get => _message;
        // HasMessage and MessageColor are computed from Message, so both are re-announced whenever
        // it changes.
        set { _message = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasMessage)); OnPropertyChanged(nameof(MessageColor)); }
    }
    public bool HasMessage => !string.IsNullOrEmpty(Message);
    public string SaveButtonText => IsBusy ? "Saving…" : "Save & Upload";
    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        // IsNotBusy and SaveButtonText are computed from IsBusy and are re-announced here.
        set { _isBusy = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsNotBusy)); OnPropertyChanged(nameof(SaveButtonText)); }
    }
    public bool IsNotBusy => !IsBusy;
    /// <summary>
    /// Any text starting with "Error" shows red; the thank-you text shows green.
    /// </summary>
    public Color MessageColor => Message?.StartsWith("Error") == true ? Colors.Red : Colors.Green;

    public SignaturePadPage(TechnicianServiceEventDto se, IIxviroApi api)
    {
        InitializeComponent();
        _api = api;
        _se = se;
        BindingContext = this;
        // The drawable holds this same Strokes instance, so strokes added here appear on the next
        // redraw.
        SignatureDrawable = new SignatureDrawable(Strokes);
        SignaturePad.Drawable = SignatureDrawable;
    }

    private void SignaturePad_StartInteraction(object sender, TouchEventArgs e)
    {
        // Each touch-down starts a fresh stroke and discards any points not yet committed.
        _currentStroke = new() { e.Touches.First() };
    }

    private void SignaturePad_DragInteraction(object sender, TouchEventArgs e)
    {
        _currentStroke.Add(e.Touches.First());
        SignatureDrawable.TempStroke = _currentStroke.ToArray();
        SignaturePad.Invalidate();
    }

    private void SignaturePad_EndInteraction(object sender, TouchEventArgs e)
    {
        // A tap without a drag leaves one point and is dropped, matching the drawable's two-point
        // minimum.
        if (_currentStroke.Count > 1)
            Strokes.Add(_currentStroke.ToArray());
        SignatureDrawable.TempStroke = null;
        SignaturePad.Invalidate();
    }

    private void OnClearClicked(object sender, EventArgs e)
    {
        Strokes.Clear();
        SignatureDrawable.TempStroke = null;
        SignaturePad.Invalidate();
        Message = null;
    }    

    private async void OnSaveAndUploadClicked(object sender, EventArgs e)
    {
        Message = null;

        if (string.IsNullOrWhiteSpace(Username))
        {
            Message = "Error: Please enter your name.";
            return;
        }

        if (Strokes.Count == 0)
        {
            Message = "Error: Please provide a signature.";
            return;
        }

        IsBusy = true;
        var buffer = await RenderSignatureAsync();
        // MemoryStream.ToArray copies the whole buffer whatever the stream position.
        var base64 = Convert.ToBase64String(buffer.ToArray());        
        var dto = new SignatureCreateDto
        {
            ServiceEventId = _se.ServiceEventId,
            ServiceEventNumber = _se.ServiceEventNumber,
            FileBase64 = base64,
            PrintedName = _username
        };
        dto.ToJsonString();
        var result = await _api.ServiceEventSignatureAsync(dto);

        if (!result.Success)
        {
            // Busy state is cleared here so the user can try again.
            Message = "Error: " + (result.Message ?? "Unknown error uploading signature.");
            IsBusy = false;
            return;
        }

        Message = "Thank You For Your Business!";
        // The short pause keeps the thank-you message on screen before the page closes.
        await Task.Delay(800);
        await Navigation.PopAsync();

        IsBusy = false;
    }

    private Task<MemoryStream> RenderSignatureAsync()
    {
        // Casting truncates fractional sizes; at scale 1 the bitmap has one pixel per unit of pad
        // size.
        int width = (int)SignaturePad.Width;
        int height = (int)SignaturePad.Height;
        var context = new PlatformBitmapExportContext(width, height, 1f, 72, useHighQuality: true, disposeCanvas: true);
        var canvas = context.Canvas;
        // The white fill gives the exported image an opaque background behind the black strokes.
        canvas.FillColor = Colors.White;
        canvas.FillRectangle(0, 0, width, height);
        SignatureDrawable.Draw(canvas, new Microsoft.Maui.Graphics.RectF(0, 0, width, height));
        var ms = new MemoryStream();
        context.WriteToStream(ms);
        // Rewound so a reader of the returned stream starts at its first byte.
        ms.Position = 0;
        return Task.FromResult(ms);
    }


    /// <summary>
    /// Redeclaring the event hides the inherited one; because the class lists
    /// INotifyPropertyChanged itself, that interface maps to this event, which OnPropertyChanged
    /// raises.
    /// </summary>
    public new event PropertyChangedEventHandler PropertyChanged;

    void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
