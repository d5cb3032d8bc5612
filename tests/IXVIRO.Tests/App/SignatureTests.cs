/*
 * Checks signature capture: a stroke is drawn on the pad, the printed name is typed, and the saved
 * PNG is decoded with SkiaSharp from the fixture's files folder so its size and pixels can be
 * compared with the drawing.
 */
using Xunit;
using IxviroApi;
using MauiHost;
using SkiaSharp;

namespace IXVIRO.Tests.App;

/// <summary>UpdateDetailPage's "Capture Signature", SignaturePadPage, the signature route.</summary>
[Collection("Phone")]
public sealed class SignatureTests(LocalApiFixture api)
{
    /// <summary>An own completed event: its detail page's "Update Details", then "Capture Signature" tapped.</summary>
    (PhoneHost Phone, ServiceEventRecord Event) OpenSignaturePad()
    {
        // Opens a status 7 event and asserts that its signature is still missing before the pad is
        // opened.
        var (phone, e) = api.EventDetail("7");
        phone.Execute("tap Update Details");
        Assert.Contains("label: Signature: Missing", phone.Execute("show"));
        phone.Execute("tap Capture Signature");
        return (phone, e);
    }

    [Fact]
    public void A_drawn_signature_is_saved_as_a_png_with_ink_along_the_stroke()
    {
        var (phone, e) = OpenSignaturePad();
        // A stroke across from (20,50) to (120,50), then down to (120,150).
        phone.Execute("draw SignaturePad 20,50 120,50 120,150");
        // Captured so that the PNG's size can be compared with the view's size.
        var pad = phone.OnUi(() => (GraphicsView)phone.CurrentPage.FindByName("SignaturePad"));
        phone.Execute("type UsernameEntry Jane Doe");
        phone.Execute("tap Save & Upload");

        Assert.Contains("Thank You For Your Business!", phone.Execute("show"));
        // The thank-you text appears before the upload completes. The wait lets it finish before
        // the record is checked.
        phone.Execute("wait 1000");

        Assert.Contains("label: Signature: Captured", phone.Execute("show"));
        Assert.Equal("Jane Doe", e.Signature!.PrintedName);
        using var png = SKBitmap.Decode(Path.Combine(api.Store.FilesFolder, e.Signature.FileName!));
        // The PNG must match the view's width and height, truncated to whole pixels.
        Assert.Equal(((int)pad.Width, (int)pad.Height), (png.Width, png.Height));
        // (70,50) lies on the horizontal segment and (120,100) on the vertical one, so both must
        // be dark. (70,100) lies on neither and must stay white.
        Assert.All(new[] { png.GetPixel(70, 50), png.GetPixel(120, 100) }, ink => Assert.True(ink.Red < 100));
        Assert.Equal(SKColors.White, png.GetPixel(70, 100));
    }

    [Fact]
    public void Saving_a_cleared_pad_asks_for_a_signature_and_uploads_nothing()
    {
        var (phone, e) = OpenSignaturePad();
        phone.Execute("draw SignaturePad 20,50 120,50");
        // Clearing after drawing leaves an empty pad, so saving must be refused.
        phone.Execute("tap Clear");
        phone.Execute("type UsernameEntry Jane Doe");
        phone.Execute("tap Save & Upload");

        var pad = phone.Execute("show");
        Assert.Contains("== Signature Pad", pad);
        Assert.Contains("label MessageLabel: Error: Please provide a signature.", pad);
        // Appending a newline lets the match require that the button line ends right after its
        // label, with no "(hidden)" suffix, even when it is the last line.
        Assert.Contains("button: Save & Upload\n", pad + "\n");
        Assert.Null(e.Signature);
    }
}
