/*
 * A Frame styled as the app's button: a centred Label shows Text. IsColored switches between a
 * dark blue fill with white text and a white fill with dark blue text. Both colours are set in one
 * place, UpdateColors, which runs from the constructor and on every IsColored change.
 */
using Xamarin.Forms;

namespace RalroRex.Utils.Components
{
    /// <summary>
    /// The app's button: filled dark blue with white text when IsColored, else white with dark blue
    /// text. Taps come through its GestureRecognizers.
    /// </summary>
    public class StyledButton : Frame
    {
        /// <summary>
        /// One blue is shared by the border, the fill when coloured and the text when not, so all
        /// three always match.
        /// </summary>
        private static readonly Color DarkBlue = Color.FromHex("#13294A");

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(StyledButton),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledButton)bindable).TextLabel.Text = (string)newValue);

        public static readonly BindableProperty IsColoredProperty = BindableProperty.Create(
            propertyName: "IsColored",
            returnType: typeof(bool),
            declaringType: typeof(StyledButton),
            defaultValue: false,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledButton)bindable).UpdateColors());

        private readonly Label TextLabel;

        public StyledButton()
        {
            HasShadow = false;
            Padding = new Thickness(10, 0);
            BorderColor = DarkBlue;
            TextLabel = new Label
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Content = TextLabel;
            // This call is needed because propertyChanged does not run for the default false.
            // Without it, a new button would keep the default colours until IsColored changed.
            UpdateColors();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsColored
        {
            get { return (bool)GetValue(IsColoredProperty); }
            set { SetValue(IsColoredProperty, value); }
        }

        private void UpdateColors()
        {
            BackgroundColor = IsColored ? DarkBlue : Color.White;
            TextLabel.TextColor = IsColored ? Color.White : DarkBlue;
        }
    }
}
