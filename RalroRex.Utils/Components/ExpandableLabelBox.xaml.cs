/*
 * Shows a title with a collapsible text panel below it. The Title and ContentText bindable
 * properties are copied into the two labels whenever they change. Setting IsExpanded jumps the
 * panel straight to open or closed with no animation. A tap instead animates the panel's height,
 * its opacity and the arrow's rotation. Both paths write the private _IsExpanded flag, and the
 * IsExpanded getter returns that flag.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Utils.Components

{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpandableLabelBox : ContentView
	{

	    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            propertyName: "IsExpanded",
            returnType: typeof(bool),
            declaringType: typeof(ExpandableLabelBox),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(ExpandableLabelBox),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

	    public static readonly BindableProperty ContentTextProperty = BindableProperty.Create(
	        propertyName: "ContentText",
	        returnType: typeof(string),
	        declaringType: typeof(ExpandableLabelBox),
	        defaultValue: null,
	        defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// True from the start of a tap until that tap's awaited fade finishes.
        /// </summary>
        private bool IsAnimationRunning;
	    private bool _IsExpanded;

        public ExpandableLabelBox ()
        {
            InitializeComponent();

            IsAnimationRunning = false;

	        // The panel starts at zero height, which matches the false default of IsExpanded.
	        ExpandContent.HeightRequest = 0;

	        // In this constructor Title and ContentText still hold their null defaults, so later
	        // bindings fill the labels through OnPropertyChanged.
	        TitleLabel.Text = Title;
	        ContentLabel.Text = ContentText;
        }

        /// <summary>
        /// The labels are set directly, not through the bindable properties, so Title and
        /// ContentText still return null afterwards.
        /// </summary>
        public ExpandableLabelBox(string title, string content)
        {
            InitializeComponent();

            IsAnimationRunning = false;

	        ExpandContent.HeightRequest = 0;

	        TitleLabel.Text = title;
	        ContentLabel.Text = content;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The open height is read from AuxContainer.Height, so it is only right once
            // AuxContainer has been laid out.
            if (propertyName == IsExpandedProperty.PropertyName)
            {
                _IsExpanded = (bool) GetValue(IsExpandedProperty);
                if (_IsExpanded)
                {
                    ArrowButton.Rotation = 180;
                    ExpandContent.Opacity = 1; 
                    ExpandContent.HeightRequest = AuxContainer.Height;
                }
                else
                {
                    ArrowButton.Rotation = 0;
                    ExpandContent.Opacity = 0;
                    ExpandContent.HeightRequest = 0;
                }
                
            }

            if (propertyName == TitleProperty.PropertyName)
            {
                TitleLabel.Text = Title;
            }

            if (propertyName == ContentTextProperty.PropertyName)
            {
                ContentLabel.Text = ContentText;
            }
        }

        public async void ExpandButton_OnClick(object sender, EventArgs e)
        {
            // Taps during an animation, the collapse's height animation included, are ignored, so a
            // new height animation never starts from a half-open state.
            if (IsAnimationRunning || this.AnimationIsRunning("ExpandSize"))
            {
                return;
            }

            IsAnimationRunning = true;

            // The height animations run between 0 and this measured height of AuxContainer.
            var originalHeight = AuxContainer.Height;

            if (_IsExpanded)
            {
                _IsExpanded = false;

                // Collapsing fades the panel out first, then shrinks it and rotates the arrow
                // back. The flag is cleared once the fade ends, while the height is still
                // shrinking.
                var animation = new Animation(v => ExpandContent.HeightRequest = v, originalHeight, 0);

                await ExpandContent.FadeTo(0, 250);
                ArrowButton.RotateTo(0, 250);

                animation.Commit(this, "ExpandSize", length: 250U);
            }
            else
            {
                _IsExpanded = true;

                var animation = new Animation(v => ExpandContent.HeightRequest = v, 0, originalHeight);

                // Expanding starts the arrow rotation and the height growth together, then waits
                // for the fade-in. The arrow turns to -180 here but to 180 in OnPropertyChanged.
                ArrowButton.RotateTo(-180, 250);

                animation.Commit(this, "ExpandSize", length: 250);

                await ExpandContent.FadeTo(1, 250);
            }
            IsAnimationRunning = false;
        }

        /// <summary>
        /// The getter reads the field rather than GetValue, because taps change _IsExpanded without
        /// calling SetValue.
        /// </summary>
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { SetValue(IsExpandedProperty, value); }
        }

	    public string Title
	    {
	        get { return (string)GetValue(TitleProperty); }
	        set { SetValue(TitleProperty, value); }
        }


        public string ContentText
        {
            get { return (string) GetValue(ContentTextProperty); }
            set { SetValue(ContentTextProperty, value); }
        }
	}
}
