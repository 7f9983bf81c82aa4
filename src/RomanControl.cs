/// <summary>
/// The second character (PlayerPrefs "Char" 1): the same control as PlayerControl on another model.
/// </summary>
public class RomanControl : PlayerControl
{
}
