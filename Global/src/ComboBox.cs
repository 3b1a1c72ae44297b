/// <summary>
/// State of a drop-down list control. BxInputEditor keeps one; its lists are drawn with
/// Utils.ComboBox, so it carries no state of its own yet.
/// </summary>
public class ComboBox
{
}
