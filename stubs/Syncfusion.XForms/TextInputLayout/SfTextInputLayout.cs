// Stand-in for Syncfusion.XForms.TextInputLayout (Syncfusion.Core.XForms): SfTextInputLayout, ContainerType and
// the SfTextInputLayoutStyles theme dictionary.
// The layout hosts its InputView (in its element tree, so the input inherits the binding context) and keeps the
// hint, helper and error texts; its colours follow the theme keys of SfTextInputLayoutStyles until set.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    /// <summary>
    /// Only Filled exists in this stub, while Syncfusion's ContainerType also offers Outlined and
    /// None.
    /// </summary>
    public enum ContainerType
    {
        Filled,
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View),
            typeof(SfTextInputLayout), null, propertyChanged: (bindable, oldValue, newValue) => ((ContentView)bindable).Content = (View)newValue);

        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string),
            typeof(SfTextInputLayout), null);

        public static readonly BindableProperty IsHintAlwaysFloatedProperty = BindableProperty.Create(nameof(IsHintAlwaysFloated), typeof(bool),
            typeof(SfTextInputLayout), false);

        public static readonly BindableProperty HelperTextProperty = BindableProperty.Create(nameof(HelperText), typeof(string),
            typeof(SfTextInputLayout), null);

        public static readonly BindableProperty ShowHelperTextProperty = BindableProperty.Create(nameof(ShowHelperText), typeof(bool),
            typeof(SfTextInputLayout), true);

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string),
            typeof(SfTextInputLayout), null);

        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool),
            typeof(SfTextInputLayout), false);

        public static readonly BindableProperty FocusedColorProperty = BindableProperty.Create(nameof(FocusedColor), typeof(Color),
            typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ErrorColorProperty = BindableProperty.Create(nameof(ErrorColor), typeof(Color),
            typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ContainerBackgroundColorProperty = BindableProperty.Create(nameof(ContainerBackgroundColor),
            typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ContainerTypeProperty = BindableProperty.Create(nameof(ContainerType), typeof(ContainerType),
            typeof(SfTextInputLayout), ContainerType.Filled);

        public SfTextInputLayout()
        {
            LicenseCheck.OnControlCreated(this);
            SetDynamicResource(FocusedColorProperty, SfTextInputLayoutStyles.FocusedColorKey);
            SetDynamicResource(ErrorColorProperty, SfTextInputLayoutStyles.ErrorColorKey);
            SetDynamicResource(ContainerBackgroundColorProperty, SfTextInputLayoutStyles.ContainerBackgroundColorKey);
        }

        public View InputView
        {
            get { return (View)GetValue(InputViewProperty); }
            set { SetValue(InputViewProperty, value); }
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public bool IsHintAlwaysFloated
        {
            get { return (bool)GetValue(IsHintAlwaysFloatedProperty); }
            set { SetValue(IsHintAlwaysFloatedProperty, value); }
        }

        public string HelperText
        {
            get { return (string)GetValue(HelperTextProperty); }
            set { SetValue(HelperTextProperty, value); }
        }

        public bool ShowHelperText
        {
            get { return (bool)GetValue(ShowHelperTextProperty); }
            set { SetValue(ShowHelperTextProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public Color FocusedColor
        {
            get { return (Color)GetValue(FocusedColorProperty); }
            set { SetValue(FocusedColorProperty, value); }
        }

        public Color ErrorColor
        {
            get { return (Color)GetValue(ErrorColorProperty); }
            set { SetValue(ErrorColorProperty, value); }
        }

        public Color ContainerBackgroundColor
        {
            get { return (Color)GetValue(ContainerBackgroundColorProperty); }
            set { SetValue(ContainerBackgroundColorProperty, value); }
        }

        public ContainerType ContainerType
        {
            get { return (ContainerType)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }
    }

    /// <summary>The theme keys of SfTextInputLayout, with the light theme's colours; merge it into the app's resources.</summary>
    public class SfTextInputLayoutStyles : ResourceDictionary
    {
        internal const string FocusedColorKey = "SfTextInputLayoutFocusedColor";
        internal const string ErrorColorKey = "SfTextInputLayoutErrorColor";
        internal const string ContainerBackgroundColorKey = "SfTextInputLayoutContainerBackgroundColor";

        public SfTextInputLayoutStyles()
        {
            Add(FocusedColorKey, Color.FromHex("#1E6FD9"));
            Add(ErrorColorKey, Color.FromHex("#C62828"));
            Add(ContainerBackgroundColorKey, Color.FromHex("#0F000000"));
        }
    }
}
