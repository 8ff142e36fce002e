namespace Brivizo.Gui.FlowLang
{
    /// <summary>
    /// A compiled flow script, as held by FlowCompilerState.
    /// </summary>
    public class FlowScript
    {
    }
}
