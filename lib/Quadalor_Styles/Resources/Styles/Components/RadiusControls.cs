using System.Windows.Controls;

namespace Quadalor_Styles.Resources.Styles.Components
{
    /// <summary>
    /// The rounded controls of the style library that the pane's XAML names.
    /// </summary>
    public class RadiusButton : Button
    {
    }

    public class RadiusLabel : Label
    {
    }

    public class RadiusCheckBox : CheckBox
    {
    }

    public class RadiusTextBox : TextBox
    {
    }

    public class RadiusComboBox : ComboBox
    {
    }
}
