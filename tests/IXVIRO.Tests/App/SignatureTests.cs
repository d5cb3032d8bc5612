using Xunit;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Pages;
using IXVIRO.Mobile.Modules.Technician.Services;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;

namespace IXVIRO.Tests.App;

/// <summary>Job 9: UpdateDetailPage's "Capture Signature", SignaturePadPage, the signature route.</summary>
[Collection("Phone")]
public sealed class SignatureTests(LocalApiFixture api)
{
    // Event 240106, the admin's: the signature tests are the only ones that sign it.
    static readonly Guid EventId = Guid.Parse("5e000000-0000-4000-8000-000000000006");

    MauiHost.PhoneHost OpenSignaturePad()
    {
        var phone = api.Start();
        phone.LogIn("admin", "Admin789!");
        // Opened as the event detail page's Update Details button opens it, with the event from the API.
        var services = phone.App.Services;
        var se = phone.OnUi(() => services.GetRequiredService<IIxviroApi>().ServiceEventAsync(EventId)).GetAwaiter().GetResult().Data!;
        phone.OnUi(() => phone.CurrentPage.Navigation.PushAsync(new UpdateDetailPage(se, services.GetRequiredService<IPhotoUploadService>(), services.GetRequiredService<IIxviroApi>())));
        phone.WaitIdle();
        Assert.Contains("label: Signature: Missing", phone.Execute("show"));
        phone.Execute("tap Capture Signature");
        return phone;
    }

    [Fact]
    public void A_drawn_signature_is_saved_as_a_png_with_ink_along_the_stroke()
    {
        var phone = OpenSignaturePad();
        var e = api.Store.FindEvent(EventId)!;
        try
        {
            phone.Execute("draw SignaturePad 20,50 120,50 120,150");
            var pad = phone.OnUi(() => (GraphicsView)phone.CurrentPage.FindByName("SignaturePad"));
            phone.Execute("type UsernameEntry Jane Doe");
            phone.Execute("tap Save & Upload");

            Assert.Contains("Thank You For Your Business!", phone.Execute("show"));
            phone.Execute("wait 1000");

            Assert.Contains("label: Signature: Captured", phone.Execute("show"));
            Assert.Equal("Jane Doe", e.Signature!.PrintedName);
            using var png = SKBitmap.Decode(Path.Combine(api.Store.FilesFolder, e.Signature.FileName!));
            Assert.Equal(((int)pad.Width, (int)pad.Height), (png.Width, png.Height));
            Assert.All(new[] { png.GetPixel(70, 50), png.GetPixel(120, 100) }, ink => Assert.True(ink.Red < 100));
            Assert.Equal(SKColors.White, png.GetPixel(70, 100));
        }
        finally
        {
            lock (api.Store.Lock)
            {
                e.Signature = null;
                e.Attachments = e.Attachments?.Where(a => a.TypeCode != "SIGN").ToList();
            }
        }
    }

    [Fact]
    public void Saving_a_cleared_pad_asks_for_a_signature_and_uploads_nothing()
    {
        var phone = OpenSignaturePad();
        phone.Execute("draw SignaturePad 20,50 120,50");
        phone.Execute("tap Clear");
        phone.Execute("type UsernameEntry Jane Doe");
        phone.Execute("tap Save & Upload");

        var pad = phone.Execute("show");
        Assert.Contains("== Signature Pad", pad);
        Assert.Contains("label MessageLabel: Error: Please provide a signature.", pad);
        Assert.Contains("button: Save & Upload\n", pad + "\n");
        Assert.Null(api.Store.FindEvent(EventId)!.Signature);
    }
}
