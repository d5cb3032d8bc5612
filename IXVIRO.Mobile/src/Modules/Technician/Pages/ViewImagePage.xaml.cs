/*
 * Shows one image full-screen on a black background.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IXVIRO.Mobile.Modules.Technician.Pages
{
    public class ViewImagePage : ContentPage
    {
        public ViewImagePage(ImageSource imageSource)
        {
            this.Title = "Full Image";
            var grid = new Grid { BackgroundColor = Colors.Black };
            // AspectFit scales the whole image to fit without cropping, leaving black bars when
            // proportions differ.
            grid.Children.Add(new Image { Source = imageSource, Aspect = Aspect.AspectFit });
            this.Content = grid;
        }
    }
}
