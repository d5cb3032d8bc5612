/*
 * Tests for photo capture and upload: the on-site photo page, the picture capture page's type
 * tiles, opening a full image, and the upload service's orientation, resizing and refusal rules.
 * Jpeg writes a temporary JPEG with an EXIF orientation segment spliced in, which tests feed to
 * the phone with the "photo" command or pass straight to IPhotoUploadService.UploadPhotoAsync
 * through Upload. Results are checked by reading attachments from the fixture store under its lock
 * and decoding the stored files from the store's files folder, located by the file name in each
 * attachment's Url or ThumbnailUrl.
 */
using Xunit;
using IXVIRO.Common.Models.DTOs;
using IxviroApi;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Pages;
using IXVIRO.Mobile.Modules.Technician.Services;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using SkiaSharp;

namespace IXVIRO.Tests.App;

/// <summary>On-site photo, photos by type, view image, and PhotoUploadService's rules.</summary>
[Collection("Phone")]
public sealed class PhotoTests(LocalApiFixture api)
{
    /// <summary>
    /// Passed to UploadPhotoAsync next to the "RPPIC" type code in every direct upload.
    /// </summary>
    static readonly Guid Repair = Guid.Parse("a1000000-0000-4000-8000-000000000002");

    /// <summary>A JPEG of random pixels (noise) or plain blue, with an EXIF orientation.</summary>
    static string Jpeg(int width, int height, int orientation, bool noise = false)
    {
        using var bitmap = new SKBitmap(width, height);
        // The fixed seed of 7 makes the noise identical on every run; OR-ing 0xFF000000 sets full
        // alpha so every random colour is opaque.
        var random = new Random(7);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                bitmap.SetPixel(x, y, noise ? new SKColor((uint)random.Next() | 0xFF000000) : SKColors.Blue);
        // Noise barely compresses, which is how the 3000x2000 noise picture gets past one megabyte
        // at quality 95.
        var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
        // APP1 "Exif\0\0", big-endian TIFF, IFD0 with one SHORT entry: 0x0112 Orientation.
        byte[] exif = [0xFF, 0xE1, 0, 34, .. "Exif\0\0"u8, .. "MM\0\x2A"u8, 0, 0, 0, 8, 0, 1,
            0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0];
        var path = Path.Combine(Path.GetTempPath(), $"ixviro-photo-{Guid.NewGuid():N}.jpg");
        // The EXIF segment goes right after the first two bytes, the JPEG start-of-image marker,
        // so it comes before every segment the encoder wrote.
        File.WriteAllBytes(path, [.. jpeg[..2], .. exif, .. jpeg[2..]]);
        return path;
    }

    /// <summary>
    /// Uses the seeded technician, not an own copy, so direct uploads land on the shared event
    /// 240101; tests therefore read the last RPPIC attachment to find their own.
    /// </summary>
    PhoneHost LoggedIn() { var phone = api.Start(); phone.LogIn("jsmith", "Tech123!"); return phone; }

    TechnicianServiceEventDto Event(PhoneHost phone, long number)
    {
        Guid id;
        // The id is read under the store lock, then the event is fetched through the app's own
        // IIxviroApi on the UI thread so the DTO matches what the app gets; GetResult blocks until
        // the call ends.
        lock (api.Store.Lock) id = api.Store.Data.ServiceEvents.Single(e => e.ServiceEventNumber == number).ServiceEventId;
        return phone.OnUi(() => phone.App.Services.GetRequiredService<IIxviroApi>().ServiceEventAsync(id)).GetAwaiter().GetResult()!.Data!;
    }

    List<AttachmentDto> Attachments(long number, string code)
    {
        lock (api.Store.Lock)
            return api.Store.Data.ServiceEvents.Single(e => e.ServiceEventNumber == number).Attachments?.Where(a => a.TypeCode == code).ToList() ?? [];
    }

