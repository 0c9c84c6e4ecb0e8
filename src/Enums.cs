/// <summary>
/// Starts at Between, so the back key does nothing until a screen has closed back to the main menu.
/// </summary>
public enum WhichGuiIsOpen
{
    Between,
    CanQuit,
    Settings_Gui,
    Shop_Gui,
    Game_Gui,
    Pause_Gui
}

public enum LastPressed_AdButton
{
    Revive,
    EarnConsumable
}

public enum App_Stores
{
    Google,
    IOS,
    Amazon
}
