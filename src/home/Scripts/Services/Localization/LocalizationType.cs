/// The kinds of text file a game language names (GameLanguage.xml's GuiPath, GamePath...).
public enum LocalizationType
{
    Gui,
    Game,
    Mod,
    Stats,
    Rules
}
