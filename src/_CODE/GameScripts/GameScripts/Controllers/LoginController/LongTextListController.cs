/// <summary>
/// String version of SimpleListController that LongTextController fills with localized text blocks.
/// </summary>
public class LongTextListController : SimpleListController<string>
{
}
