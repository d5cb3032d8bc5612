namespace IXVIRO.Mobile;

/// <summary>
/// Android resource ids of the app, as the Android build generates them from Resources/
/// (Resource.designer.cs).
/// </summary>
public partial class Resource
{
    /// <summary>Ids of the drawables.</summary>
    public partial class Drawable
    {
        /// <summary>The status bar icon of the location notification.</summary>
        public const int ixviro_ico_android = 0x7f080000;
    }
}