    /// <summary>
    /// Only the file name from the URL's path is used, so the file is found in the local folder
    /// whatever host the URL names.
    /// </summary>
    SKBitmap Stored(AttachmentDto a, bool thumbnail = false) =>
        SKBitmap.Decode(Path.Combine(api.Store.FilesFolder, Path.GetFileName(new Uri(thumbnail ? a.ThumbnailUrl! : a.Url!).LocalPath)));

    /// <summary>An own event on site: its detail page's "Update to In Progress" opens Take On-Site Photo.</summary>
    (PhoneHost, ServiceEventRecord) OpenOnSitePhoto()
    {
        // Status 5 is on site; moving it on opens Take On-Site Photo.
        var (phone, e) = api.EventDetail("5");
        phone.Execute("tap Update to In Progress");
        return (phone, e);
    }

    /// <summary>An own completed event with those attachments: "Update Details", then "Upload Repair Photo(s)".</summary>
    (PhoneHost, ServiceEventRecord) OpenPictureCapture(params AttachmentDto[] attachments)
    {
        var (user, events) = api.Technician("7");
        // Attachments are set on the store record before the app loads the event, so the tiles
        // start with them.
        events[0].Attachments = [.. attachments];
        var phone = api.EventsOf(user);
        phone.Execute("item 1");
        phone.Execute("tap Update Details");
        phone.Execute("tap Upload Repair Photo(s)");
        return (phone, events[0]);
    }

    (bool, AttachmentDto?, Photo?) Upload(PhoneHost phone, string path, TechnicianServiceEventDto se) =>
        phone.OnUi(() => phone.App.Services.GetRequiredService<IPhotoUploadService>().UploadPhotoAsync(
            new FileResult(path), "RPPIC", Repair, "Repair Picture", se.ServiceEventId, se.CompanyCode, se.ServiceEventNumber.ToString())).GetAwaiter().GetResult();

