using Xamarin.Forms;

namespace RalroRex.Utils.Helpers
{
    /// <summary>
    /// A picker that shows an icon (an image file name) at its end.
    /// </summary>
    public class PickerWithIcon : Picker
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            propertyName: "Image",
            returnType: typeof(string),
            declaringType: typeof(PickerWithIcon),
            defaultValue: string.Empty);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
