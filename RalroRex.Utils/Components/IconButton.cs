/*
 * Provides a bordered, shadowless Frame that shows an icon and a label side by side. Its Text and
 * Icon bindable properties keep their values in the bindable store. Each change callback copies
 * the new value into the private Label or Image built in the constructor.
 */
using Xamarin.Forms;

namespace RalroRex.Utils.Components
{
    /// <summary>
    /// A bordered button with an icon (an image file name) before its text. Taps come through its
    /// GestureRecognizers.
    /// </summary>
    public class IconButton : Frame
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(IconButton),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((IconButton)bindable).TextLabel.Text = (string)newValue);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            propertyName: "Icon",
            returnType: typeof(string),
            declaringType: typeof(IconButton),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((IconButton)bindable).IconImage.Source = (string)newValue);

        private readonly Label TextLabel;
        private readonly Image IconImage;

        public IconButton()
        {
            HasShadow = false;
            Padding = new Thickness(15, 0);
            BorderColor = Color.FromHex("#13294A");
            BackgroundColor = Color.White;
            // A fixed 16 by 16 box keeps every icon in the same space, whatever the size of the
            // image file.
            IconImage = new Image { HeightRequest = 16, WidthRequest = 16, VerticalOptions = LayoutOptions.Center };
            TextLabel = new Label { FontSize = 14, TextColor = Color.FromHex("#13294A"), VerticalOptions = LayoutOptions.Center };
            // The icon comes first, then the text, 12 units apart, both centred vertically in the
            // frame.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 12,
                Children = { IconImage, TextLabel }
            };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
