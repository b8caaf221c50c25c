/// <summary>
/// The difficulty combo box SetupState keeps; the menu draws its difficulty with toggles, so it
/// holds nothing.
/// </summary>
public class NewComboBox {
}
