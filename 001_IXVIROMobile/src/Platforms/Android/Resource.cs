// Stand-in for the Resource.designer.cs that the Android build generates from Resources/: the resource id of the drawable Resources/drawable/ixviro_ico_android.png.
namespace IXVIRO.Mobile;

/// <summary>Android resource ids of the app.</summary>
public partial class Resource
{
    /// <summary>Ids of the drawables.</summary>
    public partial class Drawable
    {
        /// <summary>The status bar icon of the location notification.</summary>
        public const int ixviro_ico_android = 0x7f080000;
    }
}