    [Fact]
    public void The_on_site_photo_page_uploads_the_picked_photo_and_closes()
    {
        var (phone, e) = OpenOnSitePhoto();
        var page = Assert.IsType<OnSitePhotoPage>(phone.CurrentPage);
        var busy = new List<bool>();
        var indicator = ((Layout)page.Content).Children.OfType<ActivityIndicator>().Single();
        // Records every IsRunning change of the page's single activity indicator.
        indicator.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(indicator.IsRunning)) busy.Add(indicator.IsRunning); };

        // The file is set up before the tap; "Take photo" answers the page's choice prompt and the
        // upload uses that file.
        phone.Execute($"photo {Jpeg(800, 600, 1)}");
        Assert.Contains("[choose] Upload a photo", phone.Execute("tap Take On-Site Photo"));
        Assert.Contains("[alert] Success: On-Site photo uploaded successfully.", phone.Execute("Take photo"));
        phone.Execute("OK");

        // [true, false] means the indicator started once and stopped once around the upload.
        Assert.Equal([true, false], busy);
        // An 800x600 photo at orientation 1 is stored at its full 800 width.
        Assert.Equal(800, Stored(Assert.Single(Attachments(e.ServiceEventNumber, "OSPIC"))).Width);
        Assert.DoesNotContain("Take On-Site Photo", phone.Execute("show"));
    }

    [Fact]
    public void A_denied_camera_permission_shows_the_alert_and_uploads_nothing()
    {
        var (phone, e) = OpenOnSitePhoto();

        // After "deny", the tap shows the permission alert and nothing reaches the store.
        phone.Execute("deny");
        phone.Execute($"photo {Jpeg(80, 60, 1)}");

        Assert.Contains("[alert] Permissions: Camera permission is required.", phone.Execute("tap Take On-Site Photo"));
        phone.Execute("OK");
        Assert.Empty(Attachments(e.ServiceEventNumber, "OSPIC"));
    }

    [Fact]
    public void A_tile_selects_on_the_first_tap_and_uploads_its_type_on_the_second()
    {
        var (phone, e) = OpenPictureCapture();
        var page = Assert.IsType<PictureCapturePage>(phone.CurrentPage);
        // The last Grid inside the page's root Grid holds the tiles; its IsVisible changes are
        // recorded.
        var tiles = ((Grid)page.Content).Children.OfType<Grid>().Last();
        var shown = new List<bool>();
        tiles.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(tiles.IsVisible)) shown.Add(tiles.IsVisible); };

        phone.Execute($"photo {Jpeg(640, 480, 1)}");
        // The first tap on Repair only selects the tile, with no prompt; the second asks for the
        // photo source.
        Assert.DoesNotContain("[choose]", phone.Execute("tap Repair"));
        Assert.Contains("[choose] Upload a photo", phone.Execute("tap Repair"));
        Assert.Contains("[alert] Success: Repair photo uploaded successfully.", phone.Execute("Choose from library"));
        phone.Execute("OK");

        // [false, true] means the tile grid was hidden during the upload and shown again after it.
        Assert.Equal([false, true], shown);
        Assert.Single(Attachments(e.ServiceEventNumber, "RPPIC"));
        Assert.Contains("label: 1", phone.Execute("show"));
    }

    [Fact]
    public void A_tile_attachment_opens_the_full_image_from_the_stand_in()
    {
        // The attachment points at a file the fixture serves; tapping the On-Site tile lists it as
        // list 2, and "item 2:1" opens that entry on ViewImagePage showing the full Url.
        var url = $"{api.BaseUrl}files/onsite.jpg";
        var (phone, _) = OpenPictureCapture(new AttachmentDto { Id = Guid.NewGuid(), TypeCode = "OSPIC", Url = url, ThumbnailUrl = url });
        phone.Execute("tap On-Site");

        Assert.Contains("list 2: 1 item(s)", phone.Execute("show"));
        phone.Execute("item 2:1");

        Assert.IsType<ViewImagePage>(phone.CurrentPage);
        Assert.Contains($"image: {url}", phone.Execute("show"));
    }

    [Fact]
    public void The_exif_orientation_turns_the_photo_upright()
    {
        var phone = LoggedIn();
        // Orientation 6 is a quarter turn, so a 400x200 upload is stored upright as 200x400.
        var (ok, _, _) = Upload(phone, Jpeg(400, 200, 6), Event(phone, 240101));

        Assert.True(ok);
        using var stored = Stored(Attachments(240101, "RPPIC")[^1]);
        Assert.Equal((200, 400), (stored.Width, stored.Height));
    }

    [Fact]
    public void A_photo_over_one_megabyte_is_shrunk_into_1024_and_gets_a_100_pixel_thumbnail()
    {
        var phone = LoggedIn();
        // Traced: 3000x2000 at orientation 6 turns to 2000x3000; fitting the long side into 1024
        // gives 2000 * 1024 / 3000 = 682.67, stored 682 wide, and the thumbnail gives 2000 * 100 /
        // 3000 = 66.67, stored 66 wide.
        var (ok, _, _) = Upload(phone, Jpeg(3000, 2000, 6, noise: true), Event(phone, 240101));

        Assert.True(ok);
        var added = Attachments(240101, "RPPIC")[^1];
        using var stored = Stored(added);
        using var thumbnail = Stored(added, thumbnail: true);
        Assert.Equal((682, 1024), (stored.Width, stored.Height));
        Assert.Equal((66, 100), (thumbnail.Width, thumbnail.Height));
    }

    [Fact]
    public void A_refused_upload_answers_false_with_nothing_and_stores_nothing()
    {
        var phone = LoggedIn();
        var se = Event(phone, 240101);
        var before = Attachments(240101, "RPPIC").Count;
        // Logging out before calling the service directly gets the upload refused, which must
        // leave the RPPIC count unchanged.
        phone.Execute("tap Log Out");

        Assert.Equal((false, null, null), Upload(phone, Jpeg(64, 48, 1), se));
        Assert.Equal(before, Attachments(240101, "RPPIC").Count);
    }
}
