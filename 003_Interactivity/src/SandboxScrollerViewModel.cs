/// <summary>
/// A scroller whose item model pairs the sandbox screen with its serializable button entries, each
/// holding display text, a method name and a position.
/// </summary>
public class SandboxScrollerViewModel : ScrollerViewModel<SandBoxButtonsContainer>
{

}


[System.Serializable]
public class SandBox_Button_Item
{
    public string displayText;
    public string methodName;
    public int position;
}

public class SandBoxButtonsContainer
{
    public UIScreen_Sandbox screen;
    public System.Collections.Generic.List<SandBox_Button_Item> items;
}
